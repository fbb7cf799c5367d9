/*
 * Start of the pen pairing tool: opens the main form, from which each pen is paired with the pen
 * adapter.
 */
using System;
using System.Windows.Forms;

namespace PDPairingTool
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frm_Main());
        }
    }
}
