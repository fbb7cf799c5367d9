/*
 * Code-behind for the recording settings panel, plus the value converters its bindings use. The
 * converters turn a file type into a label, a quality into a localized label, a drive path into
 * formatted free space, and file type, quality, audio flag and drive path together into an
 * estimated recording time. Each converter catches its own errors and returns null or a
 * placeholder text instead of throwing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using WhiteBoard.Model.Settings;
using WhiteBoard.View.Resource.String;
using WhiteBoard.View.Resource.String.Menu;
using WhiteBoard.View.Resource.String.Setting;
using WpfApplicationFramework;
using WpfApplicationFramework.View;
using WhiteBoard.View.Utility;
using MovieQuality = WhiteBoard.Model.Settings.MovieQuality;

namespace WhiteBoard.View.Dialog.Setting
{
    /// <summary>
    ///     MovieRecordingSettingPanel.xaml の相互作用ロジック
    /// </summary>
    internal partial class MovieRecordingSettingPanel : UserControl
    {
        #region public Methods(Constructor)

        public MovieRecordingSettingPanel()
        {
            InitializeComponent();
        }

        #endregion

        #region private Methods

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        #endregion
    }

    /// <summary>
    ///     録画ファイルの種類を表す文字列への変換を行うコンバータ
    /// </summary>
    [ValueConversion(typeof(MovieFileType), typeof(string))]
    internal class MovieFileTypeTextValueConverter : ValueConverterBase
    {
        /// <summary>
        /// Only the enum value matters; targetType, parameter and culture are not used.
        /// </summary>
        protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Unboxing null or a non-MovieFileType value throws, and the catch turns that into
                // null, the same result as an unknown enum value.
                switch ((MovieFileType)value)
                {
                    case MovieFileType.AVI:
                        return "AVI";

                    case MovieFileType.WMV:
                        return "WMV";

                    default:
                        return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    ///     録画品質を表す文字列への変換を行うコンバータ
    /// </summary>
    [ValueConversion(typeof(MovieQuality), typeof(string))]
    internal class MovieQualityTextValueConverter : ValueConverterBase
    {
        protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                switch ((MovieQuality)value)
                {
                    case MovieQuality.Default:
                        // Default is shown with the High label.
                        return Resource.String.Setting.MovieQuality.High;

                    case MovieQuality.Standard:
                        return Resource.String.Setting.MovieQuality.Standard;

                    case MovieQuality.Long:
                        return Resource.String.Setting.MovieQuality.Long;

                    default:
                        return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    [ValueConversion(typeof(String), typeof(String))]
    internal class DiskFreeSpaceTextValueConverter : ValueConverterBase
    {
        /// <summary>
        /// shlwapi's StrFormatByteSize64 writes a byte count into the buffer as a short size string
        /// with units, such as 1.50 GB, limited to cchBuf characters.
        /// </summary>
        [DllImport("shlwapi.dll", EntryPoint = "StrFormatByteSize64")]
        private static extern void StrFormatByteSize64(long qdw, StringBuilder builder, int cchBuf);

        protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // DriveInfo throws for an invalid drive name, and AvailableFreeSpace throws for a
                // drive that is not ready; both cases show ---. The free space is the amount the
                // current user may use, so quotas reduce it.
                DriveInfo di = new DriveInfo((string)value);
                var str = new StringBuilder(128);
                StrFormatByteSize64(di.AvailableFreeSpace, str, str.Capacity);
                return str.ToString();
            }
            catch (Exception)
            {
                return "---";
            }
        }
    }

    /// <summary>
    ///     録画可能時間を表す文字列への変換を行うコンバータ
    /// </summary>
    [ValueConversion(typeof(String), typeof(String))]
    internal class RecordableDurationTextValueConverter : MultiValueConverterBase
    {
        protected override object OnConvert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The expected order is file type, quality, audio flag, drive path; missing
                // values, wrong types or DependencyProperty.UnsetValue during binding throw and
                // give the --:--:-- placeholder.
                var fileType = (MovieFileType)values[0];
                var quality = (MovieQuality)values[1];
                bool isAudioRecording = (bool)values[2];
                DriveInfo di = new DriveInfo((string)values[3]);

                // 52428800 bytes are held back from the free space before the estimate; with less
                // free space than that, the value passed in is zero and so is the estimate.
                var duration = CalculateRecordableDuration(fileType, quality, isAudioRecording, Math.Max(0L, di.AvailableFreeSpace - 52428800L));

                // Whole days are folded into the hours, so 1 day, 2 h, 5 min, 9 s prints as
                // 26:05:09; fractional seconds are dropped.
                return string.Format("{0}:{1:D2}:{2:D2}", (duration.Hours + duration.Days * 24), duration.Minutes, duration.Seconds);
            }
            catch (Exception)
            {
                return "--:--:--";
            }
        }

        /// <summary>
        /// The bit rate is looked up in RecorderUtil by file type and quality, using the total
        /// Bitrate when audio is recorded and VideoBitrate otherwise; any other combination leaves
        /// it at 0.
        /// </summary>
        public TimeSpan CalculateRecordableDuration(MovieFileType fileType, MovieQuality quality, bool isAudioRecording, long freeSpace)
        {
            double bitRate = 0.0;
            if (fileType == MovieFileType.WMV)
            {
                if (quality == MovieQuality.Default)
                {
                    if (isAudioRecording)
                    {
                        bitRate = RecorderUtil.Wmv.High.Bitrate;
                    }
                    else
                    {
                        bitRate = RecorderUtil.Wmv.High.VideoBitrate;
                    }
                }
                else if (quality == MovieQuality.Standard)
                {
                    if (isAudioRecording)
                    {
                        bitRate = RecorderUtil.Wmv.Standard.Bitrate;
                    }
                    else
                    {
                        bitRate = RecorderUtil.Wmv.Standard.VideoBitrate;
                    }
                }
                else if (quality == MovieQuality.Long)
                {
                    if (isAudioRecording)
                    {
                        bitRate = RecorderUtil.Wmv.Long.Bitrate;
                    }
                    else
                    {
                        bitRate = RecorderUtil.Wmv.Long.VideoBitrate;
                    }
                }
            }
            else if (fileType == MovieFileType.AVI)
            {
                if (quality == MovieQuality.Default)
                {
                    if (isAudioRecording)
                    {
                        bitRate = RecorderUtil.Avi.High.Bitrate;
                    }
                    else
                    {
                        bitRate = RecorderUtil.Avi.High.VideoBitrate;
                    }
                }
                else if (quality == MovieQuality.Standard)
                {
                    if (isAudioRecording)
                    {
                        bitRate = RecorderUtil.Avi.Standard.Bitrate;
                    }
                    else
                    {
                        bitRate = RecorderUtil.Avi.Standard.VideoBitrate;
                    }
                }
                else if (quality == MovieQuality.Long)
                {
                    if (isAudioRecording)
                    {
                        bitRate = RecorderUtil.Avi.Long.Bitrate;
                    }
                    else
                    {
                        bitRate = RecorderUtil.Avi.Long.VideoBitrate;
                    }
                }
            }

            // The rate is taken as bits per second and divided by 8 to get bytes: 8,000,000 bit/s
            // is 1,000,000 bytes/s, so 3,600,000,000 free bytes give 3600 s, shown as 1:00:00. A
            // rate below 1 truncates to 0 and gives a zero duration.
            if ((long)bitRate > 0)
            {
                // A duration beyond TimeSpan's range throws OverflowException, which OnConvert
                // turns into the placeholder.
                return TimeSpan.FromSeconds(freeSpace / (bitRate / 8));
            }
            else
            {
                return new TimeSpan();
            }
        }
    }
}
