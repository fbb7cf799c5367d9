/*
 * Code-behind for a menu panel user control. It loads its XAML layout and gives callers the
 * panel's named menu buttons as one array.
 */
using System.Windows;
using System.Windows.Controls;
using WhiteBoard.Model.DrawingObject;

namespace WhiteBoard.View.Menu
{
	/// <summary>
	/// 同梱版メニューパネルコントロールクラス
	/// </summary>
	internal partial class LegacyDrawingMenuPanel : UserControl
	{
		//============================================================
		//  コンストラクタ
		//============================================================
		#region コンストラクタ
		/// <summary>
		/// 同梱版メニューパネルの新しいインスタンスを初期化する
		/// </summary>
		public LegacyDrawingMenuPanel()
		{
			// This must run first. It loads the XAML and assigns the named button fields that
			// GetMenuButtons reads.
			InitializeComponent();
		}
		#endregion

		//============================================================
		//  メソッド
		//============================================================
		#region メソッド
		/// <summary>
		/// サブメニュー内の MenuButtonBase の配列を取得する
		/// </summary>
		/// <returns>配列</returns>
		public MenuButtonBase[] GetMenuButtons()
		{
			// Builds a new array of the 33 named buttons on each call, in the order written here.
			// Each name must match an x:Name in the XAML, so renaming a button there also means
			// changing it here.
			return new MenuButtonBase[]{
				this.DesktopModeChangeButton,
				this.WhiteBoardModeChangeButton,
				this.PPTModeChangeButton,
				this.PageNextButton,
				this.PageBackButton,
				this.ZoomInButton,
				this.ZoomOutButton,
				this.ScrollHandButton,
				this.UndoButton,
				this.RedoButton,
				this.LineButton,
				this.ObjectSelectButton,
				this.MarkerButton,
				this.HLMarkerButton,
				this.BlackColorButton,
				this.WhiteColorButton,
				this.RedColorButton,
				this.CudRedColorButton,
				this.BlueColorButton,
				this.YellowColorButton,
				this.CudYellowColorButton,
				this.ColorPaletteButton,
				this.ThicknessButton1,
				this.ThicknessButton2,
				this.ThicknessButton3,
				this.EraserButton,
				this.PageClearButton,
				this.BgdSelectButton,
				this.ImageImportButton,
				this.SettingButton,
				this.UtilityButton,
				this.FileButton,
				this.AppExitButton
			};
		}
		#endregion
	}
}
