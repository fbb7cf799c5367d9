/*
 * Pairs a command with the parameter it will later be run with, as one item in the
 * DynamicCommandManager queue.
 */
using System.Windows.Input;

namespace WhiteBoard.View
{
	/// <summary>
	/// コマンド実行者・パラメータセットクラス
	/// </summary>
	internal class CommandSet
	{
		internal CommandSet(ICommand command, object parameters)
		{
			Command = command;
			Parameters = parameters;
		}
		internal ICommand Command { get; set; }
		internal object Parameters { get; set; }
	}
}
