using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;

namespace WpfApplicationFramework.View
{
    /// <summary>
    /// Represents an adorner to show information on <see cref="Canvas"/> controls.
    /// </summary>
    public class BalloonAdorner : Adorner
    {
        private VisualCollection _visuals;
        private BalloonDecorator _balloon;
        private Point _position;

        /// <summary>
        /// Initializes the <see cref="BalloonAdorner"/> class.
        /// </summary>
        /// <param name="adornedElement">The target element to balloon for.</param>
        /// <param name="content">The content of a ballon.</param>
        public BalloonAdorner(UIElement adornedElement, object content)
            : this(adornedElement, content, null, 1d)
        { }

        /// <summary>
        /// Initializes the <see cref="BalloonAdorner"/> class.
        /// </summary>
        /// <param name="adornedElement">The target element to balloon for.</param>
        /// <param name="content">The content of a ballon.</param>
        /// <param name="dataTemplate">The data template of a ballon.</param>
        public BalloonAdorner(UIElement adornedElement, object content, DataTemplate dataTemplate)
            : this(adornedElement, content, dataTemplate, 1d)
        { }

        /// <summary>
        /// Initializes the <see cref="BalloonAdorner"/> class.
        /// </summary>
        /// <param name="adornedElement">The target element to balloon for.</param>
        /// <param name="content">The content of a ballon.</param>
        /// <param name="dataTemplate">The data template of a ballon.</param>
        /// <param name="opacity">The opacity of a ballon.</param>
        public BalloonAdorner(UIElement adornedElement, object content, DataTemplate dataTemplate, double opacity)
            : base(adornedElement)
        {
            _visuals = new VisualCollection(this);
            _balloon = new BalloonDecorator();
            _balloon.Opacity = opacity;
            _balloon.Child = new ContentPresenter()
            {
                Content = content,
                ContentTemplate = dataTemplate
            };

            _visuals.Add(_balloon);
        }

        /// <summary>
        /// Gets the number of visual child elements within this element.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return _visuals.Count;
            }
        }

        /// <summary>
        /// Overrides Visual.GetVisualChild and returns a child at the specified index from a collection of child elements.
        /// </summary>
        /// <param name="index">The zero-based index of the requested child element in the collection.</param>
        /// <returns>The requested child element.</returns>
        protected override Visual GetVisualChild(int index)
        {
            return _visuals[index];
        }

        /// <summary>
        /// Implements any custom measuring behavior for the adorner.
        /// </summary>
        /// <param name="constraint">A size to constrain the adorner to.</param>
        /// <returns>A Size object representing the amount of layout space needed by the adorner.</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            _balloon.Measure(constraint);
            return _balloon.DesiredSize;
        }

        /// <summary>
        /// Determines the size of the control.
        /// </summary>
        /// <param name="finalSize">The final area to arrange.</param>
        /// <returns>The arranged size.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            _balloon.Arrange(new Rect(finalSize));
            return finalSize;
        }

        /// <summary>
        /// Returns a Transform for the adorner, if one is specified.
        /// </summary>
        /// <param name="transform">If non-null, the base transform that is currently being applied to this adorner.</param>
        /// <returns>A transform to apply to the adorner.</returns>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            return new GeneralTransformGroup()
            {
                Children =
                { 
                    base.GetDesiredTransform(transform), new TranslateTransform(_position.X, _position.Y)
                }
            };
        }

        /// <summary>
        /// Gets the content.
        /// </summary>
        public object Content
        {
            get { return ((ContentPresenter)_balloon.Child).Content; }
        }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        public Point Position
        {
            get { return _position; }
            set
            {
                if (_position != value)
                {
                    _position = value;
                    
                    AdornerLayer adornerLayer = Parent as AdornerLayer;
                    if (adornerLayer != null)
                        adornerLayer.Update(AdornedElement);
                }
            }
        }

        /// <summary>
        /// Gets the bounds rectangle.
        /// </summary>
        public Rect Bounds
        {
            get
            {
                return new Rect(_position, ((ContentPresenter)_balloon.Child).DesiredSize);
            }
        }
    }
}
