/*
 * Tells which Windows release the process runs on from two sources: the Platform and Version of
 * the OperatingSystem argument, and the Windows NT CurrentVersion registry key. GetRegOsVersion
 * reads that key, and CompareRegOsVersion turns its result into a three-way comparison, with -2
 * for a failed read. The 8.1, 10 and Anniversary checks build on those two. The XP, Vista and 7
 * checks use os.Version alone. The later and earlier checks each treat a failed registry read in
 * their own way, as noted at each method.
 */
using System;

namespace WpfApplicationFramework
{
    public static class OperatingSystemExtensions
    {
        #region OS情報の取得メソッド

        /// <summary>
        /// OSバージョンをレジストリから取得します
        /// </summary>
        /// <param name="major">メジャーバージョン</param>
        /// <param name="minor">マイナーバージョン</param>
        /// <param name="build">ビルド番号</param>
        /// <returns>取得に成功したらtrue/失敗したらfalse</returns>
        public static bool GetRegOsVersion(ref int major, ref int minor, ref string build)
        {
            try
            {
                // The DWORD values CurrentMajorVersionNumber and CurrentMinorVersionNumber are
                // tried first. Registry.GetValue returns null for an absent value, and the casts
                // to int expect DWORDs, so a value of any other type lands in the catch and gives
                // false.
                string key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";
                object oMajor = Microsoft.Win32.Registry.GetValue(key, "CurrentMajorVersionNumber", null);
                object oMinor = Microsoft.Win32.Registry.GetValue(key, "CurrentMinorVersionNumber", null);
                object oBuild = Microsoft.Win32.Registry.GetValue(key, "CurrentBuild", null);
                if (oMajor != null && oMinor != null && oBuild != null)
                {
                    // These assignments go straight to the caller's variables, so if a later cast
                    // or parse throws, the method returns false with major, and possibly minor,
                    // already overwritten.
                    major = (int)oMajor;
                    minor = (int)oMinor;
                    build = oBuild as string;
                    return true;
                }
                else
                {
                    // This is the fallback when the numeric values are missing: CurrentVersion is
                    // parsed as text, so "6.3" gives major 6 and minor 3. Build still comes from
                    // CurrentBuild and may be null.
                    string sVer = (string)Microsoft.Win32.Registry.GetValue(key, "CurrentVersion", null);
                    if (sVer != null)
                    {
                        string[] sVers = sVer.Split('.');
                        if (sVers != null && sVers.Length > 1)
                        {
                            major = int.Parse(sVers[0]);
                            minor = int.Parse(sVers[1]);
                            build = oBuild as string;
                            return true;
                        }                        
                    }
                }
            }
            catch (Exception)
            {

            }
            // Reached when neither source is usable or any step threw; apart from the partial case
            // above, the ref values keep what the caller passed in.
            return false;
        }

        /// <summary>
        /// OSバージョンをレジストリから取得します
        /// </summary>
        /// <param name="major">メジャーバージョン</param>
        /// <param name="minor">マイナーバージョン</param>
        /// <returns>取得に成功したらtrue/失敗したらfalse</returns>
        public static bool GetRegOsVersion(ref int major, ref int minor)
        {
            try
            {
                // The build string is read but discarded; only major and minor reach the caller.
                string build = "";
                return GetRegOsVersion(ref major, ref minor, ref build);
            }
            catch (Exception)
            {

            }
            return false;
        }

        /// <summary>
        /// 指定されたOSバージョンとの大小関係を取得する
        /// </summary>
        /// <param name="major">メジャーバージョン番号</param>
        /// <param name="minor">マイナーバージョン番号</param>
        /// <returns>指定バージョンと等しければ0、大きければ1、小さければ-1、取得エラーなら-2を返す</returns>
        public static int CompareRegOsVersion(int major, int minor)
        {
            int regMajor = 0;
            int regMinor = 0;
            if (GetRegOsVersion(ref regMajor, ref regMinor))
            {
                // Each version is folded into one number, major times ten plus minor. A registry
                // 10.0 gives 100 against 63 for 6.3, a difference of 37 and a result of 1. This
                // ordering holds while minor stays below 10.
                int iComp = (regMajor * 10 + regMinor) - (major * 10 + minor);
                if (iComp > 0) return 1;
                else if (iComp == 0) return 0;
                else return -1;
            }
            return -2; // 取得失敗
        }

