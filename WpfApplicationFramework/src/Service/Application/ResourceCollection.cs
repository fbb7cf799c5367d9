/*
 * The resources of a resource package (ResourceDictionaryHelper.GetResources): each property
 * marked with ResourceAttribute, kept under its resource name.
 */
using System.Collections.Generic;
using System.Reflection;

namespace WpfApplicationFramework.Service.Application
{
    public sealed class ResourceCollection : IEnumerable<Resource>
    {
        readonly List<Resource> _resources = new List<Resource>();

        public int Count
        {
            get { return _resources.Count; }
        }

        public void Add(Resource resource)
        {
            _resources.Add(resource);
        }

        public IEnumerator<Resource> GetEnumerator()
        {
            return _resources.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A resource of a package: its name and the static property that reads it.
    /// </summary>
    public sealed class Resource
    {
        public Resource(string name, PropertyInfo propInfo)
        {
            Name = name;
            PropertyInfo = propInfo;
        }

        public string Name { get; private set; }

        public PropertyInfo PropertyInfo { get; private set; }
    }
}
