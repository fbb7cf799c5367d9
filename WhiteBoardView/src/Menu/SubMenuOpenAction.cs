/*
 * Trigger action that finds the associated element's MenuPanelBase ancestor and asks it to open
 * the submenu chosen by SubMenuType, passing the element and the trigger parameter; touch input on
 * a pen pointer button is ignored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

using WpfApplicationFramework.View;

using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using System.Windows.Threading;

namespace WhiteBoard.View.Menu
{
	/// <summary>
	/// サブメニュー展開アクション用クラス
	/// </summary>
	class SubMenuOpenAction : System.Windows.Interactivity.TriggerAction<System.Windows.FrameworkElement>
	{
		/// <summary>
		/// Defaults to SubMenuType.None.
		/// </summary>
		public static readonly DependencyProperty SubMenuTypeProperty =
			DependencyProperty.Register("SubMenuType", typeof(WhiteBoard.View.Menu.SubMenuType), typeof(SubMenuOpenAction), new UIPropertyMetadata(SubMenuType.None));
		public SubMenuOpenAction() : base() { }

		protected override void Invoke(object parameter)
		{
			var mp = this.AssociatedObject.FindVisualAncestor<MenuPanelBase>();
			// Without a MenuPanelBase ancestor the trigger does nothing.
			if (mp != null)
			{
				// サブメニューターゲットがペン入力装置で、タッチ入力の場合は、ペンメニュー表示しない。
				if (SubMenuType == SubMenuType.Pointer && this.AssociatedObject.Tag != null
					&& this.AssociatedObject.Tag is PenID)
				{
					if (((PenID)this.AssociatedObject.Tag).IsTouch) return;
				}
				// SetForeground is called only when the DataContext is a MainWindowViewModel; the
				// submenu opens either way.
				var vm = this.AssociatedObject.DataContext as MainWindowViewModel;
				if (vm != null)
				{
					vm.SetForeground();
				}
				mp.OpenSubMenu(this.SubMenuType, this.AssociatedObject, parameter);
			}
		}
		public SubMenuType SubMenuType
		{
			get { return (SubMenuType)GetValue(SubMenuTypeProperty); }
			set { SetValue(SubMenuTypeProperty, value); }
		}
	}
}
