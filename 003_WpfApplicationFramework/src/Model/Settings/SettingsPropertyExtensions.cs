/*
 * Compares a settings property's ID with the ID derived from a property named by a lambda
 * expression.
 */
using System;
using System.Linq.Expressions;

namespace WpfApplicationFramework.Model.Settings
{
    public static class SettingsPropertyExtensions
    {
        public static bool IsEqualsID<T>( this SettingsProperty prop, Expression<Func<T>> propExpression )
        {
            // The helper derives the ID from the expression.
            var specifiedPropID = SettingsPropertyHelper.GetPropertyID<T>( propExpression );
            return prop.ID == specifiedPropID;
        }
    }
}
