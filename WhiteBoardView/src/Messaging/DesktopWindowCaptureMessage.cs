/*
 * Carries a desktop window capture request: the picture file format is a dependency property, and
 * the ID of the pen that picks the window is a plain property. CreateInstanceCore builds the new
 * instance from the format, the message key and PenID.
 */
using System.Windows;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework.Messaging;

namespace WhiteBoard.View.Messaging
{
	class DesktopWindowCaptureMessage : InteractionMessage
	{
        /// <summary>
        /// 画像ファイル形式の依存関係プロパティです。
        /// </summary>
        public static readonly DependencyProperty FileFormatTypeProperty =
            DependencyProperty.Register(
                "FileFormatType",
                typeof(PictureFileFormatType),
                typeof(DesktopWindowCaptureMessage),
                new UIPropertyMetadata(PictureFileFormatType.None));

        /// <summary>
        /// Passes a null message key to the two-argument constructor.
        /// </summary>
        public DesktopWindowCaptureMessage(PictureFileFormatType fileFormat)
            : this(fileFormat, null)
        {
        }

        public DesktopWindowCaptureMessage(PictureFileFormatType fileFormat, string messageKey)
            : base(messageKey)
        {
            this.FileFormatType = fileFormat;
        }

        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // PenID is an ordinary property rather than a dependency property, so it is set
            // explicitly here so that the new instance carries it.
            return new DesktopWindowCaptureMessage(this.FileFormatType, this.MessageKey) { PenID = this.PenID };
        }

        /// <summary>
        /// 画像ファイル形式を取得または設定します。
        /// </summary>
        public PictureFileFormatType FileFormatType
        {
            get { return (PictureFileFormatType)GetValue(FileFormatTypeProperty); }
            set { SetValue(FileFormatTypeProperty, value); }
        }

        /// <summary>
        /// ウィンドウを選択するペンの ID を取得または設定します。
        /// </summary>
        public PenID PenID { get; set; }
    }
}
