/*
 * Stand-in for the pen adapter, a USB HID device, and the HID access to it: feature reports go out,
 * input reports come back. No device is opened. Each feature report is answered as the adapter
 * answers it, with an input report built from the command: {report ID, command, pen ID, status, 0...}.
 * The pairing command 0x05 is answered once the pen has joined, PairingDelay ms later, with
 * PairingStatus; the cancel command 0x06 drops a pending pairing and, like any other command, is
 * answered at once with status 0. Replies come on a thread of their own, as a device reader's do.
 * Disconnect() reports the adapter unplugged; sends fail from then on.
 */
using System;
using System.Threading;

namespace PDPairingTool
{
    public class PenAdapterHid
    {
        private const byte CMD_PAIRING = 0x05;
        private const byte CMD_CANCEL_PAIRING = 0x06;

        private readonly object m_Lock = new object();
        /// <summary>
        /// Raised by each pairing or cancel command; a pending pairing answers only if it is still
        /// the latest.
        /// </summary>
        private int m_PairingSerial = 0;
        private volatile bool m_IsConnected = true;

        /// <summary>
        /// An input report came from the adapter. Raised on the reply thread, never on the caller's.
        /// </summary>
        public event Action<byte[]> InputReportReceived;

        /// <summary>
        /// The adapter was unplugged. Raised on a thread of its own.
        /// </summary>
        public event EventHandler Disconnected;

        public PenAdapterHid()
        {
            PairingDelay = 3000;
            PairingStatus = 0x00;
        }

        /// <summary>
        /// Milliseconds from the pairing command until the pen joins; Timeout.Infinite if it never does.
        /// </summary>
        public int PairingDelay { get; set; }

        /// <summary>
        /// Status byte of the pairing reply: 0x00 when the pen joined, another value when it did not.
        /// </summary>
        public byte PairingStatus { get; set; }

        /// <summary>
        /// Sends a feature report. False if the adapter is gone. The flag is not used here: the
        /// reply always comes as an input report.
        /// </summary>
        public bool SetFeatureReport(byte[] data, bool flag)
        {
            if (!m_IsConnected)
            {
                return false;
            }

            byte[] reply = new byte[data.Length];
            reply[0] = data[0];
            reply[1] = data[1];
            reply[2] = data[2];

            int delay = 0;
            int serial;
            lock (m_Lock)
            {
                if (data[1] == CMD_PAIRING || data[1] == CMD_CANCEL_PAIRING)
                {
                    m_PairingSerial++;
                }
                serial = m_PairingSerial;
            }
            if (data[1] == CMD_PAIRING)
            {
                if (PairingDelay == Timeout.Infinite)
                {
                    return true;
                }
                delay = PairingDelay;
                reply[3] = PairingStatus;
            }

            Thread replyThread = new Thread(() =>
            {
                Thread.Sleep(delay);
                lock (m_Lock)
                {
                    if (data[1] == CMD_PAIRING && serial != m_PairingSerial)
                    {
                        return;
                    }
                }
                if (m_IsConnected && InputReportReceived != null)
                {
                    InputReportReceived(reply);
                }
            });
            replyThread.IsBackground = true;
            replyThread.Start();
            return true;
        }

        /// <summary>
        /// Reports the adapter unplugged.
        /// </summary>
        public void Disconnect()
        {
            m_IsConnected = false;
            Thread thread = new Thread(() =>
            {
                if (Disconnected != null)
                {
                    Disconnected(this, EventArgs.Empty);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
