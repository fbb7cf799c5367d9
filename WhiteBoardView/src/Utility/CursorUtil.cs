using System.Drawing;
using System.Windows;

namespace WhiteBoard.View.Utility
{
    /// <summary>
    /// システムのマウスカーソルを隠すためのユーティリティです。
    /// カーソルは CursorDrawingForm が自分で描くので、描画面・メニューの上では見えないカーソルにします。
    /// </summary>
    internal static class CursorUtil
    {
        private static System.Windows.Forms.Cursor _dummyFormsCursor;

        /// <summary>
        /// WinForms のコントロールのカーソルを見えないカーソルにします。
        /// </summary>
        public static void SetDummyCursor(System.Windows.Forms.Control control)
        {
            if (_dummyFormsCursor == null)
            {
                using (var bmp = new Bitmap(32, 32))
                {
                    _dummyFormsCursor = new System.Windows.Forms.Cursor(bmp.GetHicon());
                }
            }
            control.Cursor = _dummyFormsCursor;
        }

        /// <summary>
        /// WPF の要素のカーソルを見えないカーソルにします。
        /// </summary>
        public static void SetDummyCursor(FrameworkElement element)
        {
            element.Cursor = System.Windows.Input.Cursors.None;
        }
    }
}
