/*
 * Code-behind for the desktop menu panel. It registers its ten command buttons in the inherited
 * button list, closes any open sub menu when the IsOpen dependency property turns false, and
 * filters sub menu requests before handing them to the base class. A PowerPoint file list request
 * is dropped unless it comes from the Desktop board, and any sub menu already open is closed
 * before a new one opens. AnimateCompleteEvent starts in the signaled state.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using WhiteBoard.Model.Service;
using WhiteBoard.Model.Service.Input;
using System.Threading;
using WhiteBoard.View.Messaging;
using System.Windows.Controls;
using WhiteBoard.Model.DrawingObject;

namespace WhiteBoard.View.Menu
{
	/// <summary>
	/// DesktopMenuPanel.xaml の相互作用ロジック
	/// </summary>
	internal partial class DesktopMenuPanel : MenuPanelBase
	{
		#region Properties
		/// <summary>
		/// Created signaled in the constructor, so code that waits on it is not blocked before any
		/// animation has reset it.
		/// </summary>
		public ManualResetEvent AnimateCompleteEvent { get; private set; }
		public static readonly DependencyProperty IsOpenProperty =
			DependencyProperty.Register("IsOpen", typeof(bool), typeof(DesktopMenuPanel), new UIPropertyMetadata(false, OnIsOpenPropertyChanged));
		public bool IsOpen
		{
			get { return (bool)this.GetValue(DesktopMenuPanel.IsOpenProperty); }
			set { this.SetValue(DesktopMenuPanel.IsOpenProperty, value); }
		}
		/// <summary>
		/// Only the change to false acts; opening the panel leaves sub menus alone, while closing
		/// it also closes the sub menu still shown beside it.
		/// </summary>
		static void OnIsOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var panel = d as DesktopMenuPanel;
			var newValue = (bool)e.NewValue;
			if (newValue == false)
			{
				panel.CloseSubMenu();
			}
		}
		#endregion Properties

		public DesktopMenuPanel()
		{
			InitializeComponent();

			AnimateCompleteEvent = new ManualResetEvent(true);
			// The order of these adds sets the order of the inherited button list.
			this._buttons.Add(this.DesktopModeChangeButton);
			this._buttons.Add(this.WhiteBoardModeChangeButton);
			this._buttons.Add(this.PPTModeChangeButton);
			this._buttons.Add(this.PointerChangeButton);
			this._buttons.Add(this.CaptureButton);
			this._buttons.Add(this.WindowCaptureButton);
			this._buttons.Add(this.RecordButton);
			this._buttons.Add(this.AppExitButton);
			this._buttons.Add(this.MenuHideButtonL);
			this._buttons.Add(this.MenuHideButtonR);
		}


		/// <summary>
		/// Requests for other sub menu types, and PowerPoint requests whose parameter is not an
		/// OpenPowerPointSelectionMessage, go straight on to close and reopen.
		/// </summary>
		public override void OpenSubMenu(SubMenuType type, FrameworkElement placementTarget, object parameter)
		{
			if (type == SubMenuType.PowerPoint)
			{
				var message = parameter as OpenPowerPointSelectionMessage;
				if (message != null)
				{
					//DesktopMode以外では、PowerPointは起動できない→メニュー表示しない
					if (message.BoardType != DrawingBoardType.Desktop)
					{
						return;
					}
				}
			}

			// Closing first means opening a new sub menu replaces the one already shown instead of
			// stacking on it.
			this.CloseSubMenu();

			base.OpenSubMenu(type, placementTarget, parameter);
		}

	}
}
