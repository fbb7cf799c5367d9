/*
 * Popup panel that hosts one of several sub menus. SetSubMenuType builds the content panel for a
 * SubMenuType and rebuilds the inherited button list from the close button plus that panel's
 * buttons. OnTouchUp lets a touch release run a button in the file, print, picture save, region
 * save, window capture or screen capture panels, closing the parent menu's sub menu first. For 300
 * ms after loading, mouse presses on the panel are swallowed.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Utility;
using WhiteBoard.View.Messaging;

namespace WhiteBoard.View.Menu
{
	/// <summary>
	/// DrawingSubMenuPanel.xaml の相互作用ロジック
	/// </summary>
	internal partial class DrawingSubMenuPanel : MenuPanelBase
	{
		/// <summary>
		/// Window, in milliseconds after Loaded, during which mouse presses on the panel are marked
		/// handled.
		/// </summary>
		private readonly int IGNORE_CLICK_MSEC = 300;
		/// <summary>
		/// Tick count taken when the panel loaded; the base for the click window.
		/// </summary>
		private int _loadedTime;

		public DrawingSubMenuPanel(MenuPanelBase parentMenu)
		{
			this.IsSubMenu = true;
			this.ParentMenu = parentMenu;
			InitializeComponent();
			
			this._buttons.Add(this.CloseButton);
			this.Loaded += new RoutedEventHandler(DrawingSubMenuPanel_Loaded);
			this.PreviewMouseDown += new MouseButtonEventHandler(DrawingSubMenuPanel_PreviewMouseDown);
		}

		protected override bool OnTouchUp(object sender, PenTouchEventArgs e)
		{
			// Only handled here while this panel has no popup of its own open; with a nested popup
			// shown, the touch goes straight to the base handler.
			if (this._subMenuPopup == null)
			{
				// The hit test below runs only when CheckTouchManager reports another pen down for
				// this event.
				if (CheckTouchManager.Instance.IsOtherPenDown(e))
				{
					MenuButtonBase btn = null;

					if (this.SubMenuType == SubMenuType.File)
					{
						// An exact type match, so only these concrete panel classes are
						// hit-tested; the other sub menu types never select a button here.
						if (this._contentPresenter.Content.GetType() == typeof(FileSubMenuPanel))
						{
							FileSubMenuPanel panel = this._contentPresenter.Content as FileSubMenuPanel;
							btn = panel.GetHitButton(e);
						}
					}
					else if (this.SubMenuType == SubMenuType.Print)
					{
						if (this._contentPresenter.Content.GetType() == typeof(PrintSubMenuPanel))
						{
							PrintSubMenuPanel panel = this._contentPresenter.Content as PrintSubMenuPanel;
							btn = panel.GetHitButton(e);
						}
					}
					else if (this.SubMenuType == SubMenuType.PictureSave)
					{
						if (this._contentPresenter.Content.GetType() == typeof(PictureSaveSubMenuPanel))
						{
							PictureSaveSubMenuPanel panel = this._contentPresenter.Content as PictureSaveSubMenuPanel;
							btn = panel.GetHitButton(e);
						}
					}
					else if (this.SubMenuType == SubMenuType.PictureRegionSave)
					{
						if (this._contentPresenter.Content.GetType() == typeof(PictureRegionSaveSubMenuPanel))
						{
							PictureRegionSaveSubMenuPanel panel = this._contentPresenter.Content as PictureRegionSaveSubMenuPanel;
							btn = panel.GetHitButton(e);
						}
					}
					else if (this.SubMenuType == SubMenuType.WindowCapture)
					{
						if (this._contentPresenter.Content.GetType() == typeof(WindowCaptureSubMenuPanel))
						{
							WindowCaptureSubMenuPanel panel = this._contentPresenter.Content as WindowCaptureSubMenuPanel;
							btn = panel.GetHitButton(e);
						}
					}
					else if (this.SubMenuType == SubMenuType.ScreenCapture)
					{
						if (this._contentPresenter.Content.GetType() == typeof(ScreenCaptureSubMenuPanel))
						{
							ScreenCaptureSubMenuPanel panel = this._contentPresenter.Content as ScreenCaptureSubMenuPanel;
							btn = panel.GetHitButton(e);
						}
					}

					// A disabled button is skipped, leaving the menus open and running no command.
					if (btn != null && btn.IsEnabled)
					{
						//コマンドの起動前に親メニューを閉じる
						//親メニューが存在する場合は、それを閉じる
						if (this.ParentMenu.GetType() == typeof(DrawingMenuPanel))
						{
							(this.ParentMenu as DrawingMenuPanel).CloseSubMenu();
						}
						else if (this.ParentMenu.GetType() == typeof(DrawingSubMenuPanel))
						{
							(this.ParentMenu as DrawingSubMenuPanel).CloseSubMenu();
						}
						//コマンドの呼び出し	
						btn.ExecuteCommand(e.PenID);
					}
				}
			}
			// Runs in every case, including after a command has fired, so the base class still
			// sees the touch release.
			return base.OnTouchUp(sender, e);
		}

		public MenuPanelBase ParentMenu
		{
			get;
			private set;
		}
		public SubMenuType SubMenuType
		{
			get;
			private set;
		}

		/// <summary>
		/// Both this override and CloseChildSubMenu close only the popup this panel opened through
		/// the base class.
		/// </summary>
		public override void CloseSubMenu()
		{
			base.CloseSubMenu();
		}

		public void CloseChildSubMenu()
		{
			base.CloseSubMenu();
		}

		void DrawingSubMenuPanel_Loaded(object sender, RoutedEventArgs e)
		{
			// GetTickCount counts milliseconds since system start; the cast keeps it comparable
			// with the check in the mouse handler.
			this._loadedTime = (int)PInvokeUtil.GetTickCount();
		}

		void DrawingSubMenuPanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// For example, loaded at tick 10000: a press at 10250 gives 10300 > 10250 and is
			// swallowed, while a press at 10300 is not greater and passes through.
			if (this._loadedTime + this.IGNORE_CLICK_MSEC > (int)PInvokeUtil.GetTickCount())
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Must run once per use; content and button list are replaced rather than merged, so
		/// calling it again switches the panel to the new sub menu.
		/// </summary>
		public void SetSubMenuType(SubMenuType type, object parameter)
		{
			this.SubMenuType = type;

			UserControl content = null;

			// Null when the DataContext is not set yet or is another type; then the File panel
			// keeps its default button states.
			MainWindowViewModel viewModel = DataContext as MainWindowViewModel;

			// Rebuilding from the close button alone drops the previous sub menu's buttons.
			this._buttons.Clear();
			this._buttons.Add(this.CloseButton);
			switch (type)
			{
				case SubMenuType.Color:
					var colorPanel = new ColorSubMenuPanel();
					this._buttons.AddRange(colorPanel.GetMenuButtons());
					content = colorPanel;
					break;
				case SubMenuType.ColorEx:
					var colorPanelEx = new ColorSubMenuPanelEx();
					this._buttons.AddRange(colorPanelEx.GetMenuButtons());
					content = colorPanelEx;
					break;
				case SubMenuType.File:
					var filePanel = new FileSubMenuPanel();
					this._buttons.AddRange(filePanel.GetMenuButtons());
					content = filePanel;

					if (viewModel != null)
					{
						var fp = content as FileSubMenuPanel;
						fp.SetEnableButtonMode(viewModel.CurrentBoardType);
					}
					break;
				case SubMenuType.Print:
					var printpanel = new PrintSubMenuPanel();
					this._buttons.AddRange(printpanel.GetMenuButtons());
					content = printpanel;
					break;
				case SubMenuType.PowerPoint:
					var pptpanel = new PPTFileListSubMenuPanel();
					// The empty entry is added before the files from the message, so the list
					// always starts with it, even when no message or file list is given.
					pptpanel.Files.Add("");
					var message = parameter as OpenPowerPointSelectionMessage;
					if (message != null && message.FileList != null)
					{
						foreach (string file in message.FileList)
						{
							pptpanel.Files.Add(file);
						}
					}
					// PowerPoint buttons are created per file when they load, so they join the
					// button list through this event rather than a GetMenuButtons call here.
					pptpanel.MenuButtonLoaded += (sender, e) =>
					{
						this._buttons.Add(e.MenuButton);
					};
					content = pptpanel;
					break;
				case SubMenuType.Utility:
					var panel = new UtilitySubMenuPanel();
					this._buttons.AddRange(panel.GetMenuButtons());
					content = panel;
					break;
				case SubMenuType.AppAbout:
					var abpanel = new AppAboutSubMenuPanel();
					this._buttons.AddRange(abpanel.GetMenuButtons());
					content = abpanel;
					break;
				case SubMenuType.Pointer:
					var pointerpanel = new PointerSubMenuPanel();
					this._buttons.AddRange(pointerpanel.GetMenuButtons());
					content = pointerpanel;
					break;
				case SubMenuType.Thickness:
					var thicknesspanel = new ThicknessSubMenuPanel();
					this._buttons.AddRange(thicknesspanel.GetMenuButtons());
					content = thicknesspanel;
					break;
				case SubMenuType.Background:
					var bpanel = new BackgroundSubMenuPanel();
					this._buttons.AddRange(bpanel.GetMenuButtons());
					content = bpanel;
					break;
				case SubMenuType.BackgroundColor:
					var bcpanel = new BackgroundColorSubMenuPanel();
					this._buttons.AddRange(bcpanel.GetMenuButtons());
					content = bcpanel;
					break;
				case SubMenuType.ShapeTool:
					var toolpanel = new ShapeToolSubMenuPanel();
					this._buttons.AddRange(toolpanel.GetMenuButtons());
					content = toolpanel;
					break;
				case SubMenuType.PictureSave:
					var panel1 = new PictureSaveSubMenuPanel();
					this._buttons.AddRange(panel1.GetMenuButtons());
					content = panel1;
					break;
				case SubMenuType.PictureRegionSave:
					var panel1r = new PictureRegionSaveSubMenuPanel();
					this._buttons.AddRange(panel1r.GetMenuButtons());
					content = panel1r;
					break;
				case SubMenuType.WindowCapture:
					var panel2 = new WindowCaptureSubMenuPanel();
					this._buttons.AddRange(panel2.GetMenuButtons());
					content = panel2;
					break;
				case SubMenuType.ScreenCapture:
					var panel3 = new ScreenCaptureSubMenuPanel();
					this._buttons.AddRange(panel3.GetMenuButtons());
					content = panel3;
					break;
				case SubMenuType.GestureHelp:
					var panel4 = new GestureHelpSubMenuPanel();
					this._buttons.AddRange(panel4.GetMenuButtons());
					content = panel4;
					break;
			}

			// A type with no case leaves content null, which clears whatever was shown before.
			this._contentPresenter.Content = content;
		}
	}
}
