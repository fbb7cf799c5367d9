/*
 * Queues command and parameter pairs and posts each to the default dispatcher with BeginInvoke, so
 * commands run later on that dispatcher's thread; CanExecute is checked only when the posted item
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

using WpfApplicationFramework;
using WpfApplicationFramework.Helper;

namespace WhiteBoard.View
{
	/// <summary>
	/// コマンド実行遅延処理クラス
	/// </summary>
	public class DynamicCommandManager : NotificationObject
	{
		public DynamicCommandManager()
			: base(DispatcherHelper.GetDefaultDispatcher())
		{
			CommandSets = new Queue<CommandSet>();
		}
		private Queue<CommandSet> CommandSets { get; set; }
		/// <summary>
		/// Static, so one lock guards the queues of every instance.
		/// </summary>
		private static object _lock = new object();
		public void Execute(ICommand command, object parameter)
		{
			lock (_lock)
			{
				this.CommandSets.Enqueue(new CommandSet(command, parameter));
			}
			this.Execute();
		}
		private void Execute()
		{
			while (1 <= CommandSets.Count)
			{
				CommandSet command = null;
				lock (_lock)
				{
					// Rechecked under the lock because another caller may have emptied the queue
					// since the while test.
					if (this.CommandSets.Count == 0)
					{
						break;
					}
					command = this.CommandSets.Dequeue();
				}
				this.Dispatcher.BeginInvoke(new Action(() =>
				{
					if (command.Command.CanExecute(command.Parameters))
					{
						command.Command.Execute(command.Parameters);
					}
				}));
			}
		}
	}
}
