/*
 * Starts the recording helper executable that sits next to the entry assembly and drives it
 * through a named pipe with small byte-array commands. The constructor kills any earlier copy
 * started from the same path, starts a new one and opens the pipe. Every command method goes
 * through SendData, which writes the message, reads one reply with ReceiveData and returns the
 * reply's first four bytes as an int. Setter methods copy a template array and patch argument
 * bytes into the copy before sending. The pipe handle is the shared state: zero means not
 * connected, and SendData and ReceiveData reconnect when they find it zero.
 */
using System;
using System.Threading;
using WhiteBoard.Model.Settings;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Drawing;
using System.IO;
using System.Text;

namespace WhiteBoard.View.Dialog
{
    /// <summary>
    /// Recorder.exe と通信する
    /// </summary>
    class Recorder
    {
        /// <summary>
        /// レコーダー名
        /// </summary>
        public const string RECORDER_NAME = "Recorder";
        /// <summary>
        /// レコーダーファイル名(EXE)
        /// </summary>
        public const string RECORDER_NAME_EXE = "Recorder.exe";
        /// <summary>
        /// Recorder通信用名前付きパイプ
        /// </summary>
        public const string PIPENAME = @"\\.\pipe\RecorderCommandPipe_{F2CFC41C-636D-4FAD-B65A-078AFC7E3C7E}";

        /// <summary>
        /// 読み取りアクセス
        /// </summary>
        const uint GENERIC_READ = 0x80000000;
        /// <summary>
        /// 書き込みアクセス
        /// </summary>
        const uint GENERIC_WRITE = 0x40000000;
        /// <summary>
        /// 実行アクセス
        /// </summary>
        const uint GENERIC_EXECUTE = 0x20000000;
        /// <summary>
        /// 全アクセス
        /// </summary>
        const uint GENERIC_ALL = 0x10000000;

        /// <summary>
        /// 共有読み込み
        /// </summary>
        const uint FILE_SHARE_READ = 0x00000001;
        /// <summary>
        /// 共有書き込み
        /// </summary>
        const uint FILE_SHARE_WRITE = 0x00000002;
        /// <summary>
        /// 共有削除
        /// </summary>
        const uint FILE_SHARE_DELETE = 0x00000004;


        /// <summary>
        /// 新規作成
        /// </summary>
        const uint CREATE_NEW = 1;
        /// <summary>
        /// 常に新規作成
        /// </summary>
        const uint CREATE_ALWAYS = 2;
        /// <summary>
        /// 存在するファイルを開く
        /// </summary>
        const uint OPEN_EXISTING = 3;
        /// <summary>
        /// 新規作成/開く(常に成功する)
        /// </summary>
        const uint OPEN_ALWAYS = 4;
        /// <summary>
        /// サイズを0で上書き
        /// </summary>
        const uint TRUNCATE_EXISTING = 5;

        /// <summary>
        /// Win32 open call used for the client end of the pipe; on failure it returns
        /// INVALID_HANDLE_VALUE (-1), which ConnectPipe checks for.
        /// </summary>
        [DllImport("kernel32")]
        private static extern IntPtr CreateFile(
            string IpFileName,
            uint dwDesiredAccess,
            uint dwShareMode,
            IntPtr IpSecurityAttributes,
            uint dwCreationDisposition,
            uint dwFlagsAndAttributes,
            IntPtr hTemplateFile
            );

        [DllImport("kernel32")]
        private static extern bool CloseHandle(
            IntPtr hPipe
            );

        /// <summary>
        /// Called with a null overlapped pointer, so each read blocks until the helper writes a
        /// reply.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool ReadFile(
            IntPtr hFile,
            [Out] byte[] lpBuffer,
            uint nNumberOfBytesToRead,
            out uint lpNumberOfBytesRead,
            IntPtr lpOverlapped
            );

        [DllImport("kernel32.dll")]
        private static extern bool WriteFile(
            IntPtr hFile,
            byte[] lpBuffer,
            uint nNumberOfBytesToWrite,
            out uint lpNumberOfBytesWritten,
            IntPtr lpOverlapped
            );

        /// <summary>
        /// Client handle of the pipe; IntPtr.Zero means not connected, and every method that talks
        /// to the helper checks it and tries to connect first.
        /// </summary>
        private IntPtr _hPipe = IntPtr.Zero;

