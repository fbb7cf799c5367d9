/*
 * State shared between the pen adapter's reader and the pairing dialog. The reader writes it on its
 * own thread, never on the UI thread, because the dialog waits for a reply on the UI thread too.
 * Timeouts are in milliseconds.
 */
namespace PDPairingTool
{
    internal static class FendaVel
    {
        /// <summary>
        /// Longest wait for the adapter's reply to a plain command such as cancel.
        /// </summary>
        public const int HID_TIMEOUT_DEFAULT = 1000;
        /// <summary>
        /// Longest wait for the reply to the pairing command, which comes once the pen has joined.
        /// </summary>
        public const int HID_TIMEOUT_PAIRING = 10000;

        /// <summary>
        /// Set when an input report has been stored in ReceivedData.
        /// </summary>
        public static volatile bool IsDataReceived = false;
        /// <summary>
        /// Set when the adapter has been unplugged.
        /// </summary>
        public static volatile bool IsDisConnected = false;
        /// <summary>
        /// The last input report: report ID, command, pen ID, status.
        /// </summary>
        public static byte[] ReceivedData = new byte[8];
    }
}
