/*
 * Static entry point that queues a command and its parameter for deferred execution, creating one
 * shared DynamicCommandManager on first use.
 */
using System.Windows.Input;
using WhiteBoard.View.DrawingObject;
using System.Windows;

namespace WhiteBoard.View
{
	/// <summary>
	/// コマンド実行遅延処理クラス
	/// </summary>
	public static class CommandManager
	{
		private static DynamicCommandManager DynamicManager { get; set; }

		public static void Execute(ICommand command, object parameters)
		{
			if (DynamicManager == null)
			{
				DynamicManager = new DynamicCommandManager();
			}
			DynamicManager.Execute(command, parameters);
		}
	}
}
