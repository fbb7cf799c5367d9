/*
 * Gives a service a finalizer that calls Dispose(false) when it is collected without being
 * disposed.
 */
namespace WpfApplicationFramework.Service
{
	public abstract class FinalizableServiceBase : ServiceBase
	{
		public FinalizableServiceBase() {}
		~FinalizableServiceBase()
		{
			this.Dispose(false);
		}
	}
}
