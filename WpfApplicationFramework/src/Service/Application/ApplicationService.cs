/*
 * The application service of the framework: registered through ServiceEntry below, so that
 * ServiceProvider.Default.GetService<IApplicationService>() hands every caller the one instance.
 */
using WpfApplicationFramework.Model;
using WpfApplicationFramework.Service;
using WpfApplicationFramework.Service.Application;

[assembly: ServiceEntry(typeof(ApplicationService))]

namespace WpfApplicationFramework.Service.Application
{
    [Service("WpfApplicationFramework.Service.Application.ApplicationService", Singleton = true)]
    internal sealed class ApplicationService : ServiceBase, IApplicationService
    {
        readonly ModelCollection _models = new ModelCollection();
        readonly ViewModelCollection _viewModels = new ViewModelCollection();
        readonly ViewCollection _views = new ViewCollection();
        readonly ResourceDictionary _resourceDictionary = new ResourceDictionary();

        public ModelCollection Models
        {
            get { return _models; }
        }

        public ViewModelCollection ViewModels
        {
            get { return _viewModels; }
        }

        public ViewCollection Views
        {
            get { return _views; }
        }

        public IResourceDictionary ResourceDictionary
        {
            get { return _resourceDictionary; }
        }
    }
}
