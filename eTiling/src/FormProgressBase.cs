/*
 * Base form for progress dialogs. Every progress property throws NotSupportedException until a
 * derived form overrides it, so each derived form supplies only the members it supports. Canceled
 * is the cancellation event, and derived forms raise it through FireCancel.
 */
using System;
using System.Windows.Forms;

namespace eTiling
{
    public class FormProgressBase : Form
    {
        public event EventHandler Canceled;

        public virtual bool VisibleCancelButton
        {
            // These setter-only cancel options throw here, so a derived form that does not
            // override one fails the first time it is assigned.
            set { throw new NotSupportedException(); }
        }

        public virtual bool EnableCancelButton
        {
            set { throw new NotSupportedException(); }
        }

        public virtual bool EnableCancelDialogResult
        {
            set { throw new NotSupportedException(); }
        }

        public virtual string MessageText
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public virtual string SubMessageText
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public virtual bool IsCanceled
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public virtual int Percentage
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        protected void FireCancel()
        {
            if (Canceled != null)
            {
                Canceled(this, EventArgs.Empty);
            }
        }
    }
}
