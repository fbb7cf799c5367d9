/*
 * Services are found through ServiceProvider as App.Main sets it up: the folder of the program's
 * assemblies as search path and "WhiteBoard.*.dll" as pattern, each assembly listing its service
 * classes with [assembly: ServiceEntry]. This test assembly is such an assembly and lists the
 * service below.
 */
using System.IO;
using WpfApplicationFramework.Service;
using WpfApplicationFramework.Service.Application;
using Xunit;

[assembly: ServiceEntry(typeof(WhiteBoard.Tests.Framework.CounterService))]

namespace WhiteBoard.Tests.Framework
{
    public interface ICounterService : IService
    {
        int Next();
    }

    [Service(CounterService.NAME, Singleton = true)]
    public sealed class CounterService : ServiceBase, ICounterService
    {
        public const string NAME = "WhiteBoard.Tests.Framework.CounterService";

        int _count;

        public int Next()
        {
            return ++_count;
        }
    }

    public class ServiceProviderTests
    {
        static WpfApplicationFramework.Service.IServiceProvider CreateProvider()
        {
            var provider = ServiceProvider.CreateServiceProvider();
            provider.SearchPaths.Clear();
            provider.SearchPaths.Add(Path.GetDirectoryName(typeof(ServiceProviderTests).Assembly.Location));
            provider.SearchPattern = "WhiteBoard.*.dll";
            return provider;
        }

        [Fact]
        public void SingletonServiceIsFoundByNameAndByTypeAsOneInstance()
        {
            var provider = CreateProvider();

            var byName = provider.GetService<ICounterService>(CounterService.NAME);
            var byType = provider.GetService<ICounterService>(typeof(ICounterService));

            Assert.NotNull(byName);
            Assert.Same(byName, byType);
            Assert.Same(byName, provider.GetService<ICounterService>(typeof(ICounterService), CounterService.NAME));
            Assert.Null(provider.GetService<ICounterService>(typeof(ICounterService), "WhiteBoard.Tests.Framework.Other"));
            Assert.Null(provider.GetService("WhiteBoard.Tests.Framework.Missing"));
        }

        [Fact]
        public void ApplicationServiceIsFoundAsAppMainAsksForIt()
        {
            var provider = CreateProvider();

            var service = provider.GetService<IApplicationService>(typeof(IApplicationService));

            Assert.NotNull(service);
            Assert.Same(service, provider.GetService<IApplicationService>(typeof(IApplicationService)));
            Assert.NotNull(service.Models);
            Assert.NotNull(service.ResourceDictionary);
        }
    }
}
