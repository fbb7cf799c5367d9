/*
 * Message boxes of the tool, shown over the given owner window.
 */
using System.Windows.Forms;

namespace PDPairingTool
{
    internal static class MsgBox
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }
    }
}
