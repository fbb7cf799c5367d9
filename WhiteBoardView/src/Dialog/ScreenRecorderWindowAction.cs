/*
 * Handles ScreenRecorderWindowMessage on a ScreenRecorderDialog by hiding the dialog for Minimize
 * and showing it for Normal; other messages or actions return false and are left unhandled.
 */
using System;

using System.Windows;
using System.Windows.Interactivity;

using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Helper;
using WpfApplicationFramework.Messaging.Message.Windows;
using WhiteBoard.View.Messaging;
using System.Windows.Threading;

namespace WhiteBoard.View.Dialog
{
	class ScreenRecorderWindowAction : InteractionMessageAction<WhiteBoard.View.Dialog.ScreenRecorderDialog>
	{
		protected override bool InvokeAction(InteractionMessage message)
		{
			var wm = message as ScreenRecorderWindowMessage;
			if (wm == null) return false;

			if (wm.Action == WindowAction.Minimize)
			{
				// Minimize hides the dialog through SetVisibility rather than changing its
				// WindowState.
				this.AssociatedObject.SetVisibility(Visibility.Hidden);
				return true;
			}
			else if( wm.Action == WindowAction.Normal )
			{
				this.AssociatedObject.SetVisibility(Visibility.Visible);
				return true;
			}
			return false;
		}
	}
}
