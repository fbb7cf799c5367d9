/*
 * The application service: the registry of the program's models, view models and views, and the
 * resource dictionary the program's strings, images and XAML come from.
 */
using WpfApplicationFramework.Model;

namespace WpfApplicationFramework.Service.Application
{
    public interface IApplicationService : IService
    {
        ModelCollection Models { get; }

        ViewModelCollection ViewModels { get; }

        ViewCollection Views { get; }

        IResourceDictionary ResourceDictionary { get; }
    }
}
