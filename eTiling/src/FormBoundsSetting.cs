/*
 * Holds a form's position, size and window state, and stores them in the profile section "Form".
 * Values come either from a live form through SetValueBy or from a profile through ReadProfile,
 * the only members that set them. int.MinValue in any coordinate marks bounds that were never
 * saved, which IsDefault reports. WriteProfile writes that marker for a minimized form, so a form
 * saved while minimized reads back as default bounds in the Normal state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MiraTo.Profile;

namespace eTiling
{
    /// <summary>
    /// Formの位置、サイズを格納するクラス
    /// </summary>
    public class FormBoundsSetting
    {
        /// <summary>
        /// Formの位置を取得または設定します。
        /// </summary>
        public Point Location
        {
            get;
            private set;
        }

        /// <summary>
        /// Formのサイズを取得または設定します。
        /// </summary>
        public Size Size
        {
            get;
            private set;
        }

        /// <summary>
        /// 作成当時のモニタースケールを取得または設定します。
        /// </summary>
        public float MonitorScale
        {
            // Set only by ReadProfile; it is 0 when the profile has no entry.
            get;
            private set;
        }

        /// <summary>
        /// 作成時の表示倍率を取得または設定します。
        /// </summary>
        public float DisplayMagnification
        {
            get;
            private set;
        }

        /// <summary>
        /// Formの中心位置を取得します。
        /// </summary>
        public Point Center
        {
            get
            {
                // Uses integer halves of the size: Location (100, 50) and Size (801, 600) give
                // (500, 350).
                int x = Location.X + Size.Width / 2;
                int y = Location.Y + Size.Height / 2;
                return new Point(x, y);
            }
        }

        /// <summary>
        /// Formの WindowState を取得または設定します。
        /// </summary>
        public FormWindowState WindowState
        {
            get;
            private set;
        }

        /// <summary>
        /// デフォルト状態かどうかを取得します。
        /// </summary>
        public bool IsDefault
        {
            get
            {
                // A single sentinel coordinate is enough to count as default. A new instance holds
                // zeros, not int.MinValue, so it reports false until a profile without bounds is
                // read.
                if (Location.X != int.MinValue && Location.Y != int.MinValue
                    && Size.Width != int.MinValue && Size.Height != int.MinValue)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public void SetValueBy(Form form)
        {
            // Copies only position, size and state; the two scale properties keep their earlier
            // values.
            Location = form.Location;
            Size = form.Size;
            WindowState = form.WindowState;
        }

        /// <summary>
        /// プロファイルを保存します。
        /// </summary>
        public void WriteProfile(Profile profile)
        {
            // Minimized bounds are not kept; the sentinel values and Normal are written instead.
            if (WindowState != FormWindowState.Minimized)
            {
                profile.SetValue("Form", "Left", Location.X);
                profile.SetValue("Form", "Top", Location.Y);
                profile.SetValue("Form", "Width", Size.Width);
                profile.SetValue("Form", "Height", Size.Height);
                profile.SetValue("Form", "WindowState", WindowState.ToString());
            }
            else
            {
                profile.SetValue("Form", "Left", int.MinValue);
                profile.SetValue("Form", "Top", int.MinValue);
                profile.SetValue("Form", "Width", int.MinValue);
                profile.SetValue("Form", "Height", int.MinValue);
                profile.SetValue("Form", "WindowState", FormWindowState.Normal.ToString());
            }
            // Written from the current ApplicationScale, not from the MonitorScale and
            // DisplayMagnification properties.
            profile.SetValue("Form", "MonitorScale", (double)ApplicationScale.Scale);
            profile.SetValue("Form", "DisplayMagnification", (double)ApplicationScale.Magnification);
        }

        /// <summary>
        /// プロパティを読み込みます。
        /// </summary>
        public void ReadProfile(Profile profile)
        {
            // Missing keys yield int.MinValue, so IsDefault becomes true for a profile without
            // saved bounds.
            int left = profile.GetValue("Form", "Left", int.MinValue);
            int top = profile.GetValue("Form", "Top", int.MinValue);
            int width = profile.GetValue("Form", "Width", int.MinValue);
            int height = profile.GetValue("Form", "Height", int.MinValue);
            string windowStateString = profile.GetValue("Form", "WindowState", FormWindowState.Normal.ToString());

            Location = new Point(left, top);
            Size = new Size(width, height);
            FormWindowState windowState;
            // A state string that does not parse falls back to Normal.
            if (Enum.TryParse(windowStateString, out windowState))
            {
                this.WindowState = windowState;
            }
            else
            {
                this.WindowState = FormWindowState.Normal;
            }

            this.MonitorScale = (float)profile.GetValue("Form", "MonitorScale", 0.0);
            this.DisplayMagnification = (float)profile.GetValue("Form", "DisplayMagnification", 0.0);
        }
    }
}
