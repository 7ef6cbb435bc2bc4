/*
 * Two internal contracts for 3D mouse input: one receives decoded events and one exposes a window
 * handle along with its message and handle lifetime events.
 */
namespace eTiling.OperationDevice.D3connexion {
  using System;
  using System.Windows.Forms;


  internal interface ID3connexion3DMouseListener {
    /// <summary>
    /// The event is passed by ref, so the 36-byte struct is not copied and the implementer can
    /// change fields the caller then sees.
    /// </summary>
    bool Proc( ref D3xMouseEvent e );
  }


  internal interface ID3connexion3DMouseWindow {
    event WndProcEventHandler WindowMessage;
    event EventHandler HandleCreated;
    event EventHandler HandleDestroyed;

    IntPtr Handle { get; }
  }
}
