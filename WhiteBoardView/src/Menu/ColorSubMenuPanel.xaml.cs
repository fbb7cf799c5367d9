/*
 * Code-behind for the color sub menu, whose one job beyond loading its XAML is to hand out its
 * color buttons so that a hosting DrawingSubMenuPanel can add them to its own button list for
 * input handling.
 */
using System.Windows;
using System.Windows.Controls;

namespace WhiteBoard.View.Menu
{
	/// <summary>
	/// ColorSubMenuPanel.xaml の相互作用ロジック
	/// </summary>
	internal partial class ColorSubMenuPanel : UserControl
	{
		public ColorSubMenuPanel()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Returns seventeen buttons from the XAML: five named colors followed by numbered buttons
		/// 1 to 12; a button left out here is not added to the host's list when the color sub menu
		/// is opened.
		/// </summary>
		public MenuButtonBase[] GetMenuButtons()
		{
			return new MenuButtonBase[]
			{
				this.ColorButtonBlack, this.ColorButtonWhite,
				this.ColorButtonRed, this.ColorButtonBlue, this.ColorButtonYellow,
				this.ColorButton1, this.ColorButton2, this.ColorButton3, this.ColorButton4,
				this.ColorButton5, this.ColorButton6,
				this.ColorButton7, this.ColorButton8, this.ColorButton9, this.ColorButton10,
				this.ColorButton11, this.ColorButton12,
			};
		}
	}
}
