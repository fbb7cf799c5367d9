/*
 * Print service registered under its full type name through ServiceAttribute; it adds nothing
 * beyond ServiceBase, and disposal only forwards to the base.
 */
using WpfApplicationFramework.Service;

namespace WhiteBoard.Model.Service
{
    [ServiceAttribute("WhiteBoard.Model.Service.PagePrintService")]
    class PagePrintService : ServiceBase, IPagePrintService
    {
        public PagePrintService()
            : base()
        {
        }

        protected override void OnDisposeManagedResource()
        {
            base.OnDisposeManagedResource();
        }
    }

}
