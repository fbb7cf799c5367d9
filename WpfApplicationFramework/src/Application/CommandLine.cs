/*
 * The command-line arguments an ApplicationBase hands to its OnStartup.
 */
namespace WpfApplicationFramework.Application
{
	public class CommandLine
	{
		public CommandLine(string[] args)
		{
			this.Args = args ?? new string[0];
		}

		/// <summary>The arguments, in the order given.</summary>
		public string[] Args { get; private set; }
	}
}
