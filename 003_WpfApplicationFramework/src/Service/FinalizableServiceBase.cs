/*
 * Gives services a finalizer that runs Dispose(false) when the garbage collector finalizes them.
 */
namespace WpfApplicationFramework.Service
{
    public abstract class FinalizableServiceBase : ServiceBase
    {
        public FinalizableServiceBase()
        {
        }

        ~FinalizableServiceBase()
        {
            Dispose(false);
        }
    }
}
