/*
 * Public contracts for drawable image sources and for mouse handling. An image source has a
 * position, a size and an alpha, draws into a device context, hands out raw image data through a
 * matching get and release pair, and raises events when it moves or is invalidated. The mouse
 * interface pairs Initialize and Uninitialize with handlers that match WinForms event signatures.
 */
namespace eTiling.XD {
  using System;
  using System.Drawing;
  using System.Windows.Forms;


  /// <summary>
  /// 画像ソースインターフェイス.
  /// </summary>
  public interface IImageSource : IDisposable {
    event LocationChangeEnventHandler LocationChange;
    event EventHandler Invalidated;

    Point Location { get; set; }
    Size Size { get; }
    int Alpha { get; set; }
    IntPtr DibHeader { get; }

    /// <summary>
    /// Draws through a native device context handle into the given destination rectangle.
    /// </summary>
    void Draw( IntPtr hDc, Rectangle rcDest );
    Rectangle GetImageBounds();
    /// <summary>
    /// Returns a raw pointer; ReleaseImageData takes a pointer of the same kind, so each one
    /// obtained here is handed back there.
    /// </summary>
    IntPtr GetImageData();
    void ReleaseImageData( IntPtr _imageData );
    void Invalidate();
  }


  /// <summary>
  /// マウス操作インターフェイス.
  /// </summary>   
  public interface IMouseOperation {
    void Initialize();
    void Uninitialize();

    /// <summary>
    /// These methods have the MouseEventHandler signature and MouseEnter and MouseLeave have the
    /// EventHandler signature, so all of them can be attached directly to a control's events.
    /// </summary>
    void MouseDown( object _sender, MouseEventArgs _e );
    void MouseUp( object _sender, MouseEventArgs _e );
    void MouseMove( object _sender, MouseEventArgs _e );
    void MouseWheel( object _sender, MouseEventArgs _e );
    void MouseEnter( object _sender, EventArgs _e );
    void MouseLeave( object _sender, EventArgs _e );
  }
}
