using WpfApplicationFramework.Service;

namespace WhiteBoard.Model.Service
{
    /// <summary>
    /// ページ印刷サービスのインターフェース
    /// </summary>
    public interface IPagePrintService : IService
    {
    }
}
