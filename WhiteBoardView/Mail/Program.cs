/*
 * WhiteBoard.Mail.exe, started by MailManager from the program's folder. "-check" logs on to
 * Simple MAPI and off again: exit code 0 when a mail client answers. A file path opens the mail
 * client's compose window with that file attached: the exit code is the MAPI status (0 = success).
 * The MAPI code is MailManager's own, taken from the program's assembly in the same folder. It runs
 * here, in a 32-bit process of its own, so the compose window does not hold up the program.
 */
using System;
using System.IO;
using System.Reflection;

namespace WhiteBoard.Mail
{
    static class Program
    {
        /// <summary>
        /// MAPI_E_FAILURE: returned when the program's MailManager cannot be loaded or throws.
        /// </summary>
        const int MapiFailure = 2;

        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                return MapiFailure;
            }
            try
            {
                var folder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                var program = Assembly.LoadFrom(Path.Combine(folder, "WhiteBoard35.exe"));
                dynamic mailManager = Activator.CreateInstance(program.GetType("WhiteBoard.Model.Service.MailManager", true));
                using ((IDisposable)mailManager)
                {
                    if (args[0] == "-check")
                    {
                        int result = mailManager.Logon();
                        mailManager.Logoff();
                        return result;
                    }
                    // MailManager quotes the path; the join keeps one passed unquoted whole.
                    mailManager.AddAttachment(String.Join(" ", args));
                    return mailManager.SendMailPopup(String.Empty, String.Empty);
                }
            }
            catch (Exception)
            {
                return MapiFailure;
            }
        }
    }
}
