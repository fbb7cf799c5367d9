/*
 * A trigger action that can be attached to any FrameworkElement. It exposes CanvasBounds as a
 * bindable Rect dependency property. The default is default(Rect), which is the zero rectangle at
 * (0,0) with zero size, not Rect.Empty. Triggering the action does not read or change
 * CanvasBounds.
 */
using System.Windows;
using System.Windows.Interactivity;
using WhiteBoard.Model.DrawingObject;

namespace WhiteBoard.View.Messaging
{
    class UpdateCanvasBoundsAction : TriggerAction<FrameworkElement>
    {
        #region Dependency Property

        /// <summary>
        /// キャンバスの範囲
        /// </summary>
        public static readonly DependencyProperty CanvasBoundsProperty =
            DependencyProperty.Register("CanvasBounds", typeof(Rect), typeof(UpdateCanvasBoundsAction),
                new UIPropertyMetadata(default(Rect)));

        #endregion

        #region Constructor

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public UpdateCanvasBoundsAction()
        {
        }

        #endregion

        protected override void Invoke(object parameter)
        {
        }

        #region Public Property

        /// <summary>
        /// キャンバスの矩形範囲のプロパティです。
        /// </summary>
        public Rect CanvasBounds
        {
            get
            {
                return (Rect)GetValue(CanvasBoundsProperty);
            }
            set
            {
                SetValue(CanvasBoundsProperty, value);
            }
        }

        #endregion
    }
}
