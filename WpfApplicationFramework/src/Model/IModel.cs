/*
 * A model: kept in the application service's ModelCollection under its Name.
 */
namespace WpfApplicationFramework.Model
{
    public interface IModel
    {
        string Name { get; }
    }
}
