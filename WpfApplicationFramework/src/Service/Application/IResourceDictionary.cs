/*
 * A dictionary of resources looked up by key. Source is the folder the resources are read from,
 * Namespace the key prefix the dictionary answers, LocaleID the locale of localized resources
 * (null: the current culture).
 */
namespace WpfApplicationFramework.Service.Application
{
    public interface IResourceDictionary
    {
        int Count { get; }

        object this[string key] { get; }

        string Source { get; set; }

        string Namespace { get; set; }

        string KeySuffix { get; set; }

        int? LocaleID { get; set; }

        IResourceDictionary[] InnerDictionaries { get; }

        bool Contains(string key);

        object GetResource(string key);

        T GetResource<T>(string key);

        bool TryGetResource(string key, out object res);

        bool TryGetResource<T>(string key, out T res);
    }
}
