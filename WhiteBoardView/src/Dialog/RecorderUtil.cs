namespace WhiteBoard.View.Utility
{
    using System.Drawing;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// 画面録画の品質ごとの設定値(ビットレートは bit/s)
    /// </summary>
    internal static class RecorderUtil
    {
        /// <summary>
        /// WMV 圧縮プロファイルの置き場所(実行ファイルと同じフォルダの Profile)
        /// </summary>
        private static string ProfileDirectory
        {
            get { return Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Profile"); }
        }

        /// <summary>
        /// WMV の設定値
        /// </summary>
        internal static class Wmv
        {
            /// <summary>
            /// 高画質(HD)
            /// </summary>
            internal static class High
            {
                public const int VideoBitrate = 2000000;
                public const int Bitrate = VideoBitrate + 128000;
                public const int Fps = 30;
                public static readonly Size Resolution = new Size(1280, 720);
                public static string ProfilePath { get { return Path.Combine(ProfileDirectory, "WmvHigh.prx"); } }
                public static string ProfileNoAudioPath { get { return Path.Combine(ProfileDirectory, "WmvHighNoAudio.prx"); } }
            }

            /// <summary>
            /// 標準(XGA)
            /// </summary>
            internal static class Standard
            {
                public const int VideoBitrate = 1000000;
                public const int Bitrate = VideoBitrate + 96000;
                public const int Fps = 15;
                public static readonly Size Resolution = new Size(1024, 768);
                public static string ProfilePath { get { return Path.Combine(ProfileDirectory, "WmvStandard.prx"); } }
                public static string ProfileNoAudioPath { get { return Path.Combine(ProfileDirectory, "WmvStandardNoAudio.prx"); } }
            }

            /// <summary>
            /// 長時間向け
            /// </summary>
            internal static class Long
            {
                public const int VideoBitrate = 500000;
                public const int Bitrate = VideoBitrate + 64000;
                public const int Fps = 10;
                public static readonly Size Resolution = new Size(800, 600);
                public static string ProfilePath { get { return Path.Combine(ProfileDirectory, "WmvLong.prx"); } }
                public static string ProfileNoAudioPath { get { return Path.Combine(ProfileDirectory, "WmvLongNoAudio.prx"); } }
            }
        }

        /// <summary>
        /// AVI の設定値
        /// </summary>
        internal static class Avi
        {
            /// <summary>
            /// 出力解像度の上限
            /// </summary>
            public static readonly Size LimitResolution = new Size(1920, 1080);

            /// <summary>
            /// 高画質
            /// </summary>
            internal static class High
            {
                public const int VideoBitrate = 8000000;
                public const int Bitrate = VideoBitrate + 1411200;
                public const int Fps = 30;
            }

            /// <summary>
            /// 標準
            /// </summary>
            internal static class Standard
            {
                public const int VideoBitrate = 4000000;
                public const int Bitrate = VideoBitrate + 1411200;
                public const int Fps = 15;
            }

            /// <summary>
            /// 長時間向け
            /// </summary>
            internal static class Long
            {
                public const int VideoBitrate = 2000000;
                public const int Bitrate = VideoBitrate + 1411200;
                public const int Fps = 10;
            }
        }
    }
}
