/*
 * The commands of a view model (its ICommand properties marked with ViewModelPropertyAttribute),
 * keyed by name. This class is thread safe.
 */
using System.Collections.Generic;

namespace WpfApplicationFramework.View
{
	public sealed class ViewModelCommandCollection : IEnumerable<ViewModelCommand>
	{
		readonly Dictionary<string, ViewModelCommand> _commands = new Dictionary<string, ViewModelCommand>();

		internal ViewModelCommandCollection(IViewModel owner)
		{
			this.Owner = owner;
		}

		public IViewModel Owner { get; private set; }

		public int Count
		{
			get { lock (_commands) return _commands.Count; }
		}

		public ViewModelCommand this[string name]
		{
			get
			{
				lock (_commands)
				{
					ViewModelCommand command;
					_commands.TryGetValue(name, out command);
					return command;
				}
			}
		}

		internal void Add(ViewModelCommand command)
		{
			lock (_commands)
				_commands.Add(command.Name, command);
		}

		public bool Contains(string name)
		{
			lock (_commands)
				return _commands.ContainsKey(name);
		}

		public bool TryGet(string name, out ViewModelCommand command)
		{
			lock (_commands)
				return _commands.TryGetValue(name, out command);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ((IEnumerable<ViewModelCommand>)this).GetEnumerator();
		}

		IEnumerator<ViewModelCommand> IEnumerable<ViewModelCommand>.GetEnumerator()
		{
			lock (_commands)
				return new List<ViewModelCommand>(_commands.Values).GetEnumerator();
		}
	}
}
