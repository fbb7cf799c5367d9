/*
 * The framework's service locator contract. Inside WpfApplicationFramework.Service it stands in
 * place of System.IServiceProvider: services are found by interface type, by the name given in
 * their ServiceAttribute, or by both, in the assemblies under SearchPaths that match SearchPattern.
 */
using System;

namespace WpfApplicationFramework.Service
{
    public interface IServiceProvider
    {
        /// <summary>Folders searched for service assemblies.</summary>
        PathCollection SearchPaths { get; }

        /// <summary>File patterns of service assemblies, separated by ';'.</summary>
        string SearchPattern { get; set; }

        IService GetService(Type type);

        IService GetService(string name);

        IService GetService(Type type, string name);

        T GetService<T>(Type type) where T : class;

        T GetService<T>(string name) where T : class;

        T GetService<T>(Type type, string name) where T : class;
    }
}
