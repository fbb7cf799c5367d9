/*
 * Hit-tests a pen or touch position against the save-format buttons of this sub-menu panel, and
 * also hands those buttons out as an array. GetMenuButtons returns the three fixed buttons.
 * GetHitButton converts the screen position into panel coordinates and checks it against each
 * button's bounds in the stack panel.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.View.ToolTips;
using WhiteBoard.ViewModel.Command.Menu.Main;
using WhiteBoard.ViewModel.ObservationVariable;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// PictureRegionSaveSubMenuPanel.xaml の相互作用ロジック
    /// </summary>
    internal partial class PictureRegionSaveSubMenuPanel : System.Windows.Controls.UserControl
    {
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PictureRegionSaveSubMenuPanel()
        {
            InitializeComponent();

        }
        #endregion

        #region メニューボタンの取得
        /// <summary>
        /// メニューボタンの取得
        /// </summary>
        /// <returns>このパネルに属するメニューボタンの集合</returns>
        public MenuButtonBase[] GetMenuButtons()
        {
            // The array order is JPEG, PNG, BMP, and a new array is built on each call.
            return new MenuButtonBase[] { JpegSaveButton, PngSaveButton, BmpSaveButton };
        }
        #endregion

        #region ヒットしたボタンを取得
        /// <summary>
        /// ヒットしたボタンを取得
        /// </summary>
        /// <param name="e">筆タッチイベントの引数</param>
        /// <returns>ヒットしたボタン</returns>
        public Button GetHitButton(PenTouchEventArgs e)
        {
            Button buttonRet = null;
            try
            {
                //画面座標の変換
                Point pt = this.PointFromScreen(new Point(e.Location.X, e.Location.Y));

                //要素を走査して判定を行う
                foreach (UIElement child in this.stackPanel.Children)
                {
                    // The exact type comparison skips subclasses of Button as well as non-button
                    // children.
                    if (child.GetType() != typeof(Button))
                    {
                        continue;
                    }

                    //ボタンの情報を取得して変換を行う
                    Button temp = child as Button;

                    //画面位置の計算
                    Point doublePoint = temp.TranslatePoint(new Point(0, 0), this);
                    // Bounds are the button's top-left corner in panel space plus its rendered
                    // size; for example, offset (0, 40) with size 80x30 covers y from 40 to 70.
                    Rect button = new Rect(doublePoint.X, doublePoint.Y, temp.ActualWidth, temp.ActualHeight);

                    //ヒットしたらループを抜ける
                    if (button.Contains(pt))
                    {
                        buttonRet = temp;
                        // The first button in child order that contains the point wins.
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Null when no button contains the point or when any step above threw.
            return buttonRet;
        }
        #endregion
    }
}
