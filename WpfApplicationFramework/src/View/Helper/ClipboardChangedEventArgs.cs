using System;

namespace WpfApplicationFramework.View.Helper
{
    /// <summary>
    /// クリップボードの状態変化イベント ハンドラ
    /// </summary>
    /// <param name="sender">クリップボードの状態変化イベント送信元</param>
    /// <param name="e">クリップボードの状態変化イベントのイベント情報</param>
    public delegate void ClipboardChangedEventHandler(Object sender, ClipboardChangedEventArgs e);

    /// <summary>
    /// クリップボードの状態が変化した時のイベント情報
    /// </summary>
    public class ClipboardChangedEventArgs : EventArgs
    {
        /// <summary>
        /// クリップボードデータ フォーマットの状態が変化した時に発生したイベントの情報を初期化する
        /// </summary>
        /// <param name="dataFormat">クリップボードデータ フォーマット</param>
        /// <param name="data">クリップボードデータ フォーマットに対応したクリップボードデータ</param>
        public ClipboardChangedEventArgs(String dataFormat, Object data)
        {
            this.DataFormat = dataFormat;
            this.Data = data;
        }

        /// <summary>
        /// クリップボードの状態が変化したデータ フォーマットを取得する
        /// </summary>
        public String DataFormat { get; private set; }

        /// <summary>
        /// クリップボードの状態が変化したクリップボードデータを取得する
        /// </summary>
        public Object Data { get; private set; }
    }
}
