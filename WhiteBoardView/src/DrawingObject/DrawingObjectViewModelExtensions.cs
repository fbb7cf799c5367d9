/*
 * Extension helpers for drawing-object view models. Flag tests on the object's State report
 * whether moving, resizing, rotating, erasing or editing is allowed. A property setter records an
 * undo entry in an edit-history group before it changes the value.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.View.EditHistory;
using WpfApplicationFramework;

namespace WhiteBoard.View.DrawingObject
{
    internal static class DrawingObjectViewModelExtensions
    {
        public static bool IsMoveEnabled(this DrawingObjectViewModel drawObj)
        {
            // An action is allowed when its Disable flag is clear; other bits in State do not
            // affect the result.
            return (drawObj.State & DrawingObjectState.DisableMove) == 0;
        }

        public static bool IsResizeEnabled(this DrawingObjectViewModel drawObj)
        {
            return (drawObj.State & DrawingObjectState.DisableResize) == 0;
        }

        public static bool IsRotateEnabled(this DrawingObjectViewModel drawObj)
        {
            return (drawObj.State & DrawingObjectState.DisableRotate) == 0;
        }

        public static bool IsEraseEnabled(this DrawingObjectViewModel drawObj)
        {
            return (drawObj.State & DrawingObjectState.DisableErase) == 0;
        }

        public static bool IsEditEnabled(this DrawingObjectViewModel drawObj)
        {
            return (drawObj.State & DrawingObjectState.DisableEdit) == 0;
        }

        /// <summary>
        /// オブジェクトのプロパティに対する編集履歴の生成、および値の設定を行います
        /// </summary>
        /// <typeparam name="T">値の型</typeparam>
        /// <param name="drawObj">図形オブジェクト</param>
        /// <param name="historyGroup">編集履歴を格納するグループオブジェクト</param>
        /// <param name="propExpression">対象とするプロパティの特定に使う式</param>
        /// <param name="newValue">設定する値</param>
        public static void SetProperty<T>(this DrawingObjectViewModel drawObj, EditHistoryGroup historyGroup,
                                          Expression<Func<T>> propExpression, T newValue)
        {
            // Only the property name is taken from the expression. The property is then looked up
            // by that name on drawObj's runtime type, public or not, so it must exist there.
            string propertyName = PropertySupport.ExtractPropertyName(propExpression);
            PropertyInfo propInfo = drawObj.GetType().GetProperty(propertyName,
                                                             BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // The old value is read before the set so that the history entry holds both values.
            // The entry is added even when newValue equals the old one.
            object oldValue = propInfo.GetValue(drawObj, null);
            historyGroup.Add(new ModifyPropertyEditHistoryEntry(drawObj, propertyName, oldValue, newValue));
            propInfo.SetValue(drawObj, newValue, null);
        }
    }
}
