/*
 * Reads and writes one property of a target object.
 */
namespace WpfApplicationFramework
{
    public interface IPropertyAccessor
    {
        bool HasGetAccessor { get; }

        bool HasSetAccessor { get; }

        object GetValue(object target);

        void SetValue(object target, object value);
    }
}
