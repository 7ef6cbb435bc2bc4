/*
 * Edits a ControlAlignment's component list from the property grid through a modal dialog.
 * EditValue gathers the Control instances in the designer container and preloads
 * ControlSelectingForm with them and the instance's current selection. It returns the dialog's
 * selection on OK. GetEditStyle reports Modal, so the grid offers a button that calls EditValue.
 */
namespace eTiling
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using System.Collections.Generic;

    class AlignmentControlSelectingEditor : UITypeEditor
    {
        public AlignmentControlSelectingEditor()
        {

        }

        // Displays the UI for value selection.
        public override object EditValue(
            System.ComponentModel.ITypeDescriptorContext context,
            System.IServiceProvider provider, object value)
        {
            ControlAlignment control = (ControlAlignment)context.Instance;

            List<Component> _components = new List<Component>();
            

            // Components that are not controls are left out, so only controls can be picked.
            foreach (object component in context.Container.Components)
            {
                if (component is Control)
                {
                    _components.Add((Control)component);
                }
            }

            ControlSelectingForm form = new ControlSelectingForm();

            form.Initialize(_components.ToArray());
            form.SelectedComponents = control.Components;

            if (form.ShowDialog() == DialogResult.OK)
            {
                return form.SelectedComponents;
            }
            else
            {
                // Any result other than OK hands back the existing list, so the property keeps its
                // value.
                return control.Components;
            }
        }

        // Indicates whether the specified context supports an editor style.
        public override UITypeEditorEditStyle GetEditStyle(
            ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
