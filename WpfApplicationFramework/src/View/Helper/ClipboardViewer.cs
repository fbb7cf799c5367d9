/*
 * Watches clipboard changes for a Windows Forms form by subclassing the form's window handle and
 * joining the clipboard viewer chain. When the form's handle is created, the viewer attaches to it
 * and registers itself, remembering the next viewer in the chain; when the handle is destroyed, it
 * removes itself and detaches. Each WM_DRAWCLIPBOARD message raises ClipboardChanged once per
 * registered data format, with that format's data or null, on the thread that runs the form's
 * message loop. Both chain messages are passed on so the other viewers keep receiving them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WpfApplicationFramework.View.Helper
{
    /// <summary>
    /// クリップボード変更イベントを UI スレッド上で生成する. (ノンモーダル)
    /// </summary>
    /// <remarks>WPF UI 用ウィンドウ (System.Windows.Windows) はクリップボード WndProc にて不正な Windows メッセージを返すので
    /// WinForms 用 Form (System.Windows.Forms.Form) に対して WndProc の拡張を行っている</remarks>
    public class ClipboardViewer : NativeWindow
    {
        #region Win32API メソッド群

        private static class Win32API
        {
            private const string DLL_USER32 = "user32.dll";

            /// <summary>
            /// WM_DRAWCLIPBOARD arrives when clipboard content changes, and WM_CHANGECBCHAIN
            /// arrives when a window leaves the viewer chain.
            /// </summary>
            public const Int32 WM_DRAWCLIPBOARD = 0X308;
            public const Int32 WM_CHANGECBCHAIN = 0X30D;

            [DllImport(DLL_USER32, EntryPoint = "SetClipboardViewer")]
            public static extern IntPtr SetClipboardViewer(IntPtr hWndNewViewer);

            [DllImport(DLL_USER32, EntryPoint = "ChangeClipboardChain")]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern Boolean ChangeClipboardChain(IntPtr hWndRemove, IntPtr hWndNewNext);

            [DllImport(DLL_USER32, EntryPoint = "SendMessage")]
            public static extern Int32 SendMessage(IntPtr hWnd, Int32 Msg, IntPtr wParam, IntPtr lParam);
        }

        #endregion

        #region フィールド

        /// <summary>
        /// 親フォーム
        /// </summary>
        private Form _parent;

        /// <summary>
        /// クリップボード ビューアチェインのウィンドウハンドル
        /// </summary>
        private IntPtr _nextWindowHandle;

        /// <summary>
        /// クリップボード変更通知対象のデータ型リスト
        /// </summary>
        private readonly Dictionary<String, String> _targetDataFormats =
            new Dictionary<String, String>();

        #endregion

        #region コンストラクタ

        /// <summary>
        /// クリップボード参照モードを初期化する。
        /// </summary>
        /// <param name="parent">親フォーム</param>
        public ClipboardViewer(Form parent)
        {
            // Only subscribes to the handle events; attaching happens when the form's handle is
            // next created, so the viewer should be built before the form is shown.
            this._parent = parent;
            parent.HandleCreated += this.Form_HandleCreated;
            parent.HandleDestroyed += this.Form_HandleDestroyed;
        }

        #endregion

        #region イベントハンドラ

        /// <summary>
        /// ウィンドウハンドル作成時イベントハンドラ
        /// </summary>
        /// <param name="sender">不使用</param>
        /// <param name="e">不使用</param>
        private void Form_HandleCreated(object sender, EventArgs e)
        {
            // Subclassing the form's handle routes its messages through the WndProc override
            // below. SetClipboardViewer returns the viewer that was previously first, which
            // becomes the next window to forward to, or zero when there is none.
            base.AssignHandle(((Form)sender).Handle);
            _nextWindowHandle = Win32API.SetClipboardViewer(this.Handle);
        }

        /// <summary>
        /// ウィンドウハンドル破棄時イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Form_HandleDestroyed(object sender, EventArgs e)
        {
            // Leaving the chain before releasing the handle passes the next handle along, so the
            // chain stays linked without this window.
            Win32API.ChangeClipboardChain(this.Handle, _nextWindowHandle);
            base.ReleaseHandle();
        }

        #endregion

        #region WndProc オーバーライド

        protected override void WndProc(ref Message m)
        {
            // クリップボードのデータが変更されたイベントを発生させるための WndProc のオーバーライド
            if (m.Msg == Win32API.WM_DRAWCLIPBOARD)
            {
                // クリップボードの状態が変化した

                // クリップボードへのデータ格納前に通知を受け取るため, 直接データを参照する
                foreach (String targetDataFormat in _targetDataFormats.Values)
                {
                    // Each format is read in its own try block, so a format whose data cannot be
                    // retrieved is skipped without stopping the others or the forwarding below.
                    try
                    {
                        ClipboardChangedEventArgs e; 
                        if (Clipboard.ContainsData(targetDataFormat))
                        {
                            e = new ClipboardChangedEventArgs(targetDataFormat, Clipboard.GetData(targetDataFormat));
                        }
                        else
                        {
                            // A registered format absent from the clipboard still raises the event
                            // with null Data, so handlers are told about every registered format
                            // on each change.
                            e = new ClipboardChangedEventArgs(targetDataFormat, null);
                        }
                        this.RaiseClipboardChangedEvent(e);
                    }
                    catch (Exception)
                    {
                        // 取得できないデータなら無視
                    }
                }

                // Zero means this window is the last viewer in the chain, so there is no window to
                // forward to.
                if (_nextWindowHandle != IntPtr.Zero)
                {
                    // クリップボード ビューアチェインの次のウィンドウにメッセージを送る

                    Win32API.SendMessage(_nextWindowHandle, m.Msg, m.WParam, m.LParam);
                }
            }
            else if (m.Msg == Win32API.WM_CHANGECBCHAIN)
            {
                // クリップボード ビューアチェーンからウィンドウが削除される

                if (m.WParam == _nextWindowHandle)
                {
                    // 次のウィンドウを更新

                    _nextWindowHandle = m.LParam;
                }
                else if (_nextWindowHandle != IntPtr.Zero)
                {
                    // wParam is the window leaving and lParam is its successor. When the leaving
                    // window is not the direct next one, the message goes down the chain to the
                    // window that links to it.
                    Win32API.SendMessage(_nextWindowHandle, m.Msg, m.WParam, m.LParam);
                }
            }

            // その他のメッセージは通常の処理を行う
            base.WndProc(ref m);
        }

        #endregion

        #region 公開メソッド

        /// <summary>
        /// WndProc のオーバーライドでの変更通知対象となっているデータフォーマットの一覧を取得する
        /// </summary>
        /// <returns>変更通知対象となっているデータフォーマットのリスト</returns>
        public IList<String> GetTargetDataFormat()
        {
            // Returns a copy, so changing the list does not change which formats are watched.
            return new List<String>(_targetDataFormats.Values);
        }

        /// <summary>
        /// WndProc のオーバーライドでの変更通知対象に定義するデータフォーマットを追加する
        /// </summary>
        /// <param name="format">変更通知対象に追加するフォーマット</param>
        public void AddTargetDataFormat(String format)
        {
            this.AddTargetDataFormat(new String[] { format });
        }

        /// <summary>
        /// WndProc のオーバーライドでの変更通知対象に定義するデータフォーマットを追加する
        /// </summary>
        /// <param name="formats">変更通知対象に追加するフォーマットの配列</param>
        public void AddTargetDataFormat(IEnumerable<String> formats)
        {
            foreach (String format in formats)
            {
                // The dictionary acts as a set, so adding a format that is already registered is
                // ignored; for example, adding "Text" twice still raises one event for it per
                // change.
                if (_targetDataFormats.ContainsKey(format) == false)
                {
                    _targetDataFormats.Add(format, format);
                }
            }
        }

        /// <summary>
        /// WndProc のオーバーライドでの変更通知対象となっているデータフォーマットをクリアする
        /// </summary>
        public void ClearTargetDataFormat()
        {
            _targetDataFormats.Clear();
        }

        #endregion

        #region イベント定義

        /// <summary>
        /// クリップボードのデータが変更された時に発生する
        /// </summary>
        /// <remarks>FW.NET 3.5 の WPF には Asynchronous のみの CompositionTarget.Rendering しかないため CompositionTarget.Rendering と GetClipboardSequenceNumber メソッドを組み合わせて使用することを検討していたが, GetClipboardSequenceNumber メソッドはマネージド側に存在しないため独自で実装する必要が生じるためイベント型での実装にした</remarks>
        public event ClipboardChangedEventHandler ClipboardChanged;

        /// <summary>
        /// <see cref="ClipboardChanged"/> を発生させる
        /// </summary>
        /// <param name="e">クリップボードのイベント情報</param>
        public void RaiseClipboardChangedEvent(ClipboardChangedEventArgs e)
        {
            // Copying the delegate to a local means an unsubscribe on another thread between the
            // null check and the call cannot cause a null reference.
            var threadSafeEvent = this.ClipboardChanged;
            if (threadSafeEvent != null)
            {
                threadSafeEvent(this, e);
            }
        }

        #endregion
    }
}