        /// <summary>
        /// Process object of the started helper, null when starting failed; Release only disposes
        /// this object, which does not end the process, so the exit is requested with AppExit.
        /// </summary>
        private Process _recorder;

        /// <summary>
        /// Messages sent over the pipe. Arrays that take arguments are templates: each setter
        /// copies one into a new array before patching, so these fields keep their contents across
        /// calls. SET_OUTPUTFILENAME, SET_RECSCREENBOUNDS, SET_RECWINDOWBOUNDS, SET_WMVPROFILE and
        /// SET_AVIAUDIOREC also supply, at index 1, the multiplier used to size the message.
        /// </summary>
        byte[] INITIALIZE = new byte[] { 
            0x01,
            0x01, 0x00,
            0x01, 0x01
        };
        byte[] DESTORY = new byte[] { 0x02 };
        byte[] GET_LASTERROR = new byte[] { 0x03 };
        byte[] GET_STAUS = new byte[] { 0x04 };
        byte[] SET_RECSCREENBOUNDS = new byte[] { 
            0x05,
            0x02, 0x00,
            0x02, 0x00,
            0x01
        };
        byte[] SET_RECWINDOWBOUNDS = new byte[] {
            0x06,
            0x02, 0x00,
            0x04, 0x00, 0x00, 0x00, 0x00
        };
        byte[] SET_OUTPUTINFO = new byte[] {
            0x07,
            0x02, 0x00,
            0x08, 0x13, 0x14, 0x0A, 0x50, 0x00, 0x1E, 0x00, 0x01
        };
        byte[] SET_OUTPUTFILENAME = new byte[] {
            0x08,
            0x02, 0x00,
            0x00
        };
        byte[] SET_WMVPROFILE = new byte[] {
            0x09,
            0x02, 0x00,
            0x00
        };
        byte[] SET_AVIAUDIOREC = new byte[] {
            0x0A,
            0x01, 0x00,
            0x01, 0x01
        };
        byte[] SET_DPI = new byte[] {
            0x0B,
            0x02, 0x04, 0x00,
            0x60, 0x00, 0x60, 0x00
        };

        /// <summary>
        /// Sent unchanged by Run, Pause, Stop, PauseToStart, GetEvent and AppExit.
        /// </summary>
        byte[] RUN = new byte[] { 0x31 };
        byte[] PAUSE = new byte[] { 0x32 };
        byte[] STOP = new byte[] { 0x33 };
        byte[] RESTART = new byte[] { 0x34 };
        byte[] GET_EVENT = new byte[] { 0x35 };
        byte[] APPEXIT = new byte[] { 0xFF };
        uint FILE_ATTRIBUTE_NORMAL = 0x00000080;

