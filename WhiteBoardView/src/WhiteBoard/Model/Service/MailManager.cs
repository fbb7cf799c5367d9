/*
 * Sends mail through the Simple MAPI functions in MAPI32.DLL. Callers add recipients and
 * attachment paths, may open a session with Logon, and call SendMailPopup. That call marshals both
 * lists into unmanaged arrays, passes a MapiMessage to MAPISendMail with the dialog flag, then
 * frees the arrays and empties the lists. The session handle is shared by Logon, Logoff, SendMail
 * and disposal, which logs off a session left open. Two static helpers instead start the helper
 * executable beside the entry assembly and return its exit code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;
using WpfApplicationFramework;
using WpfApplicationFramework.Helper;

namespace WhiteBoard.Model.Service
{
    public class MailManager : DisposableObject
    {
        /// <summary>
        /// MAPIセッションの取得/解放の際にキーとして利用するオブジェクト
        /// </summary>
        private IntPtr session;

        /// <summary>
        /// メールの宛先リスト
        /// </summary>
        private List<MAPI.MapiRecipDesc> recipientsList = new List<MAPI.MapiRecipDesc>();

        /// <summary>
        /// メールの添付ファイルリスト
        /// </summary>
        private List<string> attachmentsList = new List<string>();




        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MailManager()
        {

        }

        /// <summary>
        /// マネージリソースを解放する
        /// </summary>
        protected override void OnDisposeManagedResource()
        {
            // Clearing and nulling the lists drops any recipients and attachments that were queued
            // but never sent.
            if (recipientsList != null)
            {
                recipientsList.Clear();
                recipientsList = null;
            }
            if (attachmentsList != null)
            {
                attachmentsList.Clear();
                attachmentsList = null;
            }

            // A session still open from Logon is closed here, the same as calling Logoff.
            if (session != IntPtr.Zero)
            {
                MAPI.MAPILogoff(session, IntPtr.Zero, 0, 0);
                session = IntPtr.Zero;
            }

            base.OnDisposeManagedResource();
        }

        /// <summary>
        /// To宛にメールアドレスを追加する
        /// </summary>
        /// <param name="email">Toアドレスに追加するメールアドレス</param>
        /// <returns>処理の成功/失敗</returns>
        public bool AddRecipientTo(string email)
        {
            // Only To recipients can be added from outside; the HowTo value becomes the recipient
            // class.
            return this.AddRecipient(email, MAPI.HowTo.MAPI_TO);
        }

        /// <summary>
        /// メールに添付するファイルのパスを追加する
        /// </summary>
        /// <param name="filePath">対象ファイルのファイルパス</param>
        public void AddAttachment(string filePath)
        {
            // Paths are stored without checks and become file descriptors only when the mail is
            // sent.
            attachmentsList.Add(filePath);
        }

        /// <summary>
        /// 宛先を追加する
        /// </summary>
        /// <param name="email">mailaddress</param>
        /// <param name="howTo">howto</param>
        /// <returns>処理の成功/失敗</returns>
        private bool AddRecipient(string email, MAPI.HowTo howTo)
        {
            MAPI.MapiRecipDesc recipient = new MAPI.MapiRecipDesc();

            recipient.recipClass = (int)howTo;
            // The e-mail goes into the name field while the address field stays null; the method
            // always returns true.
            recipient.name = email;

            recipientsList.Add(recipient);

            return true;
        }

        /// <summary>
        /// POPUPメールを開始する
        /// </summary>
        /// <param name="strSubject">件名</param>
        /// <param name="strBody">本文</param>
        /// <returns>発火状態</returns>
        public int SendMailPopup(string strSubject, string strBody)
        {
            // The dialog flag makes the mail client open its compose window with these fields
            // filled in.
            return this.SendMail(strSubject, strBody, MAPI.MAPI_DIALOG);
        }

        /// <summary>
        ///  Mail送信を開始する
        /// </summary>
        /// <param name="strSubject">件名</param>
        /// <param name="strBody">本文</param>
        /// <param name="how">Maildialog表示方法(ポップアップorバック(not support)</param>
        /// <returns>発火状態</returns>
        private int SendMail(string strSubject, string strBody, int how)
        {
            MAPI.MapiMessage msg = new MAPI.MapiMessage();

            int mapiStatus;
            try
            {
                msg.subject = strSubject;
                msg.noteText = strBody;

                #region Handle recipients
                // Check if there are any recipients specified.
                // If so, process them all.
                msg.recips = this.GetRecipients(out msg.recipCount);
                #endregion

                #region Handle attachments
                // Check if there are file attachments specified.
                // If so, process them all.
                msg.files = this.GetAttachments(out msg.fileCount);
                #endregion

                // A zero session handle is passed when Logon was not called; the result is the
                // MAPI status code, and -2 below marks a managed exception during marshaling or
                // the call.
                mapiStatus = MAPI.MAPISendMail(session, new IntPtr(0), msg, how, 0);
            }
            catch (Exception)
            {
                mapiStatus = -2;
            }
            finally
            {
                // Runs whether or not sending succeeded, freeing the unmanaged arrays and emptying
                // both lists, so each message needs its recipients and attachments added again.
                this.Cleanup(ref msg);
            }
            return mapiStatus;
        }

        /// <summary>
        /// 宛先リストのIntPtrを取得する
        /// </summary>
        /// <param name="recipCount">宛先件数</param>
        /// <returns>宛先リストのIntPtr</returns>
        private IntPtr GetRecipients(out int recipCount)
        {
            recipCount = 0;

            if (this.recipientsList.Count == 0)
            {
                // With no recipients, a zero pointer and a count of 0 go into the message.
                return IntPtr.Zero;
            }

            int size = Marshal.SizeOf(typeof(MAPI.MapiRecipDesc));

            // One block holds the structures back to back; each StructureToPtr also allocates
            // unmanaged copies of the strings, which Cleanup releases with DestroyStructure before
            // freeing the block.
            IntPtr recipientPtrs = Marshal.AllocHGlobal(this.recipientsList.Count * size);
            IntPtr ptr = recipientPtrs;

            foreach (MAPI.MapiRecipDesc recipient in this.recipientsList)
            {
                Marshal.StructureToPtr(recipient, (IntPtr)ptr, false);
                ptr += size;
            }

            recipCount = this.recipientsList.Count;

            return recipientPtrs;
        }

        /// <summary>
        /// 添付ファイルリストのIntPtrを取得する
        /// </summary>
        /// <param name="fileCount">添付ファイル数</param>
        /// <returns>添付ファイルリストのIntPtr</returns>
        private IntPtr GetAttachments(out int fileCount)
        {
            fileCount = 0;

            if (this.attachmentsList == null)
            {
                return IntPtr.Zero;
            }

            // With no attachments, or more than MAX_ATTACHMENTS (20), none are attached at all,
            // not the first 20, and the count stays 0.
            if ((this.attachmentsList.Count <= 0) ||
                (this.attachmentsList.Count > MAPI.MAX_ATTACHMENTS))
            {
                return IntPtr.Zero;
            }

            int size = Marshal.SizeOf(typeof(MAPI.MapiFileDesc));

            IntPtr attachPtrs = Marshal.AllocHGlobal(this.attachmentsList.Count*size);

            MAPI.MapiFileDesc attachment = new MAPI.MapiFileDesc();

            // One descriptor object is reused for every entry because StructureToPtr copies its
            // current field values into the block; position -1 means no position in the body text.
            attachment.position = -1;
            IntPtr ptr = attachPtrs;

            foreach (string str in this.attachmentsList)
            {
                // The shown name drops the directory, so a path ending in page.pdf is attached as
                // page.pdf.
                attachment.name = Path.GetFileName(str);
                attachment.path = str;
                Marshal.StructureToPtr(attachment, (IntPtr)ptr, false);
                ptr += size;
            }

            fileCount = this.attachmentsList.Count;

            return attachPtrs;
        }

        /// <summary>
        /// メール用の共有メモリエリアの解放処理
        /// </summary>
        /// <param name="msg">宛先、添付情報</param>
        private void Cleanup(ref MAPI.MapiMessage msg)
        {
            int size = 0;
            IntPtr ptr = IntPtr.Zero;

            // Walks the same layout GetRecipients built and uses recipCount, so the pointer and
            // count must come from the same message.
            if (msg.recips != IntPtr.Zero)
            {
                size = Marshal.SizeOf(typeof(MAPI.MapiRecipDesc));
                ptr = msg.recips;

                for (int i = 0; i < msg.recipCount; i++)
                {
                    Marshal.DestroyStructure((IntPtr)ptr, typeof(MAPI.MapiRecipDesc));
                    ptr += size;
                }

                Marshal.FreeHGlobal(msg.recips);
            }

            if (msg.files != IntPtr.Zero)
            {
                size = Marshal.SizeOf(typeof(MAPI.MapiFileDesc));
                ptr = msg.files;

                for (int i = 0; i < msg.fileCount; i++)
                {
                    Marshal.DestroyStructure((IntPtr)ptr, typeof(MAPI.MapiFileDesc));
                    ptr += size;
                }

                Marshal.FreeHGlobal(msg.files);
            }

            // Both lists are emptied after every send attempt, successful or not.
            this.recipientsList.Clear();
            this.attachmentsList.Clear();
        }


        /// <summary>
        /// MAPIセッションを開始する
        /// </summary>
        /// <returns>成功/失敗</returns>
        public int Logon()
        {
            // Starts at -2 and is replaced by the status MAPILogon returns.
            int result = -2;
            // MAPILogon runs on its own single-threaded-apartment thread while the caller polls
            // Join every 10 ms and pumps its dispatcher, so the UI keeps handling messages during
            // logon.
            var thread = new Thread(() =>
            {
                // An open session is closed first, so its handle is not lost when the new one is
                // written into the field.
                if (this.session != IntPtr.Zero)
                {
                    this.Logoff();
                }

                // Zero flags plus a null profile and password request a logon without showing any
                // UI; the handle is written straight into the session field.
                result = MAPI.MAPILogon(IntPtr.Zero, null, null, 0, 0, ref this.session);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            while(!thread.Join(10))
            {
                DispatcherHelper.DoEvents();
            }
            return result;
        }

        /// <summary>
        /// MAPIセッションを終了する
        /// </summary>
        public void Logoff()
        {
            // A second call does nothing because the field is zeroed after logoff.
            if (this.session != IntPtr.Zero)
            {
                MAPI.MAPILogoff(this.session, IntPtr.Zero, 0, 0);
                this.session = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Mail送信専用のWhiteBoard.Mail.exeとProcessで接続する
        /// </summary>
        /// <param name="attachmentFilePath">添付ファイルのパス</param>
        /// <returns></returns>
        public static int OpenMailProcess(string attachmentFilePath)
        {
            int exitCode = -1;
            try
            {
                // The helper is looked for in the entry assembly's folder; if it is missing, -1 is
                // returned and nothing is started.
                string exeFile = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "WhiteBoard.Mail.exe");
                if (File.Exists(exeFile))
                {
                    Process pro = Process.Start(exeFile, "\"" + attachmentFilePath + "\"");
                    //MAPIセッションが開始するまで待つ
                    if (pro.WaitForExit(2000))
                    {
                        exitCode = pro.ExitCode;
                    }
                    else
                    {
                        // If the helper is still running after two seconds, it is left running and
                        // 0 is returned.
                        exitCode = 0;
                    }
                   
                }
            }
            catch (Exception)
            {
            }
            // -1 also covers any exception while finding or starting the helper.
            return exitCode;
        }

        /// <summary>
        /// Mail送信専用のWhiteBoard.Mail.exeとProcessで接続する
        /// </summary>
        /// <returns></returns>
        public static int CheckMailProcess()
        {
            int exitCode = -1;
            try
            {
                string exeFile = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "WhiteBoard.Mail.exe");
                if (File.Exists(exeFile))
                {
                    Process pro = Process.Start(exeFile, "-check");
                    // Waits with no timeout, so the caller blocks until the helper's check mode
                    // exits.
                    pro.WaitForExit();
                    exitCode = pro.ExitCode;
                }
            }
            catch (Exception)
            {
            }
            return exitCode;
        }

        /// <summary>
        /// Winmailに定義されているMAPIの定義を持つタイプ。
        /// </summary>
        private static class MAPI
        {
            /// <summary>
            /// Flag values for the Simple MAPI calls; GetAttachments enforces MAX_ATTACHMENTS
            /// before any memory is allocated.
            /// </summary>
            public const int MAPI_LOGON_UI = 0x00000001;
            public const int MAPI_NEW_SESSION = 0x00000002;
            /// <summary>
            /// ダイアログを表示してメール作成画面を立ち上げる。
            /// </summary>
            public const int MAPI_DIALOG = 0x00000008;
            /// <summary>
            /// WinMail.dllで添付ファイルがサポートされていて、
            /// MAX20ファイルを添付ファイルリストに載せることが可能
            /// </summary>
            public const int MAX_ATTACHMENTS = 20;

            /// <summary>
            /// MapiMessage is a class, so it is marshaled as a pointer to the structure.
            /// </summary>
            [DllImport("MAPI32.DLL")]
            public static extern int MAPISendMail(IntPtr sess, IntPtr hwnd, MapiMessage message, int flg, int rsv);

            /// <summary>
            /// The profile and password strings marshal as ANSI; the session handle comes back
            /// through the ref parameter.
            /// </summary>
            [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
            public static extern int MAPILogon(IntPtr hwnd, string prf, string pw, int flg, int rsv, ref IntPtr sess);

            [DllImport("MAPI32.DLL")]
            public static extern int MAPILogoff(IntPtr sess, IntPtr hwnd, int flg, int rsv);

            /// <summary>
            /// Field order and types must match the native structure; strings marshal as ANSI by
            /// default, and recipCount and fileCount describe the arrays behind recips and files.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public class MapiMessage
            {
                public int reserved;
                public string subject;
                public string noteText;
                public string messageType;
                public string dateReceived;
                public string conversationID;
                public int flags;
                public IntPtr originator;
                public int recipCount;
                public IntPtr recips;
                public int fileCount;
                public IntPtr files;
            }

            /// <summary>
            /// GetAttachments sets only position, path and name; type stays zero.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            public class MapiFileDesc
            {
                public int reserved;
                public int flags;
                public int position;
                public string path;
                public string name;
                public IntPtr type;
            }

            [StructLayout(LayoutKind.Sequential)]
            public class MapiRecipDesc
            {
                public int reserved;
                public int recipClass;
                public string name;
                public string address;
                public int eIDSize;
                public IntPtr entryID;
            }

            /// <summary>
            /// Values 0 through 3, cast to int for recipClass, follow the native recipient classes.
            /// </summary>
            public enum HowTo
            {
                MAPI_ORIG = 0,
                MAPI_TO,
                MAPI_CC,
                MAPI_BCC
            }
        }
    }


}
