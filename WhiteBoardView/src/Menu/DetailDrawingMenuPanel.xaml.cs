/*
 * A menu panel control that exposes its screen position as a dependency property and lists its
 * buttons. The constructor hides the page indicator and sets the colour palette tooltip in code.
 * GetMenuButtons gives callers one array with every button so they can work on all of them at
 * once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Settings;
using WhiteBoard.View.Resource;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
	partial class DetailDrawingMenuPanel : UserControl
	{
		/// <summary>
		/// Default is DrawingMenuPosition.None until the panel is placed.
		/// </summary>
		public static readonly DependencyProperty MenuPositionProperty =
			DependencyProperty.Register("MenuPositionDetail", typeof(DrawingMenuPosition), typeof(UserControl),
								new UIPropertyMetadata(DrawingMenuPosition.None));

		public DetailDrawingMenuPanel()
		{
			InitializeComponent();

			// Hidden by default, though it is still returned by GetMenuButtons.
			PageIndicatorButton.Visibility = Visibility.Collapsed;

			// ColorPaletteのToolTipに引用符が入っているとバインド遅延が発生するのを回避する為に
			// ここで代入しておく。
			ColorPaletteButton.ToolTip = string.Format("{0}/{1}",
				Resource.String.Menu.ToolTip.Color.Others, Resource.String.Menu.ColorSelect.BgdColor);
		}



		#region Public Property

		/// <summary>
		/// メニューが表示されている場所を取得・設定します。
		/// </summary>
		public DrawingMenuPosition MenuPosition
		{
			get { return (DrawingMenuPosition)GetValue(MenuPositionProperty); }
			set { SetValue(MenuPositionProperty, value); }
		}

		#endregion // Public Property



		#region Public Method

		/// <summary>
		/// メニューを構成する各ボタンを取得します。
		/// </summary>
		/// <returns>各ボタンのリスト。</returns>
		public MenuButtonBase[] GetMenuButtons()
		{
			// A new array on each call, with every button in a fixed order that callers may rely
			// on.
			return new MenuButtonBase[]
			{
				DesktopModeChangeButton,
				WhiteBoardModeChangeButton,
				PPTModeChangeButton,
				PageNextButton,
				PageBackButton,
				PageIndicatorButton,
				ZoomInButton,
				ZoomOutButton,
				ScrollHandButton,
				UndoButton,
				RedoButton,
				TextInsertButton,
				ShapeToolButton,
				ObjectSelectButton,
				MarkerButton,
				HLMarkerButton,
				BlackColorButton,
				WhiteColorButton,
				RedColorButton,
				CudRedColorButton,
				BlueColorButton,
				YellowColorButton,
				CudYellowColorButton,
				ColorPaletteButton,
				ThicknessButton1,
				ThicknessButton2,
				ThicknessButton3,
				EraserButton,
				PageClearButton,
				GestureEnableButtonL,
				GestureDisableButtonL,
				GestureEnableButtonR,
				GestureDisableButtonR,
				SettingButton,
				UtilityButton,
				FileButton,
				AppExitButton
			};
		}

		#endregion // Public Method
	}
}
