/*
 * Tells whether a property-changed notification is about the property an expression such as
 * () => this.Name names.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace WpfApplicationFramework
{
    public static class PropertyChangedEventArgsExtensions
    {
        public static bool IsEqual<T>(this PropertyChangedEventArgs e, Expression<Func<T>> propExpression)
        {
            return e.PropertyName == PropertySupport.ExtractPropertyName(propExpression);
        }
    }
}
