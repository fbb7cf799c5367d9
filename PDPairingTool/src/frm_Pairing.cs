/*
 * Runs one pen pairing attempt. On load it draws the help tooltip, sends the pairing feature
 * report over HID (unless this is the first pen), and starts a background thread that polls the
 * shared FendaVel flags every 100 ms. The worker never touches controls: it hands each outcome
 * (reply, cancel, disconnect, timeout) to the UI thread with Invoke, and a handler there shows the
 * result and closes the form. Cancel only raises a flag for the worker to read. The cancel command
 * is then sent and awaited on the UI thread. Closing the form reactivates the main form.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using PDPairingTool.Properties;

namespace PDPairingTool
{
    public partial class frm_Pairing : Form
    {
        /// <summary>
        /// Parameterless delegate types that let the worker thread pass each outcome handler to
        /// Invoke, so the handler runs on the UI thread.
        /// </summary>
        private delegate void ThreadCompletedDelegate();
        private delegate void ThreadCanceledDelegate();
        private delegate void ThreadDisConnectedDelegate();
        private delegate void ThreadFailedDelegate();

        /// <summary>
        /// Written by the Cancel button on the UI thread and read by the polling worker. Volatile
        /// makes each loop pass see the latest value.
        /// </summary>
        private volatile bool IsCanceled = false;
        /// <summary>
        /// Set on the UI thread when the form has closed, so the worker stops without invoking.
        /// </summary>
        private volatile bool IsClosed = false;
        private Thread workerThread;

        /// <summary>
        /// Pen ID that goes into the third byte of the pairing command. It is unused when
        /// m_IsFirstPen is true.
        /// </summary>
        private byte m_PenID = 0;
        /// <summary>
        /// When true, StartPairing sends no command and only waits for data to arrive.
        /// </summary>
        private bool m_IsFirstPen = false;

        public frm_Pairing(bool IsFirstPen, byte PenID)
        {
            InitializeComponent(); 
            m_IsFirstPen = IsFirstPen;
            m_PenID = PenID;
        }

        /// <summary>
        /// Called from the Load handler, so the UI thread runs it before the worker exists.
        /// </summary>
        internal void StartPairing()
        {
            if (!m_IsFirstPen)
            {
                /* Send order to HID */
                byte[] SendData = new byte[8];
                SendData[0] = 0x01;
                SendData[1] = 0x05;
                SendData[2] = m_PenID;       /* Pen ID */
                SendData[3] = 0x00;
                SendData[4] = 0x00;
                SendData[5] = 0x00;
                SendData[6] = 0x00;
                SendData[7] = 0x00;

                // Cleared before sending so that earlier data is not taken as this command's
                // reply.
                FendaVel.IsDataReceived = false;
                bool ret = frm_Main.Instance.hid.SetFeatureReport(SendData, false);
                // A failed send never starts the worker. AbortAll_OnError reports the error,
                // disables the main form's buttons and closes this dialog.
                if (false == ret)
                {
                    /* If Set Command Failed, Wait for response is not needed. */
                    AbortAll_OnError();
                    return;
                }
            }
            IsCanceled = false;
            if (m_IsFirstPen)
            {
                FendaVel.IsDataReceived = false;
            }

            // Background thread, so a worker still polling does not keep the process alive after
            // the forms close.
            workerThread = new Thread(WaitPairingResult);
            workerThread.IsBackground = true;
            workerThread.Start();
        }

        /// <summary>
        /// Runs on the worker thread. Each pass checks disconnection first, then cancellation, then
        /// the timeout, and then sleeps 100 ms, so an outcome is noticed at most about 100 ms late.
        /// Invoke blocks the worker until the handler returns, and the thread ends right after.
        /// </summary>
        private void WaitPairingResult()
        {
            ThreadCompletedDelegate Completed = new ThreadCompletedDelegate(ThreadCompleted);
            ThreadCanceledDelegate Cancelled = new ThreadCanceledDelegate(ThreadCanceled);
            ThreadDisConnectedDelegate DisConnected = new ThreadDisConnectedDelegate(ThreadDisConnect);
            ThreadFailedDelegate Failed = new ThreadFailedDelegate(ThreadFailed);

            /* Wait for response of from Pen */
            Stopwatch sw = new Stopwatch();
            sw.Start();
            while(!FendaVel.IsDataReceived)
            {
                if (IsClosed)
                {
                    return;
                }

                if (true == FendaVel.IsDisConnected)
                {
                    this.Invoke(DisConnected);
                    return;
                }

                if (true == IsCanceled)
                {
                    this.Invoke(Cancelled);
                    return;
                }

                // The stopwatch is paused only while it is read. ElapsedMilliseconds is the total
                // since the loop began, compared with FendaVel.HID_TIMEOUT_PAIRING in
                // milliseconds.
                sw.Stop();
                if (sw.ElapsedMilliseconds > FendaVel.HID_TIMEOUT_PAIRING)
                {
                    /* Timeout */
                    this.Invoke(Failed);
                    return;
                }
                sw.Start();

                Thread.Sleep(100);
            }

            if (IsClosed)
            {
                return;
            }
            this.Invoke(Completed);

            return;
        }

        /// <summary>
        /// Runs on the UI thread once FendaVel.IsDataReceived is set. Success requires the reply's
        /// second byte to echo the 0x05 sent in the pairing command and its fourth byte to be 0x00.
        /// Any other reply is reported as a pairing failure.
        /// </summary>
        private void ThreadCompleted()
        {
            /* Check received data from Pen */
            byte CmdConverted = FendaVel.ReceivedData[1];

            if (CmdConverted == 0x05)
            {
                /* Judge Command Result */
                byte ChkResult = FendaVel.ReceivedData[3];
                if (ChkResult == 0x00)
                {
                    MsgBox.Show(this, Properties.Resources.IDS_MESS_INF_PAIRING_SUCCESS,
                                      Properties.Resources.IDS_MESS_APP_NAME,
                                      MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.Hide();
                    CloseWindow();
                    return;
                }
                else
                {
                    MsgBox.Show(this, Properties.Resources.IDS_MESS_ERR_PAIRING_FAIL,
                                      Properties.Resources.IDS_MESS_APP_NAME,
                                      MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    this.Hide();
                    CloseWindow();
                    return;
                }
            }
            else
            {
                /* When Unsuitable Data Received, Judge Error. */
                MsgBox.Show(this, Properties.Resources.IDS_MESS_ERR_PAIRING_FAIL,
                                  Properties.Resources.IDS_MESS_APP_NAME,
                                  MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.Hide();
                CloseWindow();
                return;
            }
        }

        /// <summary>
        /// Runs on the UI thread after the worker saw IsCanceled. It sends the 0x06 command and
        /// polls on this thread for a reply, against HID_TIMEOUT_DEFAULT. A send failure or timeout
        /// goes to AbortAll_OnError, and a reply shows the stopped-pairing message.
        /// </summary>
        private void ThreadCanceled()
        {
            /* Send Cancel Pairing to HID */
            byte[] SendData = new byte[8];
            SendData[0] = 0x01;
            SendData[1] = 0x06;
            SendData[2] = 0x00;
            SendData[3] = 0x00;
            SendData[4] = 0x00;
            SendData[5] = 0x00;
            SendData[6] = 0x00;
            SendData[7] = 0x00;

            FendaVel.IsDataReceived = false;
            bool ret = frm_Main.Instance.hid.SetFeatureReport(SendData, false);
            if (false == ret)
            {
                /* If Set Command Failed, Wait for response is not needed. */
                AbortAll_OnError();
                return;
            }

            /* Wait for response of from Pen */
            Stopwatch sw = new Stopwatch();
            sw.Start();
            while (false == FendaVel.IsDataReceived)
            {
                Thread.Sleep(100);

                sw.Stop();
                if (sw.ElapsedMilliseconds > FendaVel.HID_TIMEOUT_DEFAULT)
                {
                    /* Timeout */
                    AbortAll_OnError();
                    return;
                }
                sw.Start();
            }

            MsgBox.Show(this, Properties.Resources.IDS_MESS_ERR_STOP_PAIRING,
                              Properties.Resources.IDS_MESS_APP_NAME,
                              MessageBoxButtons.OK, MessageBoxIcon.Warning);
            
            this.Hide();
            CloseWindow();
            return;
        }

        /// <summary>
        /// A pairing timeout shows the failure message. Unlike AbortAll_OnError, it leaves the main
        /// form's buttons enabled.
        /// </summary>
        private void ThreadFailed()
        {
            AbortPairingFail();
        }

        private void AbortPairingFail()
        {
            MsgBox.Show(this, Properties.Resources.IDS_MESS_ERR_PAIRING_FAIL,
                              Properties.Resources.IDS_MESS_APP_NAME,
                              MessageBoxButtons.OK, MessageBoxIcon.Warning);
            CloseWindow();
        }

        /// <summary>
        /// A disconnect is handled like a send failure: unknown-result message, main buttons
        /// disabled, dialog closed.
        /// </summary>
        private void ThreadDisConnect()
        {
            AbortAll_OnError();
        }


        private void AbortAll_OnError()
        {
            // Hidden before the message, so only the message box stays visible while the user
            // reads it.
            this.Hide();
            MsgBox.Show(this, Properties.Resources.IDS_MESS_ERR_UNKNOWN_RESULT,
	                      Properties.Resources.IDS_MESS_APP_NAME,
	                      MessageBoxButtons.OK, MessageBoxIcon.Warning);
            frm_Main.Instance.DisableButtons();
            CloseWindow();
            return;
        }

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            // Only sets the flag. The worker notices it on its next pass and invokes
            // ThreadCanceled, which sends the cancel command.
            IsCanceled = true;
            return;
        }

        private void CloseWindow()
        {
            this.Close();
        }

        private void frm_Pairing_Load(object sender, EventArgs e)
        {
            // Dereferences Owner, so the dialog must be shown with an owner form.
            TopMost = Owner.TopMost;
            Draw_ToolTipSurface();
            StartPairing();
            return;
        }

        private void frm_Pairing_FormClosed(object sender, FormClosedEventArgs e)
        {
            IsClosed = true;
            frm_Main.Instance.Activate();
        }

        /// <summary>
        /// Draws two figures, each with a caption to its side, onto the link's tooltip background
        /// bitmap and sets that bitmap as the tooltip surface. Example, left to right: text boxes
        /// start at x = 120 + 2·13 = 146, are 500 − 120 − 3·13 = 341 wide and 80 high, at y = 15
        /// and y = 95.
        /// </summary>
        private void Draw_ToolTipSurface()
        {
            /* Tooltip width */
            int tt_width = 500;
            /* Tooltip height */
            int tt_height = 190;
            /* Figure width */
            int fig_width = 120;

            /* Figure left position */
            int fig_left = 13;
            /* Figure upper position */
            int fig_upper = 15;
            /* Figure vertical margin */
            int fig_vmargin = 79 + 16;


            /* Size WxH of popup display */
            lnk_PairingSet.ToolTip_Size = new Size(tt_width, tt_height);

            /* Background image of tooltip */
            Bitmap MyImage = lnk_PairingSet.ToolTipBackground;
            Graphics tip = Graphics.FromImage(MyImage);

            /* Get the figure images in the tooltip */
            Bitmap fig1 = new Bitmap(Properties.Resources.PB1Pairing);
            Bitmap fig2 = new Bitmap(Properties.Resources.PB2Pairing);

            /* Get Current Language */
            string culture_name = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;

            Font mincho;
            // The caption font is picked from the UI culture name, with the last branch as the
            // default.
            if (culture_name.Contains("ja-"))
            {
                mincho = new Font("ＭＳ Ｐゴシック", 8.0F);
            }
            else if (culture_name.Contains("zh-"))
            {
                mincho = new Font("Simsun", 8.0F);
            }
            else
            {
                /* Default : English */
                mincho = new Font("Arial", 8.0F);
            }

            StringFormat format = StringFormat.GenericDefault;
            format.LineAlignment = StringAlignment.Center;

            RectangleF rect1 = new RectangleF(fig_width + 2 * fig_left, fig_upper, tt_width - fig_width - 3 * fig_left, 80);
            RectangleF rect2 = new RectangleF(fig_width + 2 * fig_left, fig_vmargin, tt_width - fig_width - 3 * fig_left, 80);

            // For culture names containing "ar", the layout is mirrored. Figures move to x = 500 −
            // 13 − 120 = 367 and text runs right to left from x = 13 to 354, leaving the same
            // 13-pixel gap before the figure.
            if (false == culture_name.Contains("ar"))
            {
                tip.DrawImageUnscaled(fig1, new Point(fig_left, fig_upper));
                tip.DrawImageUnscaled(fig2, new Point(fig_left, fig_vmargin));
            }
            else
            {
                tip.DrawImageUnscaled(fig1, new Point(tt_width - fig_left - fig_width, fig_upper));
                tip.DrawImageUnscaled(fig2, new Point(tt_width - fig_left - fig_width, fig_vmargin));
                format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;

                rect1 = new RectangleF(fig_left, fig_upper, tt_width - fig_width - 3 * fig_left, 80);
                rect2 = new RectangleF(fig_left, fig_vmargin, tt_width - fig_width - 3 * fig_left, 80);
            }

            tip.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            tip.DrawString(Resources.IDS_MESS_TOOLTIP_PB1, mincho, Brushes.Black, rect1, format);
            tip.DrawString(Resources.IDS_MESS_TOOLTIP_PB2, mincho, Brushes.Black, rect2, format);

            /* Dispose all resources */
            fig1.Dispose();
            fig2.Dispose();
            mincho.Dispose();

            tip.Dispose();

            /* Set tooltip image */
            lnk_PairingSet.ToolTipSurface = MyImage;
        }
    }
}
