/*
 * Handles a desktop window capture request on the main window. It acts only when the board type is
 * Desktop: it stores the file format, switches RegionSelectCanvas to window selection for the
 * message's pen, and waits for WindowSelected. The handler unsubscribes itself and, unless
 * selection was cancelled, asks the view model to save the chosen window's image.
 */
using System.Windows;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Settings;
using WhiteBoard.View.Messaging;
using WpfApplicationFramework.Messaging;

namespace WhiteBoard.View.Messaging
{
	class DesktopWindowCaptureAction : InteractionMessageAction<MainWindow>
	{
		private PictureFileFormatType _fileFormat;
	
		public DesktopWindowCaptureAction()
		{
		}

		protected override bool InvokeAction(InteractionMessage message)
		{
			DesktopWindowCaptureMessage msg = message as DesktopWindowCaptureMessage;
			if (msg == null)
				return false;

			var vm = AssociatedObject.DataContext as MainWindowViewModel;

			if ((vm == null) || (vm.CurrentBoardType != DrawingBoardType.Desktop))
				return false;

			// Stored because the save happens later in the selection handler, not during this
			// call.
			_fileFormat = msg.FileFormatType;

			AssociatedObject.RegionSelectCanvas.WindowSelected += MainWindow_DesktopWindowSelected;
			AssociatedObject.RegionSelectCanvas.PenID = msg.PenID;
			AssociatedObject.RegionSelectCanvas.SelectionMode = DesktopSelectionMode.Window;

			return true;
		}

		private void MainWindow_DesktopWindowSelected(object sender, DesktopWindowSelectedEventArgs e)
		{
			// Unsubscribed first, so each request handles exactly one selection, whether cancelled
			// or not.
			AssociatedObject.RegionSelectCanvas.WindowSelected -= MainWindow_DesktopWindowSelected;
			if (e.IsCanceled)
				return;

			var vm = AssociatedObject.DataContext as MainWindowViewModel;
			if (vm != null)
			{
				vm.SaveWindowImage(e.WindowHandle, _fileFormat);
			}
		}
	}
}