        /// <summary>指定したOperatingSystemインス		タンスがWindows XPか判別します</summary>
        /// <returns>WindowsXPの場合true/それ以外はfalse</returns>
        public static bool IsWindowsXP(this OperatingSystem os)
        {
            // Only NT version 5.1 exactly matches; 5.2 and any other minor return false.
            return (os.Platform == PlatformID.Win32NT)
                && (os.Version.Major==5 && os.Version.Minor == 1);
        }

        /// <summary>指定したOperatingSystemインスタンスがWindows Vistaか判別します</summary>
        /// <returns>WindowsVistaの場合true/それ以外はfalse</returns>
        public static bool IsWindowsVista(this OperatingSystem os)
        {
            return (os.Platform == PlatformID.Win32NT)
                && (os.Version.Major==6 && os.Version.Minor == 0);
        }

        /// <summary>指定したOperatingSystemインスタンスがWindows 7か判別します</summary>
        /// <returns>Windows7の場合true/それ以外はfalse</returns>
        public static bool IsWindows7(this OperatingSystem os)
        {
            return (os.Platform == PlatformID.Win32NT)
                && (os.Version.Major == 6 && os.Version.Minor == 1);
        }

        /// <summary>指定したOperatingSystemインスタンスがWindows 8かどうかを確認します</summary>
        /// <returns>Windows8の場合true/それ以外はfalse</returns>
        /// <remarks>
        /// Win32.RegistryのCurrentVersionで取得したほうがより詳細に判別できる
        /// VistaはVersion "6.0.*"、Windows7は"6.1."*、Windows8は"6.2.*"を返す
        /// </remarks>
        public static bool IsWindows8(this OperatingSystem os)
        {
            // Single characters of the registry string are compared: index 0 must be '6' and index
            // 2 must be '2', so "6.2" matches. A missing value or a string shorter than three
            // characters returns false.
            string key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            string currentVersion = (string)Microsoft.Win32.Registry.GetValue(key, "CurrentVersion", null);
            return currentVersion != null && currentVersion.Length >= 3
                && currentVersion[0] == '6' && currentVersion[2] == '2';
        }

        /// <summary>指定したOperatingSystemインスタンスがWindows 8.1かどうかを確認します</summary>
        /// <returns>Windows8.1の場合true/それ以外はfalse</returns>
        /// <remarks>
        /// Win32.RegistryのCurrentVersionで取得したほうがより詳細に判別できる
        /// VistaはVersion "6.0.*"、Windows7は"6.1."*、Windows8は"6.2.*"、Windows8.1は"6.3.*"を返す
        /// </remarks>
        public static bool IsWindows81(this OperatingSystem os)
        {
            string key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            string currentVersion = (string)Microsoft.Win32.Registry.GetValue(key, "CurrentVersion", null);
            // Besides the character test on CurrentVersion, the numeric registry version must
            // equal 6.3. So where the major and minor DWORDs report 10.0, this returns false even
            // if CurrentVersion reads "6.3".
            return currentVersion != null && currentVersion.Length >= 3
                && currentVersion[0] == '6' && currentVersion[2] == '3'
                && CompareRegOsVersion(6, 3) == 0;
        }

        /// <summary>指定したOperatingSystemインスタンスがWindows 10かどうかを確認します</summary>
        /// <returns>Windows 10の場合trueそれ以外はfalse</returns>
        /// <remarks>
        /// Version.Major/Minorはシステム>情報の「OSバージョン」と異なり、
        /// Major=6,Minor=2と取得されてしまうため、レジストリ情報に基づいて判断する
        /// Vista: 6.0
        /// Windows7: 6.1
        /// Windows8: 6.2
        /// Windows8.1: 6.3
        /// Windows10: 10.0
        /// </remarks>
        public static bool IsWindows10(this OperatingSystem os)
        {
            int major = 0;
            int minor = 0;
            // Uses the registry numbers, not os.Version, and needs exactly 10.0; a failed read
            // returns false.
            return GetRegOsVersion(ref major, ref minor)
                && (major == 10 && minor == 0);
        }

