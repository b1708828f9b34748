/*
 * Five per-control hooks on the Tekla plugin form do the same thing: each passes the given control
 * unchanged to RefreshImageCombo and does nothing else, so the result is the same whichever hook
 * is called.
 */
using System.Windows.Forms;
using Tekla.Structures.Dialog;

namespace CS_Spiral_concrete_stairs_Net_m006
{
    public partial class MainForm : PluginFormBase
    {
        private void ApplyLayoutToControl(Control control)
        {
            RefreshImageCombo(control);
        }

        private void ApplyStyleToControl(Control control)
        {
            RefreshImageCombo(control);
        }

        private void ApplyValidationToControl(Control control)
        {
            RefreshImageCombo(control);
        }

        private void ApplyBindingToControl(Control control)
        {
            RefreshImageCombo(control);
        }

        /// <summary>
        /// Despite its name, this sets no default values here; its only effect is the
        /// RefreshImageCombo call.
        /// </summary>
        private void ApplyDefaultsToControl(Control control)
        {
            RefreshImageCombo(control);
        }
    }
}
