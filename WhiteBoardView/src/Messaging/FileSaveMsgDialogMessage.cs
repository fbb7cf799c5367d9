using System.Windows;
using WpfApplicationFramework.Messaging;

namespace WhiteBoard.View.Messaging
{
    /// <summary>
    /// 保存したファイルのパスを FileSaveMsgDialog に表示させるメッセージです。
    /// </summary>
    internal class FileSaveMsgDialogMessage : InteractionMessage
    {
        /// <summary>
        /// ファイルパスの依存関係プロパティ
        /// </summary>
        public static readonly DependencyProperty FilePathProperty =
            DependencyProperty.Register("FilePath", typeof(string), typeof(FileSaveMsgDialogMessage), new UIPropertyMetadata(null));

        public FileSaveMsgDialogMessage() : this(null, null) { }

        /// <summary>
        /// 保存したファイルのパスとメッセージキーを指定して初期化します。
        /// </summary>
        /// <param name="filePath">保存したファイルのパス</param>
        /// <param name="messageKey">メッセージキー</param>
        public FileSaveMsgDialogMessage(string filePath, string messageKey)
            : base(messageKey)
        {
            this.FilePath = filePath;
        }

        /// <summary>
        /// 保存したファイルのパスを取得または設定します。
        /// </summary>
        public string FilePath
        {
            get { return (string)GetValue(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new FileSaveMsgDialogMessage(this.FilePath, this.MessageKey);
        }
    }
}