        /// <summary>指定したOperatingSystemインスタンスがWindows 10 Anniversary以降かどうかを確認します</summary>
        /// <returns>Windows 10 Anniversaryまたはそれ以降の場合trueそれ以外はfalse</returns>
        public static bool IsWindows10Anniversary(this OperatingSystem os)
        {
            // Anniversary:（Windows 10 Anniversary Update）Build=14393
            int major = 0;
            int minor = 0;
            string build = "";
            if (GetRegOsVersion(ref major, ref minor, ref build)
                && (major == 10 && minor == 0))
            {
                // Builds are compared as text by the culture-sensitive string.Compare, not as
                // numbers. "17763" is not less than "14393" and returns true, while a null build
                // sorts before any string and returns false.
                if (string.Compare(build, "14393") < 0)
                    return false;
                else
                    return true;
            }
            return false;
        }

        /// <summary>指定したOperatingSystemインスタンスがWindows XPかまた		はそれ以降か判別します</summary>
        /// <returns>XP以降であればtrue/そうではなければfalse</returns>
        /// <param name="os">OperatingSystemインスタンス</param>
        public static bool IsWindowsXPorLater(this OperatingSystem os)
        {
            // Any NT major above 5 counts, so 6.x and 10.x pass, as do 5.1 and 5.2.
            return (os.Platform == PlatformID.Win32NT)
                && (os.Version.Major > 5 || (os.Version.Major == 5 && os.Version.Minor >= 1));
        }

        /// <summary>指定したOperatingSystemインスタンスがWindows Vistaか   またはそれ以降か判別します</summary>
        /// <returns>Vista以降であればtrue/そうではなければfalse</returns>
        public static bool IsWindowsVistaorLater(this OperatingSystem os)
        {
            // With major 6 any minor passes, so every NT version whose major is 6 or more is
            // accepted.
            return (os.Platform == PlatformID.Win32NT)
                && (os.Version.Major > 6 || (os.Version.Major == 6 && os.Version.Minor >= 0));
        }

        /// <summary>指定したOperatingSystemインスタンスがWindows 7かまた	はそれ以降か判別します</summary>
        /// <returns>Windows7以降であればtrue/そうではなければfalse</returns>
        public static bool IsWindows7orLater(this OperatingSystem os)
        {
            return (os.Platform == PlatformID.Win32NT)
                && (os.Version.Major > 6 || (os.Version.Major == 6 && os.Version.Minor >= 1));
        }

        /// <summary>指定したOperatingSystemインスタンスがWindows 8かまた	はそれ以降か判別します</summary>
        /// <returns>Windows8以降であればtrue/そうではなければfalse</returns>
        public static bool IsWindows8orLater(this OperatingSystem os)
        {
            return (os.Platform == PlatformID.Win32NT)
                && (os.Version.Major > 6 || (os.Version.Major == 6 && os.Version.Minor >= 2));
        }

        /// <summary>指定したOperatingSystemインスタンスがWindows 8.1かまたはそれ以降か判別します</summary>
        /// <returns>Windows8.1以降であればtrue/そうではなければfalse</returns>
        public static bool IsWindows81orLater(this OperatingSystem os)
        {
            // A failed registry read gives -2 from CompareRegOsVersion, so this returns false when
            // the version cannot be read.
            if ((os.Platform == PlatformID.Win32NT) && CompareRegOsVersion(6, 3) >= 0)
                return true;
            return false;
        }

        /// <summary>指定したOperatingSystemインスタンスがWindows 10かまたは		それ以降か判別します</summary>
        /// <returns>Windows 10以降であればtrue/そうではなければfalse</returns>
        public static bool IsWindows10orLater(this OperatingSystem os)
        {
            if ((os.Platform == PlatformID.Win32NT) && CompareRegOsVersion(10, 0) >= 0)
                return true;
            return false;
        }

