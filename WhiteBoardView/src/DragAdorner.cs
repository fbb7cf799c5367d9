/*
 * Adorner that draws the given content through a DataTemplate in a ContentPresenter and moves it
 * by a translation, to show a dragged item over the adorned element. Position takes a pointer
 * point and stores it as an offset, so that InitialPosition of the content (its center by default)
 * lands under that point. Setting Position asks the parent AdornerLayer to update, which re-reads
 * GetDesiredTransform.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
namespace WhiteBoard.View
{
    class DragAdorner : Adorner
    {
        private ContentPresenter _presenter;
        private Point _position;
        private Point _initPos;

        /// <summary>
        /// Uses the adorned element's DesiredSize and full opacity.
        /// </summary>
        public DragAdorner(UIElement adornedElement, object content, DataTemplate dataTemplate)
            : this(adornedElement, content, dataTemplate, adornedElement.DesiredSize, 1)
        {

        }
        public DragAdorner(UIElement adornedElement, object content, DataTemplate dataTemplate, Size size, double opacity)
            : base(adornedElement)
        {
            _presenter = new ContentPresenter()
            {
                Width = size.Width,
                Height = size.Height,
                Content = content,
                ContentTemplate = dataTemplate,
                Opacity = opacity,
            };
            // The default anchor is the presenter's center; it has to be computed after the size
            // is set because it reads Width and Height.
            _initPos = new Point(_presenter.Width / 2, _presenter.Height / 2);
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }
        protected override Visual GetVisualChild(int index)
        {
            return _presenter;
        }
        protected override Size MeasureOverride(Size constraint)
        {
            _presenter.Measure(constraint);
            return _presenter.DesiredSize;
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            _presenter.Arrange(new Rect(finalSize));
            return finalSize;
        }

        /// <summary>
        /// The stored offset is added after the transform the base adorner would use.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            return new GeneralTransformGroup()
            {
                Children =
                {
                    base.GetDesiredTransform(transform),
                    new TranslateTransform(_position.X, _position.Y)
                }
            };
        }

        public object Content
        {
            get { return _presenter.Content; }
        }

        public Point InitialPosition
        {
            get { return _initPos; }
            set { _initPos = value; }
        }

        public Point Position
        {
            get { return _position; }
            set
            {
                // For example, a 100 by 40 presenter has InitialPosition 50,20; setting Position
                // to 200,100 stores 150,80, and reading Position then returns that offset rather
                // than 200,100.
                Point offset = new Point(value.X - _initPos.X, value.Y - _initPos.Y);
                // An unchanged offset skips the layer update.
                if (_position != offset)
                {
                    _position = offset;
                    AdornerLayer adornerLayer = Parent as AdornerLayer;
                    if (adornerLayer != null)
                        adornerLayer.Update(base.AdornedElement);
                }
            }
        }

        /// <summary>
        /// Combines the stored offset with the measured size, so the result is meaningful only
        /// after a measure pass.
        /// </summary>
        public Rect Bounds
        {
            get { return new Rect(_position, _presenter.DesiredSize); }
        }
    }
}
