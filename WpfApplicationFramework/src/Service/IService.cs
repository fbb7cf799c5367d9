/*
 * Marks a service interface. ServiceProvider registers a [Service] class under every interface it
 * implements that is IService or derives from it.
 */
namespace WpfApplicationFramework.Service
{
    public interface IService
    {
    }
}
