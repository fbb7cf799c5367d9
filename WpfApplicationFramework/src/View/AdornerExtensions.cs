/*
 * Extension methods that put an adorner into its adorner layer, take it out, or refresh it; each
 * does nothing when no layer is found.
 */
using System.Windows.Documents;
using System.Windows.Media;

namespace WpfApplicationFramework.View
{
    public static class AdornerExtensions
    {
        /// <summary>
        /// Uses the layer above the adorned element; GetAdornerLayer returns null when there is no
        /// AdornerDecorator above it, and the adorner is then not shown.
        /// </summary>
        public static void AddToLayer( this Adorner adorner )
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(
                adorner.AdornedElement );
            if ( layer != null )
            {
                layer.Add( adorner );
            }
        }

        public static void AddToLayer( this Adorner adorner, Visual visual )
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer( visual );
            if ( layer != null )
            {
                layer.Add( adorner );
            }
        }

        public static void RemoveFromLayer( this Adorner adorner )
        {
            // The layer is taken from Parent, so this acts only on an adorner that has already
            // been added.
            AdornerLayer layer = adorner.Parent as AdornerLayer;
            if ( layer != null )
            {
                layer.Remove( adorner );
            }
        }

        public static void UpdateLayer( this Adorner adorner )
        {
            AdornerLayer layer = adorner.Parent as AdornerLayer;
            if ( layer != null )
            {
                // Updates all adorners of the adorned element, not just this one.
                layer.Update( adorner.AdornedElement );
            }
        }
    }
}
