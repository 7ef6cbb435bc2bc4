/*
 * Temporarily sets the Anchor of a control and all of its descendants to Top|Left and later puts
 * the saved values back. ResetAnchor walks the control tree depth first, children before their
 * parent, recording each control's anchor in memory before overwriting it. RestoreAnchor walks the
 * same way, restoring and removing every control it finds in memory. Because a restore consumes
 * the saved entries, each reset is undone once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace eTiling
{
    /// <summary>
    /// Formの指定Controlに対してAnchorStyleを既定(Top, Left)にして、元の状態に戻すことが出来るクラスです。
    /// </summary>
    /// <seealso cref="T:System.IDisposable"/>
    internal class ControlAnchorResetter : IDisposable
    {
        private Control control;
        /// <summary>
        /// Saved anchors keyed by control; entries exist only between a reset and the next restore.
        /// </summary>
        private Dictionary<Control, AnchorStyles> memory = new Dictionary<Control, AnchorStyles>();

        /// <summary>
        /// <see cref="ControlAnchorResetter"/> の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="control">制御フォームのアンカー状態を提供する <see cref="T:System.Windows.Forms.Control"/> クラスのインスタンスです。</param>
        public ControlAnchorResetter(Control control)
        {
            this.control = control;
        }

        /// <summary>
        /// 関連付けられたすべてのリソースを解放します。
        /// </summary>
        public void Dispose()
        {
            // After Dispose, control is null, so ResetAnchor and RestoreAnchor return without
            // doing anything.
            this.memory?.Clear();
            this.memory = null;
            this.control = null;
        }

        /// <summary>
        /// 関連するコントロールを取得します。
        /// </summary>
        public Control Control
        {
            get
            {
                return this.control;
            }
        }

        /// <summary>
        /// AnchorStyleを記録して、既定(Top, Left)にします。
        /// </summary>
        public void ResetAnchor()
        {
            if (this.control == null)
            {
                return;
            }

            resetAnchor(this.control);
        }

        /// <summary>
        /// 記録している状態にして、AnchorStyleを復元します。
        /// </summary>
        public void RestoreAnchor()
        {
            if (this.control == null)
            {
                return;
            }

            restoreAnchor(this.control);
        }

        /// <summary>
        /// 記録した内容を参考にして、AnchorStyleを復元します。
        /// </summary>
        /// <param name="control">AnchorStyleを復元する <see cref="Control"/> インターフェイス</param>
        private void restoreAnchor(Control control)
        {
            // Children are restored before their parent, the same order the reset used.
            foreach (Control embedded in control.Controls)
            {
                restoreAnchor(embedded);
            }

            AnchorStyles anchor;
            // Controls added after the reset have no entry and keep their current anchor.
            if (this.memory.TryGetValue(control, out anchor))
            {
                control.Anchor = anchor;
                // Removing the entry means a second restore leaves the control alone.
                this.memory.Remove(control);
            }
        }

        /// <summary>
        /// AnchorStyleを記録して、既定(Top, Left)にします。
        /// </summary>
        /// <param name="control">AnchorStyleを操作をする <see cref="Control"/> インターフェイス</param>
        private void resetAnchor(Control control)
        {
            foreach (Control embedded in control.Controls)
            {
                resetAnchor(embedded);
            }

            // The indexer overwrites, so a second reset before a restore saves Top|Left over the
            // original value, and the restore then keeps Top|Left.
            this.memory[control] = control.Anchor;
            control.Anchor = AnchorStyles.Top | AnchorStyles.Left;
        }
    }
}
