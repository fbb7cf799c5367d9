namespace WhiteBoard.View.Dialog
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using WhiteBoard.Model.Service.Input;

    /// <summary>
    /// ペン・タッチの重なりと押下を記録する RepeatButton(ButtonBase の RepeatButton 版)
    /// </summary>
    internal class RepeatButtonBase : RepeatButton
    {
        /// <summary>
        /// ペンが重なっているかの依存プロパティ
        /// </summary>
        public static readonly DependencyProperty IsMyMouseOverProperty =
            DependencyProperty.Register("IsMyMouseOver", typeof(bool), typeof(RepeatButtonBase), new UIPropertyMetadata(false));

        /// <summary>
        /// ペンで押されているかの依存プロパティ
        /// </summary>
        public static readonly DependencyProperty IsMyButtonPressedProperty =
            DependencyProperty.Register("IsMyButtonPressed", typeof(bool), typeof(RepeatButtonBase), new UIPropertyMetadata(false));

        private readonly List<PenID> _mouseOverPens = new List<PenID>();

        private readonly List<PenID> _buttonPressedPens = new List<PenID>();

        public bool IsMyMouseOver
        {
            get { return (bool)GetValue(IsMyMouseOverProperty); }
            set { SetValue(IsMyMouseOverProperty, value); }
        }

        public bool IsMyButtonPressed
        {
            get { return (bool)GetValue(IsMyButtonPressedProperty); }
            set { SetValue(IsMyButtonPressedProperty, value); }
        }

        /// <summary>
        /// ボタンのスクリーン上の矩形を取得します。
        /// </summary>
        internal Rect GetRectOnScreen()
        {
            Point topLeft = this.PointToScreen(new Point(0, 0));
            return new Rect(topLeft.X, topLeft.Y, this.RenderSize.Width, this.RenderSize.Height);
        }

        public void SetMouseOver(bool mouseOver, PenID penId)
        {
            if (mouseOver)
            {
                if (!_mouseOverPens.Contains(penId))
                {
                    _mouseOverPens.Add(penId);
                }
            }
            else
            {
                _mouseOverPens.Remove(penId);
            }
            UpdateState();
        }

        public void SetPressed(bool pressed, PenID penId)
        {
            if (pressed)
            {
                if (!_buttonPressedPens.Contains(penId))
                {
                    _buttonPressedPens.Add(penId);
                }
            }
            else
            {
                _buttonPressedPens.Remove(penId);
            }
            UpdateState();
        }

        internal void RemoveButtonPressedPenId(PenID penId)
        {
            _buttonPressedPens.Remove(penId);
            UpdateState();
        }

        private void UpdateState()
        {
            IsMyButtonPressed = 0 < _buttonPressedPens.Count;
            IsMyMouseOver = !IsMyButtonPressed && 0 < _mouseOverPens.Count;
        }
    }
}
