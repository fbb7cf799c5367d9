/*
 * A view: kept in the application service's ViewCollection under its ViewName.
 */
using System;

namespace WpfApplicationFramework.View
{
    public interface IView
    {
        string ViewName { get; }

        IntPtr GetWindowHandle();
    }
}
