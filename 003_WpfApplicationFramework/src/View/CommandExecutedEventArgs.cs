/*
 * Event data for a command run, carrying any exception it raised and a flag handlers can set.
 */
using System;

namespace WpfApplicationFramework.View
{
	public class CommandExecutedEventArgs : EventArgs
	{
		/// <summary>
		/// Leaves Error null.
		/// </summary>
		public CommandExecutedEventArgs()
		{
		}

		public CommandExecutedEventArgs(Exception error)
		{
			this.Error = error;
		}

		public Exception Error { get; private set; }

		public bool ErrorHandled { get; set; }
	}
}
