/*
 * Finds service implementations in assembly files and creates them by reflection. A lookup gathers
 * candidate files (this assembly first, then each file matching a ';'-separated pattern in each
 * existing search directory) and asks them in order until one yields a service. Each file's
 * ServiceEntryAttribute list is read once into an AssemblyInfo cached per path and indexed by
 * interface full name and by service name. Constructor arguments come from
 * DependencyServiceAttribute entries resolved recursively through the same lookup. Singleton
 * instances live in a static table keyed by implementation type full name, so every provider
 * shares them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace WpfApplicationFramework.Service
{
    public class ServiceProvider : IServiceProvider
    {
        #region Private Members

        private static IServiceProvider _provider = null;
        /// <summary>
        /// One static lock serializes lookups, Default and singleton registration across all
        /// instances; Monitor locks are reentrant, so the recursive dependency lookup and
        /// RegisterService can take it again on the same thread.
        /// </summary>
        private static object _lock = new object();

        /// <summary>
        /// Directories are scanned top level only; the constructor adds a "Service" folder beside
        /// this assembly.
        /// </summary>
        private readonly PathCollection _searchPaths = new PathCollection();
        /// <summary>
        /// Split on ';' at each lookup and empty entries are skipped, so "*.dll;*.exe" scans both
        /// kinds and a new value applies to the next GetService call.
        /// </summary>
        private string _searchPattern = "*.dll"; // others; *.exe;
        /// <summary>
        /// Static, so singletons are shared by every provider; two entries naming the same
        /// implementation class get one instance.
        /// </summary>
        private static Dictionary<string, IService> _singletonServices = new Dictionary<string, IService>();

        /// <summary>
        /// Per-instance cache keyed by the path string from the scan; if reading an assembly
        /// throws, nothing is cached and the file is tried again on the next lookup.
        /// </summary>
        private Dictionary<string, AssemblyInfo> _asmDict = new Dictionary<string, AssemblyInfo>();

        #endregion

        #region Constructors

        /// <summary>
        /// Private, so instances come only from Default or CreateServiceProvider.
        /// </summary>
        private ServiceProvider()
        {
            // Default search path.
            _searchPaths.Add(Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "Service"));
        }

        #endregion
        #region Public Methods & Properties

        public PathCollection SearchPaths 
        {
            get { return _searchPaths; }
        }

        public string SearchPattern
        {
            get
            {
                return _searchPattern;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    var e = new ArgumentException("Search pattern is invalid.");
                    throw new ServiceException(e.Message, MethodBase.GetCurrentMethod(), e);
                }
                _searchPattern = value;
            }
        }

        public IService GetService(Type type)
        {
            return GetService(type, null);
        }

        public IService GetService(string name)
        {
            return GetService(null, name);
        }

        /// <summary>
        /// With type null a usable name is required, else an ArgumentException wrapped in
        /// ServiceException is thrown; with a type given, the name only narrows the match. Returns
        /// null when no candidate file yields a service.
        /// </summary>
        public IService GetService(Type type, string name)
        {
            if (type == null)
            {
                if (name == null || name.IsNullOrWhiteSpace())
                {
                    var e = new ArgumentException("Invalid argument.");
                    throw new ServiceException(e.Message, MethodBase.GetCurrentMethod(), e);
                }
            }

            lock (_lock)
            {
                List<string> asmList = new List<string>();

                string[] searchPatterns = _searchPattern.Split(';');

                // This assembly's own file is searched before any plugin folder, so its services
                // win over others registered for the same interface.
                asmList.Insert(0, this.GetType().Assembly.Location); // this.bin
                foreach (string searchPath in _searchPaths)
                {
                    if (Directory.Exists(searchPath))
                    {
                        foreach (string searchPattern in searchPatterns)
                        {
                            if (!string.IsNullOrEmpty(searchPattern))
                            {
                                string[] filePathes = Directory.GetFiles(searchPath, searchPattern, SearchOption.TopDirectoryOnly);
                                asmList.AddRange(filePathes);   
                            }
                        }
                    }
                }

                // Find service.
                foreach (var asmPath in asmList)
                {
                    // Any failure inside one file, such as a load error, missing type or missing
                    // constructor, skips that file, so errors show only as a null result.
                    try
                    {
                        var service = GetService(asmPath, type, name);
                        if (service != null)
                            return service;
                    }
                    catch (FrameworkException)
                    {
                        continue; // ignore it.
                    }
                    catch (Exception)
                    {
                        // assembly loading failed. ignore it.
                        continue;
                    }
                }


                return null; // Not found.
            }
        }

        public T GetService<T>(Type type) where T : class
        {
            return GetService(type, null) as T;
        }

        public T GetService<T>(string name) where T : class
        {
            return GetService(null, name) as T;
        }

        public T GetService<T>(Type type, string name) where T : class
        {
            return GetService(type, name) as T;
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Resolves inside one file: picks a ServiceInfo, returns a stored singleton if present,
        /// otherwise loads the type, resolves dependencies and invokes a matching constructor.
        /// </summary>
        private IService GetService(string assemblyFile, Type type, string name)
        {
            AssemblyInfo asmInfo = null;
            if (_asmDict.ContainsKey(assemblyFile) == false)
            {
                asmInfo = GetAssemblyInfo(assemblyFile);
                _asmDict.Add(assemblyFile, asmInfo);
            }
            else
            {
                asmInfo = _asmDict[assemblyFile];
            }

            ServiceInfo srvInfo = null;
            IList<ServiceInfo> srvInfoList;
            if (type != null)
            {
                // Matches by interface full name, since GetAssemblyInfo registers entries only
                // under interfaces.
                srvInfoList = asmInfo.GetServiceInfoListByType(type);
                if (srvInfoList == null || srvInfoList.Count == 0)
                {
                    return null;
                }

                // The name comparison is case-sensitive; when no entry matches, srvInfo stays null
                // and the method returns null. Without a name, the first entry registered for that
                // interface is used.
                if (!string.IsNullOrEmpty(name)) {
                    for (int i = 0; i < srvInfoList.Count; i++)
                    {
                        if (string.Compare(srvInfoList[i].Name, name, false) == 0)
                        {
                            srvInfo = srvInfoList[i];
                            break;
                        }
                    }
                }
                else {
                    // first item.
                    srvInfo = srvInfoList[0];
                }
            }
            else
            {
                // Name-only lookup takes the first entry under that name, whatever its interface;
                // entries sharing a name from one class all point at the same implementation.
                srvInfoList = asmInfo.GetServiceInfoListByName(name);
                if (srvInfoList == null || srvInfoList.Count == 0)
                {
                    return null;
                }

                // first item.
                 srvInfo = srvInfoList[0];

            }

            if (srvInfo == null)
            {
                return null;
            }

            // Check singleton service.
            IService srv = null;
            // The singleton table is checked before any loading or construction, so a stored
            // instance is returned unchanged.
            if (srvInfo.IsSingleton)
            {
                if (_singletonServices.TryGetValue(srvInfo.ImplementTypeName, out srv))
                    return srv;
            }

            // GetAssemblyInfo already sets Assembly; this reloads from FileName only if it was
            // cleared.
            if (asmInfo.Assembly == null)
            {
                asmInfo.Assembly = Assembly.LoadFrom(asmInfo.FileName);
            }

            // throwOnError is true, so a missing type throws and the scan loop moves on to the
            // next file.
            var serviceType = asmInfo.Assembly.GetType(srvInfo.ImplementTypeName, true);

            // create service instance.
            var argumentTypes = new List<Type>();
            var params1 = new List<object>();

            // Each dependency is looked up through the full public search; the argument type is
            // the found instance's concrete type, or the declared ServiceType when the lookup
            // returns null, in which case null is passed.
            var attributes = serviceType.GetCustomAttributes(typeof(DependencyServiceAttribute), false);
            if (attributes != null)
            {
                if (attributes.Length == 1)
                {
                    var srvAttribute = (DependencyServiceAttribute)attributes[0];
                    var srv1 = GetService(srvAttribute.ServiceType, srvAttribute.ServiceName);
                    argumentTypes.Add(srv1 == null ? srvAttribute.ServiceType : srv1.GetType());
                    params1.Add(srv1);
                }
                else if(attributes.Length >= 2)
                {
                    // Several dependencies are sorted by Order ascending so argument order does
                    // not depend on the order reflection returns attributes; with Orders 2 and 1,
                    // the Order 1 service becomes the first constructor argument.
                    var srvAttributeList = new List<DependencyServiceAttribute>(attributes.Length); 
                    foreach (DependencyServiceAttribute att in attributes)
                    {
                        srvAttributeList.Add(att);
                    }

                    // sort.
                    srvAttributeList.Sort((x, y) => { return x.Order - y.Order; });

                    IService srv1;
                    foreach (DependencyServiceAttribute srvAttribute in srvAttributeList)
                    {
                        srv1 = GetService(srvAttribute.ServiceType, srvAttribute.ServiceName);
                        argumentTypes.Add(srv1 == null ? srvAttribute.ServiceType : srv1.GetType());
                        params1.Add(srv1);
                    }
                }
            }

            // Public and non-public instance constructors are considered; with no dependency
            // attributes the type list is empty and the parameterless constructor is chosen. If
            // none matches, the exception from invoking it is caught by the scan loop.
            var constructorInfo = serviceType.GetConstructor(
                    System.Reflection.BindingFlags.Public
                    | System.Reflection.BindingFlags.NonPublic
                    | System.Reflection.BindingFlags.Instance,
                    null, // binder.
                    argumentTypes.ToArray(), // types = empty. default constructor.
                    null);

            // Yields null when the created object is not an IService.
            var obj = constructorInfo.Invoke(params1.ToArray()) as IService;

            // Only non-null singletons are stored; a duplicate registration is refused, so the
            // first stored instance stays.
            if (obj != null && srvInfo.IsSingleton)
            {
                RegisterService(serviceType, obj);
            }

            return obj;
        }

        /// <summary>
        /// Each ServiceEntryAttribute names a type; only types carrying exactly one
        /// ServiceAttribute are used, and one ServiceInfo is added per implemented interface that
        /// is IService or derives from it. A class implementing ITest, where ITest derives from
        /// IService, yields two entries, one per interface, with the same name and implementation.
        /// </summary>
        private AssemblyInfo GetAssemblyInfo(string assemblyFile)
        {
            // load the assembly.
            System.Reflection.Assembly asm = System.Reflection.Assembly.LoadFrom(assemblyFile);

            var asmInfo = new AssemblyInfo()
            {
                FileName = asm.Location,
                Assembly = asm,
            };

            // serach service list in assembly.
            object[] serviceEntries = asm.GetCustomAttributes(typeof(ServiceEntryAttribute), false);
            if (serviceEntries != null && serviceEntries.Length > 0)
            {
                foreach (ServiceEntryAttribute srvEntry in serviceEntries)
                {
                    object[] attribs = srvEntry.Type.GetCustomAttributes(typeof(ServiceAttribute), false);
                    if (attribs != null && attribs.Length == 1)
                    {
                        var sa = (ServiceAttribute)attribs[0];
                        var interfaces = srvEntry.Type.GetInterfaces();
                        foreach (var typeEntry in interfaces)
                        {
                            // IService ... XEngine, ITest.
                            if (typeEntry == typeof(IService)
                                || typeof(IService).IsAssignableFrom(typeEntry))
                            {

                            }
                            else
                                continue;

                            asmInfo.AddServiceInfo(new ServiceInfo()
                            {
                                Name = sa.Name,
                                InterfaceTypeName = typeEntry.FullName,
                                ImplementTypeName = srvEntry.Type.FullName,
                                IsSingleton = sa.Singleton,
                            });
                        }
                    }
                }
            }

            return asmInfo;
        }

        /// <summary>
        /// Returns false and keeps the earlier instance when the implementation's full name is
        /// already present.
        /// </summary>
        internal static bool RegisterService(Type srvImplType, IService service)
        {
            lock (_lock)
            {
                if (_singletonServices.ContainsKey(srvImplType.FullName))
                {
                    // already existed.
                    return false;
                }
                _singletonServices.Add(srvImplType.FullName, service);
                return true;
            }
        }

        /// <summary>
        /// After removal the next lookup creates and stores a fresh instance.
        /// </summary>
        internal static bool UnregisterService(Type srvImplType)
        {
            lock (_lock)
            {
                if (_singletonServices.Remove(srvImplType.FullName))
                    return true;
                return false;
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Two indexes over the same ServiceInfo objects; lists keep insertion order, which decides
        /// the "first item" picks.
        /// </summary>
        private class AssemblyInfo
        {
            private Dictionary<string, IList<ServiceInfo>> _srvDictByTypeName = new Dictionary<string, IList<ServiceInfo>>();
            private Dictionary<string, IList<ServiceInfo>> _srvDictByName = new Dictionary<string, IList<ServiceInfo>>();

            public string FileName { get; set; }
            public Assembly Assembly { get; set; }

            /// <summary>
            /// Name and InterfaceTypeName are dictionary keys, so a null Name makes this throw.
            /// </summary>
            public void AddServiceInfo(ServiceInfo srvInfo)
            {
                IList<ServiceInfo> lst;
                if (_srvDictByTypeName.TryGetValue(srvInfo.InterfaceTypeName, out lst))
                {
                    lst.Add(srvInfo);
                }
                else
                {
                    lst = new List<ServiceInfo>();
                    lst.Add(srvInfo);
                    _srvDictByTypeName.Add(srvInfo.InterfaceTypeName, lst);
                }

                if (_srvDictByName.TryGetValue(srvInfo.Name, out lst))
                {
                    lst.Add(srvInfo);
                }
                else
                {
                    lst = new List<ServiceInfo>();
                    lst.Add(srvInfo);
                    _srvDictByName.Add(srvInfo.Name, lst);
                }
            }

            public IList<ServiceInfo> GetServiceInfoListByType(Type type)
            {
                IList<ServiceInfo> lst;
                if (!_srvDictByTypeName.TryGetValue(type.FullName, out lst))
                {
                    return null;
                }

                return lst;
            }

            public IList<ServiceInfo> GetServiceInfoListByName(string name)
            {
                IList<ServiceInfo> lst;
                if (!_srvDictByName.TryGetValue(name, out lst))
                {
                    return null;
                }

                return lst;
            }
        }

        private class ServiceInfo
        {
            public string Name { get; set; }
            public string InterfaceTypeName { get; set; }
            public string ImplementTypeName { get; set; }
            public bool IsSingleton { get; set; }
        }

        #endregion

        // Create instance - ServiceProvider, IServieProvider.
        #region Static method

        public static IServiceProvider Default
        {
            get
            {
                // Created on first access under the lock; later calls return the same instance.
                lock (_lock)
                {
                    if (_provider == null)
                    {
                        _provider = new ServiceProvider();
                    }

                    return _provider;
                }
            }
        }


        /// <summary>
        /// Independent search paths and assembly cache, but the singleton table is still shared.
        /// </summary>
        public static IServiceProvider CreateServiceProvider()
        {
            return new ServiceProvider();
        }
        #endregion
    }

}
