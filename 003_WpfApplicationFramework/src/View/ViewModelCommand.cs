/*
 * Describes one command property of a view model: a display name, the real property name, and a
 * reflection accessor. The accessor reads the ICommand from the owning view model each time
 * Command is requested, with no caching.
 */
using System;
using System.Reflection;
using System.Windows.Input;

namespace WpfApplicationFramework.View
{
    public class ViewModelCommand
    {
        #region Fields

        private readonly IPropertyAccessor _accessor;

        #endregion

        #region Constructors

        internal ViewModelCommand(IViewModel owner, PropertyInfo propInfo)
            : this(owner, propInfo, null)
        {
        }

        internal ViewModelCommand(IViewModel owner, PropertyInfo propInfo, string name)
        {
            Owner = owner;
            // A null or empty name falls back to the property's own name, so Name and ActualName
            // differ only when an alias is given.
            Name = string.IsNullOrEmpty(name) ? propInfo.Name : name;
            ActualName = propInfo.Name;
            _accessor = PropertyAccessorFactory.CreateAccessor(propInfo);
        }

        #endregion

        #region Properties

        public IViewModel Owner
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        public string ActualName
        {
            get;
            private set;
        }

        public ICommand Command
        {
            get
            {
                lock (_accessor)
                {
                    // Throws NotSupportedException for a property without a getter; a value that
                    // is not an ICommand fails at the cast instead.
                    if (!_accessor.HasGetAccessor) throw new NotSupportedException("Get accessor is null.");

                    return (ICommand)_accessor.GetValue(Owner);
                }
            }
        }

        #endregion
    }
}
