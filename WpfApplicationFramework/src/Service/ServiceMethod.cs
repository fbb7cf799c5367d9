/*
 * A method of a service, kept by ServiceMethodCollection under its name (the method's own name
 * unless another is given).
 */
using System;
using System.Reflection;

namespace WpfApplicationFramework.Service
{
	public class ServiceMethod
	{
		readonly MethodInfo _methodInfo;

		internal ServiceMethod( IService owner, MethodInfo methodInfo )
			: this( owner, methodInfo, null )
		{
		}

		internal ServiceMethod( IService owner, MethodInfo methodInfo, string name )
		{
			Owner = owner;
			Name = string.IsNullOrEmpty( name ) ? methodInfo.Name : name;
			ActualName = methodInfo.Name;
			_methodInfo = methodInfo;
		}

		public IService Owner { get; private set; }

		public string Name { get; private set; }

		public string ActualName { get; private set; }

		public object Invoke( params object[] parameters )
		{
			return _methodInfo.Invoke( Owner, parameters );
		}
	}
}
