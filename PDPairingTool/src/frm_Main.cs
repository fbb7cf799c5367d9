/*
 * Main form of the tool. It opens the pen adapter and, for the pen number chosen, the pairing dialog.
 * The adapter's reports arrive on the adapter's reader thread; the handlers here store them in
 * FendaVel, where the pairing dialog waits for them.
 */
using System;
using System.Windows.Forms;
using PDPairingTool.Properties;

namespace PDPairingTool
{
    public partial class frm_Main : Form
    {
        /// <summary>
        /// The main form, for the pairing dialog to reach the adapter and the buttons.
        /// </summary>
        public static frm_Main Instance;

        /// <summary>
        /// The pen adapter.
        /// </summary>
        public PenAdapterHid hid;

        public frm_Main()
        {
            InitializeComponent();
            Instance = this;
            this.Text = Resources.IDS_MESS_APP_NAME;

            FendaVel.IsDisConnected = false;
            hid = new PenAdapterHid();
            hid.InputReportReceived += new Action<byte[]>(hid_InputReportReceived);
            hid.Disconnected += new EventHandler(hid_Disconnected);
        }

        /// <summary>
        /// Called after an error that leaves the adapter in an unknown state: no further pairing
        /// is started from this window.
        /// </summary>
        public void DisableButtons()
        {
            btn_Pairing.Enabled = false;
        }

        private void btn_Pairing_Click(object sender, EventArgs e)
        {
            using (frm_Pairing pairing = new frm_Pairing(false, (byte)nud_PenID.Value))
            {
                pairing.ShowDialog(this);
            }
        }

        /// <summary>
        /// Runs on the adapter's reader thread. The data is stored before the flag is raised, so
        /// a reader of the flag finds the data complete.
        /// </summary>
        private void hid_InputReportReceived(byte[] data)
        {
            FendaVel.ReceivedData = data;
            FendaVel.IsDataReceived = true;
        }

        /// <summary>
        /// Runs on the adapter's reader thread.
        /// </summary>
        private void hid_Disconnected(object sender, EventArgs e)
        {
            FendaVel.IsDisConnected = true;
        }
    }
}