        /// <summary>
        /// Any exception, such as a missing helper executable, is swallowed; the object is then
        /// left with no process and no pipe, and later commands return 0 after one more connection
        /// attempt each.
        /// </summary>
        internal Recorder()
        {
            try
            {
                string path = Path.GetDirectoryName(
                    Assembly.GetEntryAssembly().Location);
                string recorderPath = Path.Combine(path, RECORDER_NAME_EXE);
                // Processes are matched by name, but only those whose executable path equals
                // recorderPath, compared ignoring case, are killed, so a same-named program
                // elsewhere keeps running.
                Process[] recorders = Process.GetProcessesByName(Recorder.RECORDER_NAME);
                foreach (Process p in recorders)
                {
                    try
                    {
                        // MainModule can throw for a process this one may not inspect; that
                        // process is skipped, and the finally block disposes every Process object
                        // either way.
                        if (String.Compare(p.MainModule.FileName, recorderPath, true) == 0)
                        {
                            p.Kill();
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        p.Dispose();
                    }
                }

                // The pipe is opened right after the start; ConnectPipe's retry loop gives the new
                // process about a second to create it.
                _recorder = Process.Start(recorderPath);
                ConnectPipe();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 外部ツール(Recorder)を解放する
        /// </summary>
        internal void Release()
        {
            // Stop is sent before Destory and AppExit, then the pipe is closed; any exception ends
            // the sequence silently.
            try
            {
                Stop();
                Destory();
                AppExit();
                DisConnectPipe();
                if (_recorder != null)
                {
                    _recorder.Dispose();
                    _recorder = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Recorderと接続する
        /// </summary>
        private void ConnectPipe()
        {
            // Does nothing when a handle is already held.
            if (_hPipe == IntPtr.Zero)
            {
                int n = 0;
                int numTrial = 10;
                while (n < numTrial)
                {
                    _hPipe = CreateFile(PIPENAME,
                        GENERIC_READ | GENERIC_WRITE,
                        FILE_SHARE_READ,
                        IntPtr.Zero,
                        OPEN_EXISTING,
                        FILE_ATTRIBUTE_NORMAL,
                        IntPtr.Zero);
                    // INVALID_HANDLE_VALUE is -1, so any non-negative value counts as an open
                    // handle.
                    if (_hPipe.ToInt32() >= 0) break; //成功

                    // 接続できるまで100ms間隔で最大10回試行する
                    Thread.Sleep(100);
                    n ++;
                    // A failed attempt leaves -1 in the field, so it is reset; after the last
                    // failure the field stays zero and callers treat the pipe as closed.
                    _hPipe = IntPtr.Zero;
                }
            }
        }
        /// <summary>
        /// Recorderと通信を終了する
        /// </summary>
        private void DisConnectPipe()
        {
            // Zeroing after closing makes a second call do nothing and lets SendData reconnect
            // later.
            if (_hPipe != IntPtr.Zero)
            {
                CloseHandle(_hPipe);
                _hPipe = IntPtr.Zero;
            }
        }

        /// <summary>
        /// For commands whose reply body is not needed; the reply is still read so the pipe stays
        /// in step.
        /// </summary>
        private int SendData(byte[] data)
        {
            byte[] result;
            return SendData(data, out result);
        }

        /// <summary>
        /// データをRecorderに送信する
        /// </summary>
        /// <param name="data"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private int SendData(byte[] data, out byte[] result)
        {
            // result stays null unless both the write and the read succeed.
            result = null;

            if (_hPipe == IntPtr.Zero)
            {
                // A command sent after a failed start or after DisConnectPipe first retries the
                // connection, which can take about a second when no helper is listening.
                ConnectPipe();
            }
            if (_hPipe != IntPtr.Zero)
            {
                uint resultLength = 0;
                // Exactly one reply is read for each message written, keeping requests and replies
                // paired on the pipe.
                if (WriteFile(_hPipe, data, (uint)data.Length, out resultLength, IntPtr.Zero))
                {
                    result = ReceiveData();
                    if (result != null && result.Length >= 4)
                    {
                        // The first four reply bytes, little-endian on Windows, are the command's
                        // int result; FF FF FF FF gives -1.
                        return BitConverter.ToInt32(result, 0);
                    }
                }
            }
            // 0 is returned when no pipe is open or the write or read fails, so callers cannot
            // tell this from a reply of 0.
            return 0;
        }

        /// <summary>
        /// Recorderから受信
        /// </summary>
        /// <returns></returns>
        private byte[] ReceiveData()
        {
            if (_hPipe == IntPtr.Zero)
            {
                ConnectPipe();
            }
            if (_hPipe != IntPtr.Zero)
            {
                // The whole 2048-byte buffer is returned, not cut to resultLength, so bytes past
                // the reply are zero and callers can read fixed offsets such as 4 without a length
                // check.
                byte[] buff = new byte[2048];
                uint resultLength = 0;
                if (ReadFile(_hPipe, buff, 2048, out resultLength, IntPtr.Zero))
                {
                    return buff;
                }
            }
            return null;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <returns></returns>
        internal int Initialize(FormatType formatType)
        {
            byte[] data = new byte[INITIALIZE.Length];
            INITIALIZE.CopyTo(data, 0);
            // Only index 4 of the five-byte copy changes; the FormatType value is cast to a byte,
            // so values above 255 lose their high bits.
            data[4] = (byte)formatType;
            return SendData(data);
        }

        /// <summary>
        /// 解放
        /// </summary>
        /// <returns></returns>
        internal int Destory()
        {
            return SendData(DESTORY);
        }

        /// <summary>
        /// アプリケーション終了
        /// </summary>
        /// <returns></returns>
        internal int AppExit()
        {
            return SendData(APPEXIT);
        }

        /// <summary>
        /// 最後に発生したエラーコードを取得
        /// </summary>
        /// <returns></returns>
        internal int GetLastError()
        {
            return SendData(GET_LASTERROR);
        }

        /// <summary>
        /// 状態の取得
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        internal int GetStatus(out RecorderState status)
        {
            status = RecorderState.RecorderState_Unknown;
            byte[] result;
            int ret = SendData(GET_STAUS, out result);
            if (result != null && result.Length > 0)
            {
                // Reply bytes 4 to 7 hold the state; ReceiveData always returns 2048 bytes, so any
                // non-null reply passes the check. With no reply, status stays
                // RecorderState_Unknown.
                status = (RecorderState)BitConverter.ToUInt32(result, 4);
            }
            return ret;
        }

        /// <summary>
        /// DPI設定
        /// </summary>
        /// <param name="xDpi"></param>
        /// <param name="yDpi"></param>
        /// <returns></returns>
        internal int SetDpi(int xDpi, int yDpi)
        {
            byte[] data = new byte[SET_DPI.Length];
            SET_DPI.CopyTo(data, 0);
            // Each value is cut to 16 bits and written little-endian at offsets 4 and 6 of the
            // 8-byte copy; 144 becomes 90 00.
            BitConverter.GetBytes((ushort)xDpi).CopyTo(data, 4);
            BitConverter.GetBytes((ushort)yDpi).CopyTo(data, 6);
            return SendData(data);
        }

        /// <summary>
        /// 録画情報の設定
        /// </summary>
        /// <param name="size"></param>
        /// <param name="fps"></param>
        /// <param name="stretch"></param>
        /// <returns></returns>
        internal int SetOutputInfo(Size size, int fps, StretchType stretch)
        {
            byte[] data = new byte[SET_OUTPUTINFO.Length];
            SET_OUTPUTINFO.CopyTo(data, 0);
            // Offset 2 gets the 12-byte template length minus 4, which is 8; width, height, fps
            // and stretch follow as 16-bit values at offsets 4, 6, 8 and 10, and the last byte
            // keeps its template value. For 1280x720 at 30 fps, offsets 4 to 9 read 00 05 D0 02 1E
            // 00.
            BitConverter.GetBytes((ushort)(SET_OUTPUTINFO.Length - 4)).CopyTo(data, 2);
            BitConverter.GetBytes((ushort)size.Width).CopyTo(data, 4);
            BitConverter.GetBytes((ushort)size.Height).CopyTo(data, 6);
            BitConverter.GetBytes((ushort)fps).CopyTo(data, 8);
            BitConverter.GetBytes((ushort)stretch).CopyTo(data, 10);
            return SendData(data);
        }

        /// <summary>
        /// 出力ファイル名の設定
        /// </summary>
        /// <returns></returns>
        internal int SetOutpuFileName(string outputFilePath)
        {
            // count includes one extra character for a terminating zero. A 10-character path gives
            // count 11 and a 4 + 2 * 11 = 26-byte message; the UTF-16 text fills offsets 4 to 23
            // and offsets 24 and 25 stay zero. A null path throws here.
            int count = outputFilePath.Length + 1;
            byte[] data = new byte[SET_OUTPUTFILENAME.Length + SET_OUTPUTFILENAME[1] * (count)];
            SET_OUTPUTFILENAME.CopyTo(data, 0);
            BitConverter.GetBytes(count).CopyTo(data, 2);
            Encoding.Unicode.GetBytes(outputFilePath).CopyTo(data, 4);
            return SendData(data);
        }

        /// <summary>
        /// 録画(キャプチャ)範囲指定
        /// </summary>
        /// <param name="nDisplayIndex"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        internal int SetRecordingScreen(int nDisplayIndex, Rectangle? rect)
        {
            // count is 2 without a rectangle and 10 with one, so the message is 6 + 2 * 2 = 10 or
            // 6 + 2 * 10 = 26 bytes; edges are written only when a rectangle is given, as Left,
            // Top, Right and Bottom rather than a size.
            int count = 2;
            if (rect != null)
            {
                count = 10;
            }
            byte[] data = new byte[SET_RECSCREENBOUNDS.Length + SET_RECSCREENBOUNDS[1] * (count)];
            SET_RECSCREENBOUNDS.CopyTo(data, 0);
            BitConverter.GetBytes(count).CopyTo(data, 2);
            BitConverter.GetBytes(nDisplayIndex).CopyTo(data, 4);
            if (rect != null)
            {
                BitConverter.GetBytes(rect.Value.Left).CopyTo(data, 6);
                BitConverter.GetBytes(rect.Value.Top).CopyTo(data, 8);
                BitConverter.GetBytes(rect.Value.Right).CopyTo(data, 10);
                BitConverter.GetBytes(rect.Value.Bottom).CopyTo(data, 12);
            }
            return SendData(data);
        }

        /// <summary>
        /// 録画(キャプチャ)範囲指定
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        internal int SetRecordingWindow(IntPtr hWnd, Rectangle? rect)
        {
            // Sized as in SetRecordingScreen but over an 8-byte template: 12 bytes without a
            // rectangle, 28 with one. The handle goes in as a 32-bit int at offset 4, the edges as
            // 32-bit ints at offsets 8, 12, 16 and 20.
            int count = 2;
            if (rect != null)
            {
                count = 10;
            }
            byte[] data = new byte[SET_RECWINDOWBOUNDS.Length + SET_RECWINDOWBOUNDS[1] * (count)];
            SET_RECWINDOWBOUNDS.CopyTo(data, 0);
            BitConverter.GetBytes(count).CopyTo(data, 2);
            BitConverter.GetBytes((int)hWnd).CopyTo(data, 4);
            if (rect != null)
            {
                BitConverter.GetBytes(rect.Value.Left).CopyTo(data, 8);
                BitConverter.GetBytes(rect.Value.Top).CopyTo(data, 12);
                BitConverter.GetBytes(rect.Value.Right).CopyTo(data, 16);
                BitConverter.GetBytes(rect.Value.Bottom).CopyTo(data, 20);
            }
            return SendData(data);
        }

        /// <summary>
        /// WMV9圧縮プロファイルを指定
        /// </summary>
        /// <returns></returns>
        internal int SetWmvProfilePath(string wmvProfilePath)
        {
            // Laid out like SetOutpuFileName: UTF-16 text from offset 4 followed by one zero
            // character.
            int count = wmvProfilePath.Length + 1;
            byte[] data = new byte[SET_WMVPROFILE.Length + SET_WMVPROFILE[1] * (count)];
            SET_WMVPROFILE.CopyTo(data, 0);
            BitConverter.GetBytes(count).CopyTo(data, 2);
            Encoding.Unicode.GetBytes(wmvProfilePath).CopyTo(data, 4);
            return SendData(data);
        }

        /// <summary>
        /// AVI録画時にサウンドの記録を組みわせる設定
        /// </summary>
        /// <param name="rec"></param>
        /// <returns></returns>
        internal int SetAviAudioRec(bool rec)
        {
            // Template index 1 holds 1, so the copy is 6 bytes; only index 4 is set, to 1 or 0.
            byte[] data = new byte[SET_AVIAUDIOREC.Length + SET_AVIAUDIOREC[1]];
            SET_AVIAUDIOREC.CopyTo(data, 0);
            data[4] = rec ? (byte)0x01 : (byte)0x00;
            return SendData(data);
        }

        /// <summary>
        /// 録画開始
        /// </summary>
        /// <returns></returns>
        internal int Run()
        {
            return SendData(RUN);
        }

        /// <summary>
        /// 録画中断
        /// </summary>
        /// <returns></returns>
        internal int Pause()
        {
            return SendData(PAUSE);
        }

        /// <summary>
        /// 録画停止
        /// </summary>
        /// <returns></returns>
        internal int Stop()
        {
            return SendData(STOP);
        }

        /// <summary>
        /// 録画再開
        /// </summary>
        /// <returns></returns>
        internal int PauseToStart()
        {
            return SendData(RESTART);
        }

        /// <summary>
        /// 録画中のイベント取得
        /// </summary>
        /// <param name="eEvent"></param>
        /// <returns></returns>
        internal int GetEvent(out int eEvent)
        {
            eEvent = 0;
            byte[] result;
            int ret = SendData(GET_EVENT, out result);
            if (result != null && result.Length > 0)
            {
                // As in GetStatus, reply bytes 4 to 7 carry the value, and eEvent stays 0 when
                // nothing was read; TimeElapsed treats a negative event as a recording failure.
                eEvent = BitConverter.ToInt32(result, 4);
            }
            return ret;
        }
    }
}