        /// <summary>指定したOperatingSystemインスタンスがWindows 10 Anniver	saryかまたはそれ以降か判別します</summary>
        /// <returns>Windows 10 Anniversaryであればtrue/そうではなければfalse</returns>
        public static bool IsWindows10AnniversaryOrLater(this OperatingSystem os)
        {
            // True for any registry version above 10.0, and for 10.0 itself only when its build
            // passes the Anniversary test. With a registry version of 10.1, IsWindows10 is false
            // and the build is never checked.
            return os.IsWindows10orLater() && (!os.IsWindows10() || os.IsWindows10Anniversary());
        }

        /// <summary>指定したOperatingSystemインスタンスがWindows XPか、ま   たはそれ以前のバージョンか判別します</summary>
        /// <returns>XP以前であればtrue/そうではなければfalse</returns>
        public static bool IsWindowsXPorEarlier(this OperatingSystem os)
        {
            // Platforms other than Win32NT are treated as earlier releases and return true.
            if (os.Platform != PlatformID.Win32NT)
                return true;

            if (os.Version.Major < 5)
                return true;
            else if (os.Version.Major > 5)
                return false;
            else
                return (os.Version.Minor <= 1);
        }

        /// <summary>指定したOperatingSystemインスタンスがWindows Vista	か、またはそれ以前のバージョンか判別します</summary>
        /// <returns>Vista以前であればtrue/そうではなければfalse</returns>
        public static bool IsWindowsVistaorEarlier(this OperatingSystem os)
        {
            if (os.Platform != PlatformID.Win32NT)
                return true;

            if (os.Version.Major < 6)
                return true;
            else if (os.Version.Major > 6)
                return false;
            else
                return (os.Version.Minor == 0);
        }

        /// <summary>指定したOperatingSystemインスタンスがWindows 7か、ま	たはそれ以前のバージョンか判別します</summary>
        /// <returns>Windows7以前であればtrue/そうではなければfalse</returns>
        public static bool IsWindows7orEarlier(this OperatingSystem os)
        {
            if (os.Platform != PlatformID.Win32NT)
                return true;

            if (os.Version.Major < 6)
                return true;
            else if (os.Version.Major > 6)
                return false;
            else
                return (os.Version.Minor <= 1);
        }

        /// <summary>指定したOperatingSystemインスタンスがWindows 8か、ま	たはそれ以前のバージョンか判別します</summary>
        /// <returns>Windows8以前であればtrue/そうではなければfalse</returns>
        public static bool IsWindows8orEarlier(this OperatingSystem os)
        {
            if (os.Platform != PlatformID.Win32NT)
                return true;

            if (os.Version.Major < 6)
                return true;
            else if (os.Version.Major > 6)
                return false;
            else
                return (os.Version.Minor <= 2) && CompareRegOsVersion(6, 2) <= 0;
        }

        /// <summary>指定したOperatingSystemインスタンスがWindows 8.1か、ま	たはそれ以前のバージョンか判別します</summary>
        /// <returns>Windows8.1以前であればtrue/そうではなければfalse</returns>
        public static bool IsWindows81orEarlier(this OperatingSystem os)
        {
            if (os.Platform != PlatformID.Win32NT)
                return true;

            int iComp = CompareRegOsVersion(6, 3);
            // Only -2, a failed registry read, is below -1, so an unreadable version is treated as
            // 8.1 or earlier.
            if (iComp < -1)
                return true;
            else
                return (iComp <= 0);
        }

        /// <summary>指定したOperatingSystemインスタンスがWindows 10か、ま	たはそれ以前のバージョンか判別します</summary>
        /// <returns>Windows 10以前であればtrue/そうではなければfalse</returns>
        public static bool IsWindows10orEarlier(this OperatingSystem os)
        {
            if (os.Platform != PlatformID.Win32NT)
                return true;

            int iComp = CompareRegOsVersion(10, 0);
            // A failed read is handled the same way and counts as Windows 10 or earlier, while any
            // registry version above 10.0 returns false.
            if (iComp < -1)
                return true;
            else
                return (iComp <= 0);
        }
        #endregion
    }
}
