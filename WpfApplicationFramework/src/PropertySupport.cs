/*
 * Turns a lambda such as () => this.Title into the string "Title", so a property name can be
 * passed without a string literal. The single method checks the expression tree one level deep. It
 * takes the lambda body, requires it to be a member access, requires that member to be a property,
 * and requires the property's getter to be an instance method. At the first check that fails it
 * throws FrameworkException, with the specific cause as the inner exception.
 */
namespace WpfApplicationFramework  
{  
    using System;  
    using System.Linq.Expressions;  
    using System.Reflection;  
  
    /// <summary>  
    /// A non-generic helper class for property support.  
    /// </summary>  
    public static class PropertySupport  
    {  
        /// <summary>  
        /// Extracts a property name from the property expression.  
        /// </summary>  
        /// <typeparam name="T">The property type.</typeparam>  
        /// <param name="propExpression">The property expression.</param>  
        /// <returns>  
        /// A string that represents the extracted property name.  
        /// </returns>  
        /// <exception cref="FrameworkException">  
        /// If the argument is null, if the body of the lambda expression is  
        /// not a member access expression, if the target member access  
        /// expression does not access a property, or if the property is  
        /// static.  
        /// </exception>  
        public static string ExtractPropertyName<T>(  
            Expression<Func<T>> propExpression)  
        {  
            ArgumentNullException argNullExc = null;  
            if (propExpression == null)  
            {  
                // Each inner exception is built only to lend its message and to travel as the
                // inner exception of the FrameworkException that is actually thrown.
                argNullExc = new ArgumentNullException(  
                    "propExpression", "Argument is null.");  
                throw new FrameworkException(  
                    argNullExc.Message,  
                    MethodBase.GetCurrentMethod(),  
                    argNullExc);  
            }  
  
            // The body must be the member access itself; if T is object and the property is an
            // int, the compiler wraps the access in a Convert node, so this cast yields null and
            // the call fails.
            MemberExpression memberExpr = propExpression.Body as MemberExpression;  
            NotSupportedException notSupportedExc = null;  
            if (memberExpr == null)  
            {  
                notSupportedExc = new NotSupportedException(  
                    "The expression is not a member access expression.");  
                throw new FrameworkException(  
                    notSupportedExc.Message,  
                    MethodBase.GetCurrentMethod(),  
                    notSupportedExc);  
            }  
  
            // A field access such as () => this.count is also a MemberExpression, so this second
            // check is what rejects fields.
            PropertyInfo propInfo = memberExpr.Member as PropertyInfo;  
            if (propInfo == null)  
            {  
                notSupportedExc = new NotSupportedException(  
                    "The member access expression does not access a property.");  
                throw new FrameworkException(  
                    notSupportedExc.Message,  
                    MethodBase.GetCurrentMethod(),  
                    notSupportedExc);  
            }  
  
            // Passing true finds the getter even when it is non-public, so private or protected
            // getters pass; only whether the getter is static decides here.
            MethodInfo getMethod = propInfo.GetGetMethod(true);  
            if (getMethod.IsStatic)  
            {  
                notSupportedExc = new NotSupportedException(  
                    "The referenced property is a static property.");  
                throw new FrameworkException(  
                    notSupportedExc.Message,  
                    MethodBase.GetCurrentMethod(),  
                    notSupportedExc);  
            }  
  
            // For a chain such as () => this.Owner.Name only the outermost member is read, so the
            // result is "Name".
            return memberExpr.Member.Name;  
        }  
    }  
}
