using System;
using System.Drawing;
using System.Drawing.Imaging;

using MiraTo.D2Figure;

namespace MiraTo.Imaging
{
	/// <summary>
	/// 楕円状の ROI を提供します。
	/// </summary>
	public class EllipseRoi: RoiBase
	{
		private D2Ellipse ellipse = new D2Ellipse();

		/// <summary>
		/// EllipseRoi クラスのインスタンスを初期化します。
		/// </summary>
		public EllipseRoi()
		{
			// Shape edits to the ellipse clear the cached mask through FireChagnedRoi.
			ellipse.Changed += new EventHandler( ellipse_Changed );
		}

		/// <summary>
		/// 指定された ROI をコピーして EllipseRoi クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="value">コピー元の ROI。</param>
		public EllipseRoi( EllipseRoi value ): base( value )
		{
			// The ellipse is deep-copied so the clone's changes do not affect the source ROI.
			ellipse = new D2Ellipse( value.ellipse );
			ellipse.Changed += new EventHandler( ellipse_Changed );
		}

		/// <summary>
		/// ROI の楕円形を参照します。
		/// </summary>
		public D2Ellipse Ellipse{ get { return ( ellipse ); } }

		#region RoiBase 抽象メンバの実装

		/// <summary>
 		/// 楕円形 ROI のコピーを作成します。
		/// </summary>
		public override object Clone()
		{
			return ( new EllipseRoi( this ) );
		}

		/// <summary>
		/// 指定された高さと幅で楕円形領域の範囲を取得します。
		/// </summary>
		/// <param name="w">画像の横幅</param>
		/// <param name="h">画像の高さ</param>
		/// <returns>指定された高さと幅で初期化された楕円形領域の範囲</returns>
		public override D2Rectangle GetOuterRectangle( int w, int h )
		{
			// The image size is ignored; the rectangle can lie partly outside the image, and
			// callers clamp it.
			Rectangle rt = ellipse.Rectangle;
			return ( new D2Rectangle( rt ) );
		}

		/// <summary>
		/// マスク画像を作成します。
		/// </summary>
		/// <param name="g">マスク描画に使用する Graphics オブジェクト。</param>
		/// <param name="foreColor">描画色。</param>
		protected override void CreateMaskImage( Graphics g, Color foreColor )
		{
			using( Brush foreBrush = new SolidBrush( foreColor ) ) {
				g.FillEllipse( foreBrush, ellipse.Rectangle );
			}
		}

		#endregion

		#region Event

		/// <summary>
		/// ROI を変更した時の処理。
		/// </summary>
		private void ellipse_Changed( object sender,EventArgs e )
		{
			FireChagnedRoi();
		}

		#endregion
	}
}
