/*
 * Gives the ID of a setting from an expression of its property, such as
 * () => SettingModel.UserProperties.General.DocumentDirectoryPath. The ID depends only on the
 * property: the names of the property's declaring class and of each class enclosing it, outermost
 * first, then the property name, joined by '.'. A class marked with SettingsPropertyPackageAttribute
 * contributes the package name instead of its own, so the same ID comes out whether the
 * expression starts at a static root or at an instance (() => this.DocumentDirectoryPath).
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace WpfApplicationFramework.Model.Settings
{
    public static class SettingsPropertyHelper
    {
        public static string GetPropertyID<T>(Expression<Func<T>> propExpression)
        {
            if (propExpression == null)
            {
                var ex = new ArgumentNullException("propExpression", "Argument is null.");
                throw new SettingsModelException(ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
            var body = propExpression.Body;
            // A value type read as object arrives wrapped in a conversion.
            var unary = body as UnaryExpression;
            if (unary != null && unary.NodeType == ExpressionType.Convert)
            {
                body = unary.Operand;
            }
            var member = body as MemberExpression;
            var propInfo = member != null ? member.Member as PropertyInfo : null;
            if (propInfo == null)
            {
                var ex = new NotSupportedException("The expression does not access a property.");
                throw new SettingsModelException(ex.Message, MethodBase.GetCurrentMethod(), ex);
            }

            var names = new List<string>();
            names.Add(propInfo.Name);
            for (var type = propInfo.DeclaringType; type != null; type = type.DeclaringType)
            {
                var attrs = type.GetCustomAttributes(typeof(SettingsPropertyPackageAttribute), false);
                if (attrs.Length > 0)
                {
                    names.Insert(0, ((SettingsPropertyPackageAttribute)attrs[0]).Name);
                }
                else if (type.DeclaringType == null)
                {
                    names.Insert(0, type.FullName);
                }
                else
                {
                    names.Insert(0, type.Name);
                }
            }
            return string.Join(".", names.ToArray());
        }
    }
}
