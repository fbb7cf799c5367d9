/*
 * Chooses the template for thumbnail items by screen orientation, looking up
 * ThumbnailItemTemplateH or ThumbnailItemTemplateV from the container's resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace WhiteBoard.View
{
    /// <summary>
    /// 画面の向きに応じてサムネイル項目のテンプレートを選択する
    /// </summary>
    class PageThumbnailItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is PageThumbnailItemViewModel)
            {
                var element = container as FrameworkElement;
                // Without a FrameworkElement container there is nowhere to look up resources, so
                // null is returned.
                if (element == null) return null;

                string templateKey;
                if (SystemInformation.ScreenOrientation.IsHorizontal())
                {
                    templateKey = "ThumbnailItemTemplateH";
                }
                else
                {
                    templateKey = "ThumbnailItemTemplateV";
                }

                // FindResource searches upward from the container and throws if the key is not
                // found.
                return element.FindResource(templateKey) as DataTemplate;
            }

            // Items of any other type get the base selector's result.
            return base.SelectTemplate(item, container);
        }
    }
}
