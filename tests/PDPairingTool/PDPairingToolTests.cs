using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using PDPairingTool;
using Xunit;

namespace WhiteBoard.Tests.PDPairing
{
    /// <summary>
    /// Mono's WinForms has one X11 driver for the whole process, so these forms run alone.
    /// </summary>
    [CollectionDefinition("PDPairingTool", DisableParallelization = true)]
    public class PDPairingToolCollection
    {
    }

    /// <summary>
    /// Pairs a pen through the tool's main form and pairing dialog, with the adapter stand-in
    /// answering, and records each message box the dialog shows.
    /// </summary>
    [Collection("PDPairingTool")]
    public class PDPairingToolTests
    {
        private class Outcome
        {
            public List<string> Messages = new List<string>();
            public bool PairingButtonEnabled;
            public bool DialogDisposed;
        }

        private static readonly ResourceManager Strings =
            new ResourceManager("PDPairingTool.Properties.Resources", typeof(frm_Main).Assembly);

        /// <summary>
        /// Opens the main form, lets arrange set up the adapter, clicks Pair, calls whileOpen once
        /// the pairing dialog shows, and closes every message box, noting its text.
        /// </summary>
        private static Outcome Pair(Action<PenAdapterHid> arrange, Action<frm_Pairing, PenAdapterHid> whileOpen)
        {
            Outcome outcome = new Outcome();
            Exception error = null;
            Thread ui = new Thread(() =>
            {
                try
                {
                    frm_Main main = new frm_Main();
                    arrange(main.hid);
                    Button pair = (Button)main.Controls.Find("btn_Pairing", true)[0];
                    frm_Pairing dialog = null;
                    System.Windows.Forms.Timer watch = new System.Windows.Forms.Timer();
                    watch.Interval = 50;
                    watch.Tick += (s, e) =>
                    {
                        foreach (Form form in new List<Form>(System.Linq.Enumerable.Cast<Form>(System.Windows.Forms.Application.OpenForms)))
                        {
                            if (form is frm_Pairing && dialog == null)
                            {
                                dialog = (frm_Pairing)form;
                                if (whileOpen != null)
                                {
                                    whileOpen(dialog, main.hid);
                                }
                            }
                            else if (form.GetType().Name == "MessageBoxForm")
                            {
                                // Mono's message box is a form that keeps its text in this field.
                                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                                outcome.Messages.Add((string)text.GetValue(form));
                                form.Close();
                            }
                        }
                    };
                    main.Shown += (s, e) =>
                    {
                        watch.Start();
                        pair.PerformClick();
                        watch.Stop();
                        outcome.PairingButtonEnabled = pair.Enabled;
                        outcome.DialogDisposed = dialog != null && dialog.IsDisposed;
                        main.Close();
                    };
                    System.Windows.Forms.Application.Run(main);
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(30000), "the tool did not finish");
            Assert.Null(error);
            return outcome;
        }

        private static void ClickCancel(frm_Pairing dialog, PenAdapterHid hid)
        {
            ((Button)dialog.Controls.Find("btn_Cancel", true)[0]).PerformClick();
        }

        [Fact]
        public void PairingSucceedsWhenTheAdapterEchoesStatusZero()
        {
            Outcome outcome = Pair(hid => hid.PairingDelay = 100, null);

            Assert.Equal(new[] { Strings.GetString("IDS_MESS_INF_PAIRING_SUCCESS") }, outcome.Messages);
            Assert.True(outcome.DialogDisposed);
            Assert.True(outcome.PairingButtonEnabled);
        }

        [Fact]
        public void FailureStatusReportsPairingFailed()
        {
            Outcome outcome = Pair(hid => { hid.PairingDelay = 100; hid.PairingStatus = 0x01; }, null);

            Assert.Equal(new[] { Strings.GetString("IDS_MESS_ERR_PAIRING_FAIL") }, outcome.Messages);
            Assert.True(outcome.DialogDisposed);
            Assert.True(outcome.PairingButtonEnabled);
        }

        [Fact]
        public void NoReplyTimesOutAsPairingFailedAndKeepsTheButtons()
        {
            Outcome outcome = Pair(hid => hid.PairingDelay = Timeout.Infinite, null);

            Assert.Equal(new[] { Strings.GetString("IDS_MESS_ERR_PAIRING_FAIL") }, outcome.Messages);
            Assert.True(outcome.DialogDisposed);
            Assert.True(outcome.PairingButtonEnabled);
        }

        [Fact]
        public void CancelSendsTheStopCommandAndReportsPairingStopped()
        {
            Outcome outcome = Pair(hid => hid.PairingDelay = Timeout.Infinite, ClickCancel);

            Assert.Equal(new[] { Strings.GetString("IDS_MESS_ERR_STOP_PAIRING") }, outcome.Messages);
            Assert.True(outcome.DialogDisposed);
            Assert.True(outcome.PairingButtonEnabled);
        }

        [Fact]
        public void DisconnectReportsAnUnknownResultAndDisablesTheButtons()
        {
            Outcome outcome = Pair(hid => hid.PairingDelay = Timeout.Infinite, (dialog, hid) => hid.Disconnect());

            Assert.Equal(new[] { Strings.GetString("IDS_MESS_ERR_UNKNOWN_RESULT") }, outcome.Messages);
            Assert.True(outcome.DialogDisposed);
            Assert.False(outcome.PairingButtonEnabled);
        }

        [Fact]
        public void ClosingTheDialogWhileItWaitsStopsTheWait()
        {
            Thread worker = null;
            Outcome outcome = Pair(hid => hid.PairingDelay = Timeout.Infinite, (dialog, hid) =>
            {
                worker = (Thread)typeof(frm_Pairing).GetField("workerThread", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                dialog.Close();
            });

            Assert.Empty(outcome.Messages);
            Assert.True(outcome.DialogDisposed);
            // A wait that went on would, at its 10 s timeout, call the disposed dialog from its
            // thread: an exception there ends the tool.
            Assert.True(worker.Join(2000), "the wait went on after the dialog closed");
        }
    }
}
