/*
 * Model base whose finalizer runs Dispose(false) and whose disposal path ends with an
 * unmanaged-resource hook.
 */
namespace WpfApplicationFramework.Model
{
    /// <summary>
    /// タイトル : ファイナライザを持つモデル基本クラス
    /// </summary>
    public abstract class FinalizableModelBase : ModelBase
    {

        public FinalizableModelBase()
        {
        }

        ~FinalizableModelBase()
        {
            this.Dispose(false);
        }

        protected sealed override void OnDispose(bool disposing)
        {
            base.OnDispose(disposing);

            this.OnDisposeUnmanagedResource();
        }

        /// <summary>
        /// Subclasses override this hook because OnDispose is sealed.
        /// </summary>
        protected virtual void OnDisposeUnmanagedResource() 
        {           
        }
    }
}
