/*
 * Code-behind for a help panel user control whose constructor only loads its XAML-defined layout.
 */
#region	using 宣言
using System.Windows;
using System.Windows.Controls;
#endregion

namespace	WhiteBoard.View.Dialog.Setting
{
	#region	PalmEraserHelpPanel
	internal partial class PalmEraserHelpPanel : UserControl
	{
		public	PalmEraserHelpPanel()
		{
			InitializeComponent();
		}
	}
	#endregion
}
