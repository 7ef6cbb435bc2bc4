/*
 * Subclasses the native window of a WinForms ComboBox so it can repaint the closed box with flat
 * colors and bitmap arrow buttons instead of the default rendering. Mouse, leave and reflected
 * dropdown/closeup messages update the mouseOver, mouseOverOnButton, mousePressed and dropDown
 * flags, and WM_PAINT reads them to choose the frame, background and button image. Every hit test
 * and drawing step works from the rectangles GetLayout computes from the current client size, so
 * painting and hover detection agree. The subclass attaches when the combo box handle exists,
 * detaches on HandleDestroyed, and attaches again when a new handle is created. Simple style is
 * passed straight through and left unpainted.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using Win32API;

namespace eTiling.CustomControls
{
    internal class CustomComboBoxNativeWindow : NativeWindow
    {
        #region Native
        /// <summary>
        /// Standard combo box message; sent with wParam 1 it opens the list.
        /// </summary>
        private const int CB_SHOWDROPDOWN = 0x14F;
        #endregion

        /// <summary>
        /// Colors for DropDownList style, chosen per state in DrawDropDownListStyle.
        /// </summary>
        private static readonly Color DropDownListHotBackgroundColor = Color.FromArgb(229, 241, 251);
        private static readonly Color DropDownListHotFrameColor = Color.FromArgb(0, 120, 215);
        private static readonly Color DropDownListPressBackgroundColor = Color.FromArgb(204, 228, 247);
        private static readonly Color DropDownListPressFrameColor = Color.FromArgb(0, 84, 153);
        private static readonly Color DropDownListNormalButtonColor = Color.FromArgb(225, 225, 225);
        private static readonly Color DropDownListNormalFrameColor = Color.FromArgb(173, 173, 173);
        private static readonly Color DropDownListDisabledButtonColor = Color.FromArgb(204, 204, 204);
        private static readonly Color DropDownListDisabledFrameColor = Color.FromArgb(191, 191, 191);

        /// <summary>
        /// Colors for DropDown style and for image or owner-draw boxes, used by
        /// DrawDropDownStyleOrImageComboBox; DropDownNormalButtonColor is defined equal to the
        /// background.
        /// </summary>
        private static readonly Color DropDownBackgroundColor = Color.FromArgb(255, 255, 255);
        private static readonly Color DropDownFocusedFrameColor = Color.FromArgb(0, 120, 215);
        private static readonly Color DropDownHotFrameColor = Color.FromArgb(23, 23, 23);
        private static readonly Color DropDownHotButtonColor = Color.FromArgb(229, 241, 251);
        private static readonly Color DropDownHotButtonFrameColor = Color.FromArgb(0, 120, 215);
        private static readonly Color DropDownPressButtonColor = Color.FromArgb(204, 228, 247);
        private static readonly Color DropDownPressButtonFrameColor = Color.FromArgb(0, 84, 153);
        private static readonly Color DropDownNormalFrameColor = Color.FromArgb(142, 142, 142);
        private static readonly Color DropDownNormalButtonColor = DropDownBackgroundColor;
        private static readonly Color DropDownDisabledFrameColor = Color.FromArgb(216, 216, 216);

        /// <summary>
        /// Button arrow images are looked up once per process by scale percentage; for example, a
        /// magnification of 1.5 asks for set 150.
        /// </summary>
        private static readonly ComboBoxButtonImageSet Images = ComboBoxButtonImageList.GetImages((int)(ApplicationScale.Magnification * 100f));

        /// <summary>
        /// Width of the arrow button in pixels, fixed once in the static constructor and shared by
        /// all instances.
        /// </summary>
        private static readonly int ButtonWidth;

        /// <summary>
        /// The wrapped control; all property proxies below read from it.
        /// </summary>
        private ComboBox comboBox;
        private bool isToolStrip;
        private bool mouseOver;
        private bool mouseOverOnButton;
        private bool mousePressed;
        /// <summary>
        /// True between the reflected CBN_DROPDOWN and CBN_CLOSEUP notifications, and cleared when
        /// the box is hidden or disabled.
        /// </summary>
        private bool dropDown;
        /// <summary>
        /// Off-screen bitmap the box is composed into before a single DrawImage onto the control;
        /// it is recreated whenever it is null or its size differs from the outer border.
        /// </summary>
        private Bitmap controlImage;

        static CustomComboBoxNativeWindow()
        {
            try
            {
                // Scroll bar arrow width for the application's DPI; a magnification of 1.5 passes
                // 144.
                ButtonWidth = USER32.GetSystemMetricsForDpi(USER32.SM_CXHSCROLL, (uint)Math.Round(96f * ApplicationScale.Magnification));
            }
            catch
            {
                // If the DPI-aware call throws, the 96-DPI metric is scaled instead, with one
                // pixel kept unscaled: a metric of 17 at 1.5 gives (16 × 1.5) + 1 = 25.
                ButtonWidth = (int)((USER32.GetSystemMetrics(USER32.SM_CXHSCROLL) - 1) * ApplicationScale.Magnification) + 1;
            }
        }

        /// <summary>
        /// Attaches now if the handle already exists, and otherwise waits for HandleCreated,
        /// because AssignHandle needs a real window handle.
        /// </summary>
        public CustomComboBoxNativeWindow(ComboBox comboBox)
        {
            this.comboBox = comboBox;

            if (comboBox.IsHandleCreated)
                Asign();
            else
                comboBox.HandleCreated += new EventHandler(ComboBox_HandleCreated);
        }

        /// <summary>
        /// Wraps the ComboBox hosted by a ToolStripComboBox; isToolStrip only changes the
        /// DropDownList background, which then stays white.
        /// </summary>
        public CustomComboBoxNativeWindow(ToolStripComboBox comboBox) : this(comboBox.ComboBox)
        {
            isToolStrip = true;
        }

        /// <summary>
        /// Finalizer releases the composition bitmap.
        /// </summary>
        ~CustomComboBoxNativeWindow()
        {
            controlImage?.Dispose();
            controlImage = null;
        }

        /// <summary>
        /// Called after a left click on the button has been processed; a subclass that returns
        /// false keeps the list from being forced open with CB_SHOWDROPDOWN.
        /// </summary>
        protected virtual bool WillDropDown()
        {
            return true;
        }

        protected override void WndProc(ref Message m)
        {
            // Simple style keeps its list always visible, so none of the custom tracking or
            // painting applies.
            if (DropDownStyle == ComboBoxStyle.Simple)
            {
                base.WndProc(ref m);
                return;
            }

            const int WM_WINDOWPOSCHANGING = 0x0046;
            const int WM_PAINT = 0x000F;
            const int WM_MOUSEMOVE = 0x0200;
            const int WM_LBUTTONDOWN = 0x0201;
            const int WM_MOUSELEAVE = 0x02A3;
            // WinForms reflects WM_COMMAND notifications back to the control with this offset
            // message; the notification code sits in the high word of wParam.
            const int WM_REFLECT_COMMAND = 0x2111;
            const int CBN_DROPDOWN = 7;
            const int CBN_CLOSEUP = 8;

            switch (m.Msg)
            {
                // The edit child is resized after the default handling, so it stays left of the
                // painted inner border whenever the combo box moves or resizes.
                case WM_WINDOWPOSCHANGING:
                    base.WndProc(ref m);
                    if (DropDownStyle == ComboBoxStyle.DropDown)
                        ResizeDropDownTextBox();
                    break;
                case WM_MOUSEMOVE:
                    ComboBoxLayout layout = GetLayout();
                    // A refresh is posted only when the pointer crosses the button edge, so plain
                    // moves within one region cause no repaint; BeginInvoke runs it after this
                    // message returns.
                    bool isMouseOnButtonBuffer = IsMouseOn(layout.ButtonRect);
                    if (isMouseOnButtonBuffer != mouseOverOnButton)
                    {
                        mouseOverOnButton = isMouseOnButtonBuffer;
                        BeginInvoke(new MethodInvoker(() =>
                        {
                            Refresh();
                        }));
                    }
                    mouseOver = true;
                    // Any move clears the pressed look; it shows again only on the next
                    // WM_LBUTTONDOWN or while the list is open.
                    mousePressed = false;
                    base.WndProc(ref m);
                    break;
                case WM_LBUTTONDOWN:
                    mousePressed = true;
                    ComboBoxLayout layout2 = GetLayout();
                    // For a click on the button, the default handling runs first, then the list is
                    // opened explicitly with CB_SHOWDROPDOWN unless WillDropDown declines.
                    if (IsMouseOn(layout2.ButtonRect))
                    {
                        base.WndProc(ref m);
                        if (WillDropDown())
                        {
                            USER32.SendMessage(m.HWnd, CB_SHOWDROPDOWN, (IntPtr)1, IntPtr.Zero);
                        }
                    }
                    else
                        base.WndProc(ref m);
                    break;
                case WM_MOUSELEAVE:
                    ComboBoxLayout layout3 = GetLayout();
                    // mouseOver is recomputed from the current cursor position rather than
                    // cleared, so the frame keeps its hover color if the pointer is still inside
                    // the client area.
                    mouseOver = IsMouseOn(layout3.ClientRect);
                    mouseOverOnButton = false;
                    mousePressed = false;
                    base.WndProc(ref m);
                    break;
                case WM_REFLECT_COMMAND:
                    // Shifting wParam right by 16 extracts the notification code; a wParam of (7
                    // << 16) | id gives CBN_DROPDOWN.
                    switch (m.WParam.ToInt32() >> 16)
                    {
                        case CBN_DROPDOWN:
                            dropDown = true;
                            mousePressed = false;
                            // Repaints immediately so the pressed frame shows while the list is
                            // open.
                            Refresh();
                            break;
                        case CBN_CLOSEUP:
                            dropDown = false;
                            mousePressed = false;
                            ComboBoxLayout layout4 = GetLayout();
                            // After closing, hover state is taken from where the cursor is now,
                            // and a repaint is posted only if the cursor has left the box.
                            mouseOver = IsMouseOn(layout4.ClientRect);
                            mouseOverOnButton = IsMouseOn(layout4.ButtonRect);
                            if (!mouseOver)
                            {
                                BeginInvoke(new MethodInvoker(() =>
                                {
                                    Refresh();
                                }));
                            }
                            break;
                        default:
                            // Any other reflected notification, such as a selection change, posts
                            // a repaint so the drawn text and state catch up.
                            BeginInvoke(new MethodInvoker(() =>
                            {
                                Refresh();
                            }));
                            break;
                    }
                    // Every reflected notification is still passed on, so the control's own
                    // handling runs after the flags are updated.
                    base.WndProc(ref m);
                    break;
                case WM_PAINT:
                    ComboBoxLayout layout1 = GetLayout();
                    Rectangle clientRect = layout1.ClientRect;
                    USER32.PAINTSTRUCT ps = new USER32.PAINTSTRUCT();

                    bool processWasBeginPaint = false;
                    IntPtr hdc;
                    // If wParam carries no DC, or USER32.PaintWParamIsDC is false, BeginPaint
                    // supplies one and must be paired with EndPaint below; otherwise the caller's
                    // DC in wParam is drawn on.
                    if (m.WParam == IntPtr.Zero || !USER32.PaintWParamIsDC)
                    {
                        hdc = USER32.BeginPaint(Handle, ref ps);
                        m.WParam = hdc;
                        processWasBeginPaint = true;
                    }
                    else
                        hdc = m.WParam;

                    // Clipping to the client rectangle keeps drawing inside the control; the
                    // region is deleted once painting is done.
                    IntPtr newClipRgn = GDI32.CreateRectRgn(clientRect.Left, clientRect.Top, clientRect.Right, clientRect.Bottom);
                    GDI32.SelectClipRgn(hdc, newClipRgn);

                    using (Graphics g = Graphics.FromHdc(hdc))
                    {
                        // DropDown, owner-drawn and image combo boxes share one painter; only a
                        // normal-draw DropDownList goes to DrawDropDownListStyle, which draws the
                        // text itself.
                        if (DropDownStyle == ComboBoxStyle.DropDown ||
                            DrawMode != DrawMode.Normal ||
                            comboBox is CustomImageComboBox)
                            DrawDropDownStyleOrImageComboBox(g, layout1);

                        else
                            DrawDropDownListStyle(g, layout1);
                    }
                    if (processWasBeginPaint)
                        USER32.EndPaint(Handle, ref ps);
                    GDI32.DeleteObject(newClipRgn);
                    // Base is not called for this message, so the default painting never runs.
                    m.Result = (IntPtr)1;
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        /// <summary>
        /// These members forward to the wrapped ComboBox so the drawing code can read as if it were
        /// inside the control.
        /// </summary>
        private bool Enabled
        {
            get { return comboBox.Enabled; }
        }

        private bool Visible
        {
            get { return comboBox.Visible; }
        }

        private DrawMode DrawMode
        {
            get { return comboBox.DrawMode; }
        }

        private Color BackColor
        {
            get { return comboBox.BackColor; }
        }

        private bool Focused
        {
            get { return comboBox.Focused; }
        }

        private string Text
        {
            get { return comboBox.Text; }
        }

        private Font Font
        {
            get { return comboBox.Font; }
        }

        private Rectangle ClientRectangle
        {
            get { return comboBox.ClientRectangle; }
        }

        private ComboBoxStyle DropDownStyle
        {
            get { return comboBox.DropDownStyle; }
        }

        private Rectangle RectangleToScreen(Rectangle rectangle)
        {
            return comboBox.RectangleToScreen(rectangle);
        }

        /// <summary>
        /// Posts the delegate to the control's message queue; it runs after the current message has
        /// been handled.
        /// </summary>
        private void BeginInvoke(Delegate method)
        {
            comboBox.BeginInvoke(method);
        }

        private void Refresh()
        {
            comboBox.Refresh();
        }

        /// <summary>
        /// AssignHandle routes the window's messages through WndProc above. The lifecycle and state
        /// handlers are hooked only once attached, and Release removes them again.
        /// </summary>
        private void Asign()
        {
            AssignHandle(comboBox.Handle);
            if (DropDownStyle == ComboBoxStyle.DropDown)
            {
                ResizeDropDownTextBox();
            }
            comboBox.HandleDestroyed += new EventHandler(ComboBox_HandleDestroyed);
            comboBox.EnabledChanged += new EventHandler(ComboBox_EnabledChanged);
            comboBox.VisibleChanged += new EventHandler(ComboBox_VisibleChanged);
        }

        /// <summary>
        /// Narrows the edit child of a DropDown box so it ends before the arrow button.
        /// </summary>
        private void ResizeDropDownTextBox()
        {
            const uint GW_CHILD = 5;
            const uint SWP_NOMOVE = 0x0002;
            const uint SWP_SHOWWINDOW = 0x0040;

            // GW_CHILD returns the first child window, the edit box in DropDown style; if there is
            // none, nothing is changed.
            IntPtr textBoxHandle = USER32.GetWindow(Handle, GW_CHILD);
            if (textBoxHandle == IntPtr.Zero) return;

            USER32.RECT rect = new USER32.RECT();
            USER32.GetClientRect(textBoxHandle, ref rect);

            ComboBoxLayout layout = GetLayout();
            // The width ends 5 pixels left of the inner border's right edge: with client width 121
            // and button width 17 the inner right is 101, so the edit becomes 96 wide when its
            // client left is 0.
            int width = layout.InnerBorder.Right - 5 - rect.left;

            // SWP_NOMOVE keeps the edit's position, and its current client height is reused.
            USER32.SetWindowPos(textBoxHandle, IntPtr.Zero, 0, 0, width, rect.bottom, SWP_NOMOVE | SWP_SHOWWINDOW);
        }

        /// <summary>
        /// Hiding or disabling clears every interaction flag, so the box does not come back in a
        /// hot or pressed state.
        /// </summary>
        private void ComboBox_VisibleChanged(object sender, EventArgs e)
        {
            if (!Visible)
            {
                mouseOver = false;
                mouseOverOnButton = false;
                mousePressed = false;
                dropDown = false;
            }
        }

        private void ComboBox_EnabledChanged(object sender, EventArgs e)
        {
            if (!Enabled)
            {
                mouseOver = false;
                mouseOverOnButton = false;
                mousePressed = false;
                dropDown = false;
            }
        }
        /// <summary>
        /// Detaches from the destroyed handle and re-registers HandleCreated, removing it first so
        /// it is never subscribed twice; a recreated handle is then attached again by Asign.
        /// </summary>
        private void Release()
        {
            ReleaseHandle();
            comboBox.HandleCreated -= new EventHandler(ComboBox_HandleCreated);
            comboBox.HandleCreated += new EventHandler(ComboBox_HandleCreated);
            comboBox.HandleDestroyed -= new EventHandler(ComboBox_HandleDestroyed);
            comboBox.EnabledChanged -= new EventHandler(ComboBox_EnabledChanged);
            comboBox.VisibleChanged -= new EventHandler(ComboBox_VisibleChanged);
        }

        private void ComboBox_HandleCreated(object sender, EventArgs e)
        {
            Asign();
        }

        private void ComboBox_HandleDestroyed(object sender, EventArgs e)
        {
            Release();
        }

        /// <summary>
        /// Paints DropDown-style, owner-drawn and image combo boxes. The text of a plain DropDown
        /// box is not drawn here; owner-draw boxes also get their inner area filled with BackColor,
        /// and an image combo box draws its selected item too.
        /// </summary>
        private void DrawDropDownStyleOrImageComboBox(Graphics controlGraphics, ComboBoxLayout layout)
        {
            Rectangle clientRect = layout.ClientRect;
            Rectangle outerBorder = layout.OuterBorder;
            Rectangle buttonRect = layout.ButtonRect;
            Rectangle innerBorder = layout.InnerBorder;
            Point textLocation = layout.TextLocation;

            // The bitmap is one pixel larger than the outer border because DrawRectangle covers
            // Width + 1 by Height + 1 pixels.
            Size drawingAreaSize = new Size(outerBorder.Width + 1, outerBorder.Height + 1);
            if (controlImage == null ||
                controlImage.Size != outerBorder.Size)
            {
                controlImage?.Dispose();
                controlImage = null;

                controlImage = new Bitmap(drawingAreaSize.Width, drawingAreaSize.Height);
            }
            using (Graphics g = Graphics.FromImage(controlImage))
            {
                // Shifting by the outer border origin lets the layout rectangles be used unchanged
                // while drawing into the bitmap.
                g.TranslateTransform(-outerBorder.Left, -outerBorder.Top);

                // Draw background
                using (Brush brush = new SolidBrush(DropDownBackgroundColor))
                {
                    g.FillRectangle(brush, clientRect);
                }

                if (DrawMode != DrawMode.Normal || comboBox is CustomImageComboBox) // Image combo box is DrawMode == OwnerDrawFixed
                {
                    using (SolidBrush brush = new SolidBrush(BackColor))
                    {
                        g.FillRectangle(brush, innerBorder);
                    }
                }

                if (comboBox is CustomImageComboBox) // Image combo box is DrawMode == OwnerDrawFixed
                {
                    Color foreColor = Enabled ? SystemColors.ControlText : SystemColors.GrayText;
                    Region currentClipRegion = g.Clip;
                    try
                    {
                        g.Clip = new Region(innerBorder);

                        // The content area is the inner border inset on each side by the text
                        // offset: inner 3,3,97×17 with text at 4,4 gives 4,4,95×15.
                        Rectangle drawingContentsRect = new Rectangle(textLocation.X, textLocation.Y,
                            innerBorder.Size.Width - (textLocation.X - innerBorder.X) * 2,
                            innerBorder.Size.Height - (textLocation.Y - innerBorder.Y) * 2);
                        (comboBox as CustomImageComboBox).DrawSelectedItemContents(g, drawingContentsRect, foreColor);
                    }
                    finally
                    {
                        g.Clip = currentClipRegion;
                    }
                    // No focus rectangle is drawn while the list is open.
                    if (Focused && !dropDown)
                    {
                        ControlPaint.DrawFocusRectangle(g, innerBorder);
                    }
                }

                // State precedence is disabled, then pressed or open, then hovering on the button,
                // then normal; only the pressed and hot buttons get a drawn border.
                if (!Enabled)  // 無効
                {
                    DrawButton(g, buttonRect, "Disabled", DropDownBackgroundColor);

                    using (Pen pen = new Pen(DropDownDisabledFrameColor))
                    {
                        g.DrawRectangle(pen, outerBorder);
                    }
                }
                else if (mousePressed || dropDown)
                {
                    using (Pen pen = new Pen(DropDownFocusedFrameColor))
                    {
                        g.DrawRectangle(pen, outerBorder);
                    }
                    DrawButton(g, buttonRect, "Pressed", DropDownPressButtonColor, DropDownPressButtonFrameColor);
                }
                else if (mouseOverOnButton)
                {
                    using (Pen pen = new Pen(Focused ? DropDownFocusedFrameColor : DropDownHotFrameColor))
                    {
                        g.DrawRectangle(pen, outerBorder);
                    }
                    DrawButton(g, buttonRect, "Hot", DropDownHotButtonColor, DropDownHotButtonFrameColor);
                }
                else
                {
                    DrawButton(g, buttonRect, "Normal", DropDownBackgroundColor);

                    // In the normal state, focus outranks hover for the frame color.
                    Color frameColor = DropDownNormalFrameColor;
                    if (Focused)
                    {
                        frameColor = DropDownFocusedFrameColor;
                    }
                    else if (mouseOver)
                    {
                        frameColor = DropDownHotFrameColor;
                    }

                    using (Pen pen = new Pen(frameColor))
                    {
                        g.DrawRectangle(pen, outerBorder);
                    }
                }
                // One blit at the outer border origin puts the composed image on the control.
                controlGraphics.DrawImage(controlImage, outerBorder.Location);
            }
        }

        /// <summary>
        /// Paints a normal-draw DropDownList. It picks colors for disabled, pressed or open, hover,
        /// or normal, then fills the background, draws Text clipped to the inner border, adds the
        /// focus rectangle, button and frame, and blits the bitmap.
        /// </summary>
        private void DrawDropDownListStyle(Graphics controlGraphics, ComboBoxLayout layout)
        {
            Rectangle clientRect = layout.ClientRect;
            Rectangle outerBorder = layout.OuterBorder;
            Rectangle buttonRect = layout.ButtonRect;
            Rectangle innerBorder = layout.InnerBorder;
            Point textLocation = layout.TextLocation;

            Size drawingAreaSize = new Size(outerBorder.Width + 1, outerBorder.Height + 1);
            if (controlImage == null ||
                controlImage.Size != outerBorder.Size)
            {
                controlImage?.Dispose();
                controlImage = null;
                controlImage = new Bitmap(drawingAreaSize.Width, drawingAreaSize.Height);
            }
            using (Graphics g = Graphics.FromImage(controlImage))
            {
                g.TranslateTransform(-outerBorder.Left, -outerBorder.Top);

                Color frameColor;
                Color backgroundColor;
                Color buttonBackColor;
                string buttonStatus;

                if (Enabled) // 有効
                {
                    if (mousePressed || dropDown)  // 押下
                    {
                        buttonBackColor = DropDownListPressBackgroundColor;
                        // Inside a tool strip the background stays white and only the button takes
                        // the state color; elsewhere the whole box does.
                        backgroundColor = isToolStrip ? DropDownBackgroundColor : buttonBackColor;
                        frameColor = DropDownListPressFrameColor;
                        buttonStatus = "Pressed";
                    }
                    else if (mouseOver)   // ホバー
                    {
                        buttonBackColor = DropDownListHotBackgroundColor;
                        backgroundColor = isToolStrip ? DropDownBackgroundColor : buttonBackColor;
                        frameColor = DropDownListHotFrameColor;
                        buttonStatus = "Hot";
                    }
                    else// 無押下
                    {
                        buttonBackColor = DropDownListNormalButtonColor;
                        backgroundColor = isToolStrip ? DropDownBackgroundColor : buttonBackColor;
                        frameColor = DropDownListNormalFrameColor;
                        buttonStatus = "Normal";
                    }
                }
                else  // 無効
                {
                    // Disabled boxes use the button color for the background even inside a tool
                    // strip.
                    buttonBackColor = DropDownListDisabledButtonColor;
                    backgroundColor = buttonBackColor;
                    frameColor = DropDownListDisabledFrameColor;
                    buttonStatus = "Disabled";
                }

                // Draw background
                using (Brush brush = new SolidBrush(backgroundColor))
                {
                    g.FillRectangle(brush, clientRect);
                }

                using (Brush brush = new SolidBrush(Enabled ? SystemColors.ControlText : SystemColors.GrayText))
                {
                    g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

                    // The previous clip is restored in finally, so the button and frame drawn
                    // below are not clipped to the inner border.
                    Region currentClipRegion = g.Clip;
                    try
                    {
                        g.Clip = new Region(innerBorder);
                        g.DrawString(Text, Font, brush, textLocation, StringFormat.GenericTypographic);
                    }
                    finally
                    {
                        g.Clip = currentClipRegion;
                    }
                }

                if (Focused && !dropDown)
                {
                    ControlPaint.DrawFocusRectangle(g, innerBorder);
                }

                // Draw button
                DrawButton(g, buttonRect, buttonStatus, buttonBackColor);

                using (Pen pen = new Pen(frameColor))
                {
                    g.DrawRectangle(pen, outerBorder);
                }

                controlGraphics.DrawImage(controlImage, outerBorder.Location);
            }
        }

        /// <summary>
        /// buttonType picks the image: "Disabled", "Hot" and "Pressed" select their own image, and
        /// any other string gives Normal. The image is centered in buttonRect at its own pixel
        /// size, so a 17×22 button at x 103 with a 9×5 image draws it at (107, 9).
        /// </summary>
        private static void DrawButton(Graphics g, Rectangle buttonRect, string buttonType, Color backgroundColor, Color? borderColor = null)
        {
            using (Brush brush = new SolidBrush(backgroundColor))
            {
                g.FillRectangle(brush, buttonRect);
            }

            Image buttonImage = Images.Normal;
            switch (buttonType)
            {
                case "Disabled":
                    buttonImage = Images.Disabled;
                    break;
                case "Hot":
                    buttonImage = Images.Hot;
                    break;
                case "Pressed":
                    buttonImage = Images.Pressed;
                    break;
            }

            int centerX = buttonRect.Width / 2;
            int centerY = buttonRect.Height / 2;
            Point marginPoint = new Point(centerX - buttonImage.Width / 2,
                                          centerY - buttonImage.Height / 2);
            marginPoint.Offset(buttonRect.Location);

            g.DrawImage(buttonImage, new Rectangle(marginPoint, buttonImage.Size), new Rectangle(0, 0, buttonImage.Width, buttonImage.Height), GraphicsUnit.Pixel);

            // A border is drawn only when a color is passed.
            if (borderColor.HasValue)
            {
                using (Pen pen = new Pen(borderColor.Value))
                {
                    g.DrawRectangle(pen, buttonRect);
                }
            }
        }

        /// <summary>
        /// Compares the cursor's current screen position, not the coordinates in the message, with
        /// the rectangle converted to screen coordinates.
        /// </summary>
        private bool IsMouseOn(Rectangle rect)
        {
            Point mousePosition = Control.MousePosition;
            return RectangleToScreen(rect).Contains(mousePosition);
        }

        /// <summary>
        /// Derives every drawing and hit-test rectangle from the client size. With a 121×23 client
        /// and ButtonWidth 17, the outer border is 0,0,120×22 and the button is 103,0,17×22,
        /// reaching the outer right edge. The inner border starts at 3,3 with height 17 and width
        /// 97 for DropDownList or 98 otherwise, and text starts at 4,4.
        /// </summary>
        private ComboBoxLayout GetLayout()
        {
            Rectangle clientRect = ClientRectangle;
            Rectangle outerBorder = new Rectangle(clientRect.Location,
                                              new Size(clientRect.Width - 1, clientRect.Height - 1));

            int buttonWidth = ButtonWidth;
            Rectangle buttonRect = new Rectangle(outerBorder.Right - 1 - buttonWidth + 1,
                                                  outerBorder.Y,
                                                  buttonWidth,
                                                  outerBorder.Height);

            int leftBuffer = outerBorder.Left + 3;
            // DropDownList leaves one more pixel between the inner border and the button than
            // DropDown does.
            int widthBuffer = (DropDownStyle == ComboBoxStyle.DropDownList ? buttonRect.Left - 4 : buttonRect.Left - 3) - leftBuffer + 1;
            int topBuffer = outerBorder.Top + 3;
            int heightBuffer = outerBorder.Bottom - 3 - topBuffer + 1;

            Rectangle innerBorder = new Rectangle(leftBuffer, topBuffer, widthBuffer, heightBuffer);

            Point textLocation = new Point(innerBorder.Left + 1, innerBorder.Top + 1);

            return new ComboBoxLayout()
            {
                ClientRect = clientRect,
                OuterBorder = outerBorder,
                InnerBorder = innerBorder,
                ButtonRect = buttonRect,
                TextLocation = textLocation,
            };
        }

        /// <summary>
        /// Rectangles produced by GetLayout, in client coordinates.
        /// </summary>
        protected struct ComboBoxLayout
        {
            public Rectangle ClientRect;
            public Rectangle OuterBorder;
            public Rectangle InnerBorder;
            public Point TextLocation;
            public Rectangle ButtonRect;
        }
    }
}
