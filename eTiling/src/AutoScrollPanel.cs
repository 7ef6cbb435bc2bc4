/*
 * A panel that scrolls its children vertically with its own VScrollBar, which it creates only when
 * first needed. Every child is stretched to the panel's height and placed at one common top. When
 * a visible child ends up taller than the panel, the bar appears, later updates narrow the
 * children to the bar's left edge, and scrolling shifts their Top. Resizes, handled through a
 * deferred BeginInvoke, and children becoming visible trigger updates; SuspendScrollBar blocks
 * them until ResumeScrollBar runs one update, and VScrollBarVisibleChanged reports a width each
 * time the bar appears or disappears.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace eTiling
{
	public class AutoScrollPanelVScrollBarEventArgs : EventArgs
	{
		public AutoScrollPanelVScrollBarEventArgs(int appropriateWidth) => AppropriateWidth = appropriateWidth;
		public int AppropriateWidth { get; }
	}

	public class AutoScrollPanel : Panel
	{
		private const int ScrollSmallChange = 10;
		private VScrollBar vScroll;
		/// <summary>
		/// True between SuspendScrollBar and ResumeScrollBar, during which the resize, visibility
		/// and scroll handlers return early.
		/// </summary>
		private bool suspending;

		public AutoScrollPanel()
		{
		}

		// コントロールの高さの合計がこのコントロールの高さより大きい時に、
		// 垂直スクロールバーが表示される場合に値が変更される
		public event EventHandler<AutoScrollPanelVScrollBarEventArgs> VScrollBarVisibleChanged;
		public bool VScrollVisible => vScroll?.Visible ?? false; // 垂直スクロールバーが表示されているか。
		/// <summary>
		/// Before the bar exists, this falls back to the system width.
		/// </summary>
		public int VScrollWidth => vScroll?.Width ?? SystemInformation.VerticalScrollBarWidth; // 垂直スクロールバーの幅。

		// 垂直スクロールバーの更新を一時停止します。THPanel1で使用。
		public void SuspendScrollBar()
		{
			suspending = true;
		}

		// 垂直スクロールバーの更新を再開します。THPanel1で使用。
		public void ResumeScrollBar()
		{
			// Without a matching suspend, a resume does nothing.
			if (!suspending)
				return;

			suspending = false;
			UpdateVScroll();
		}

		// コントロール内に垂直スクロールを隠してスクロール位置を元の位置に戻します。
		// パフォーマンスにさほど影響がないと考えられるため、ハンドルが作成されていない場合も、
		// 必ずResetScrollBarが呼ばれた際に処理を行います。
		public void ResetScrollBar()
		{
			if (vScroll != null)
				vScroll.Visible = false;

			foreach (Control control in GetControls())
			{
				// Runs even without a handle and raises no VScrollBarVisibleChanged.
				control.Top = this.ClientRectangle.Top;
				control.Width = this.ClientSize.Width;
			}
		}

		// 垂直スクロールのコントロール以外のコントロールを反復するイテレータを返します。
		private IEnumerable<Control> GetControls()
		{
			foreach (Control c in this.Controls)
			{
				// The bar itself sits in Controls, so it is filtered out here.
				if (c != this.vScroll)
					yield return c;
			}
		}

		// 垂直スクロールバーの表示状態とコントロールの位置を更新します。
		private void UpdateVScroll()
		{
			// このパネルにサイズが下限を超えたコントロールが1つでもあるか
			bool requireVScroll = false;

			foreach (Control c in GetControls())
			{
				// コントロールの高さを非表示の場合も含めてパネルサイズに合わせる
				c.Height = this.ClientSize.Height;
				if (c.Visible)
				{
					if (c.Height > this.ClientRectangle.Height)
						requireVScroll = true;
				}
			}

			// 垂直スクロールバーの表示状態に応じて、横幅をコントロールに適用します。

			// 垂直スクロールバーが必要だが、存在しない場合は表示にします。
			if (requireVScroll && !this.VScrollVisible)
			{
				// 垂直スクロールバーを表示する際、垂直スクロールバーを初期化します。
				if (this.vScroll == null)
					this.SetupVScroll();
				// A newly shown bar starts at the top.
				this.vScroll.Value = 0;
				this.vScroll.Visible = true;
				// E.g. a client width of 300 and a bar width of 17 report 317 here and 283 when
				// the bar is hidden.
				this.VScrollBarVisibleChanged?.Invoke(this, new AutoScrollPanelVScrollBarEventArgs(this.ClientSize.Width + this.vScroll.Width));
			}
			// 垂直スクロールバーが不要だが、存在する場合は非表示にします。
			else if (!requireVScroll && this.VScrollVisible)
			{
				vScroll.Visible = false;

				foreach (Control c in GetControls())
				{
					// スクロールバーがなくなった時、位置をリセットします。
					c.Top = this.ClientRectangle.Top;

				}

				this.VScrollBarVisibleChanged?.Invoke(this, new AutoScrollPanelVScrollBarEventArgs(this.ClientSize.Width - this.vScroll.Width));
			}
			else
			{
				// 垂直スクロールバーを再設定してから
				var width = this.VScrollVisible ? vScroll.Left : this.ClientSize.Width;
				// 必要なら横幅を更新
				foreach (Control c in GetControls())
				{
					c.Width = width;
				}
			}

			// 垂直スクロールバーが存在する場合に、スクロール範囲を更新する。
			if (this.VScrollVisible)
				this.AdjustVScroll();
		}

		// 垂直スクロールバーのスクロール範囲を更新します。
		private void AdjustVScroll()
		{
			Rectangle combinedBounds = Rectangle.Empty;
			foreach (Control control in GetControls())
			{
				if (control.Visible)
				{
					combinedBounds = Rectangle.Union(combinedBounds, control.Bounds);
				}
			}
			// Maximum is the content height minus one and LargeChange is the visible height, e.g.
			// content 500 and client 300 give 499 and 300, and the value is then limited to 199.
			vScroll.Maximum = combinedBounds.Height - 1;
			vScroll.LargeChange = this.ClientSize.Height;
			// When the scrollable range is under 10, each arrow step shrinks to 1.
			vScroll.SmallChange = (vScroll.Maximum - vScroll.LargeChange) < ScrollSmallChange ? 1 : ScrollSmallChange;
			if (vScroll.Value > vScroll.Maximum - vScroll.LargeChange)
			{
				vScroll.Value = vScroll.Maximum - vScroll.LargeChange;
			}
		}

		// 垂直スクロールバーのセットアップ処理を行います。InitializeComponent内では安定しないので、メソッドに分離します。
		private void SetupVScroll()
		{
			this.vScroll = new VScrollBar();
			this.vScroll.Width = SystemInformation.VerticalScrollBarWidth;
			this.vScroll.Left = this.ClientRectangle.Right - this.vScroll.Width;
			this.vScroll.Top = this.ClientRectangle.Top;
			this.vScroll.Height = this.ClientRectangle.Height;
			// Anchored so it follows the panel's right edge and height on resize.
			this.vScroll.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
			this.vScroll.Visible = false;
			this.Controls.Add(this.vScroll);

			this.vScroll.ValueChanged += new EventHandler(VScroll_ValueChanged);
		}

		// パネルにコントロールが追加された際に、自身のSiteがnullにならないように、垂直スクロールバーを前面に出します。
		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);

			// In design mode, children get no VisibleChanged handler.
			if (UIDesignMode.IsDesignMode)
				return;

			// 全てのコントロールが追加された後に前面に持ち出します。
			if (this.vScroll != null)
				this.vScroll.BringToFront();

			if (e.Control != this.vScroll)
				e.Control.VisibleChanged += Control_VisibleChanged;
		}

		// コントロールの大きさが変動した際に、垂直スクロールバーの表示状態を更新します。
		protected override void OnResize(EventArgs eventargs)
		{
			base.OnResize(eventargs);

			// Skipped without a handle; the update itself is queued on the form's message loop so
			// it sees the final sizes.
			if (UIDesignMode.IsDesignMode || !this.IsHandleCreated || suspending)
				return;

			// コントロールの表示状態が更新された後ににこのコントロールのサイズが変わる場合、正しく計算できない点を徹底的に調査した結果、
			// 非同期的にサイズを変更させる方法が最も確実に上手くいく方法だったので、この方針を取っています。
			this.FindForm().BeginInvoke(
				(MethodInvoker)(() => this.UpdateVScroll()));
		}

		// 垂直スクロールバーの値が変更された際にイベントで呼ばれる
		// スクロールバーの値に基づいて、コントロールの位置を更新する
		private void VScroll_ValueChanged(object sender, EventArgs e)
		{
			if (UIDesignMode.IsDesignMode || !this.IsHandleCreated || suspending)
				return;

			// 垂直スクロールの位置をこのパネル表示領域の上部から引いた位置をコントロールの新しいtop位置とする。
			int newTop = this.ClientRectangle.Top - vScroll.Value;
			foreach (Control c in GetControls())
			{
				c.Top = newTop;
			}
		}

		// パネルに追加されているコントロールのVisibleプロパティが変更された場合に、
		// スクロールバーの表示状態が更新されるように、関連付けられるイベント
		private void Control_VisibleChanged(object sender, EventArgs e)
		{
			if (UIDesignMode.IsDesignMode || !this.IsHandleCreated || suspending)
				return;

			// コントロールの可視状態が変化した場合に、表示状態を更新
			if (((Control)sender).Visible)
			{
				UpdateVScroll();
				if (VScrollVisible)
					vScroll.Value = 0;
			}
		}

	}
}
