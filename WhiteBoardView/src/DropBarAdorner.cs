/*
 * Adorner that draws a single Border and moves it by a translation, to mark a drop position over
 * the adorned element. The Border is either styled or built with an explicit size, thickness and
 * colors. Unlike the drag adorner, Position is used as the offset exactly as given, with no anchor
 * subtracted. A change asks the parent AdornerLayer to update so that GetDesiredTransform is read
 * again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace WhiteBoard.View
{
    class DropBarAdorner : Adorner
    {
        private ContentPresenter _presenter;
        private Point _position;

        public DropBarAdorner(UIElement adornedElement, Style borderStyle)
            : base(adornedElement)
        {
            // The border takes its size and look entirely from the style.
            Border border = new Border()
            {
                Style = borderStyle,
            };


            _presenter = new ContentPresenter() { Content = border };
        }
        public DropBarAdorner(UIElement adornedElement, Size size, double borderThickness, Color borderColor, Color backgroundColor)
            : base(adornedElement)
        {
            // Each call builds new solid brushes from the given colors.
            Border border = new Border()
            {
                Width = size.Width,
                Height = size.Height,
                BorderBrush = new SolidColorBrush(borderColor),
                BorderThickness = new Thickness(borderThickness),
                Background = new SolidColorBrush(backgroundColor),

            };


            _presenter = new ContentPresenter() { Content = border };
        }

        protected override int VisualChildrenCount
        {
            get
            {
                // Both constructors set the presenter, so after construction this reports one
                // child.
                if (_presenter == null)
                    return 0;
                else
                    return 1;
            }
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

        public Point Position
        {
            get
            {
                return _position;
            }

            set
            {
                // Setting the same point again does not trigger a layer update.
                if (_position != value)
                {
                    _position = value;
                    AdornerLayer adornerLayer = Parent as AdornerLayer;
                    if (adornerLayer != null)
                        adornerLayer.Update(base.AdornedElement);
                }
            }
        }

    }
}
