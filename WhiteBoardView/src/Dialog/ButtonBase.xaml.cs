/*
 * Turns per-pointer hover and press reports into the button's highlight and pressed states, and
 * shows a delayed custom tooltip. Callers report each PenID through SetMouseOver and SetPressed,
 * which keep three lists. After each change, CurrentPropertyChanged recomputes IsMyMouseOver,
 * IsMyButtonPressed and MyMouseOverType from those lists. When IsMyMouseOver turns true on a
 * visible button, a 600 ms timer starts, and its tick opens a Popup holding the text captured from
 * ToolTip at load. ClearHilight runs on click and on VisibilityEx changes; it empties all lists
 * and recomputes both states.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WhiteBoard.Model.Service.Input;
using System.Collections.Generic;
using System.Windows.Threading;
namespace WhiteBoard.View.Dialog
{
    /// <summary>
    /// ButtonBase.xaml の相互作用ロジック
    /// </summary>
    partial class ButtonBase : Button
    {
        #region メンバー変数

        /// <summary>
        /// Pen of the most recent newly added press, with its position kept in _pushPos; neither is
        /// cleared when the press ends.
        /// </summary>
        private PenID _pushPenId;
        private Point? _pushPos;
        private Popup _toolTip;
        private DispatcherTimer _timer;
        /// <summary>
        /// Text taken from ToolTip in Button_Loaded; the ToolTip property is then cleared so that
        /// only the custom Popup appears.
        /// </summary>
        private string _toolTipString;

        #endregion

        public ButtonBase()
        {
            InitializeComponent();
        }

        #region プロパティ

        #region IsMyMouseOver 変更通知プロパティ
        public static readonly DependencyProperty IsMyMouseOverProperty =
            DependencyProperty.Register("IsMyMouseOver", typeof(bool), typeof(ButtonBase), new UIPropertyMetadata(false));

        public bool IsMyMouseOver
        {
            get { return (bool)GetValue(IsMyMouseOverProperty); }
            set { SetValue(IsMyMouseOverProperty, value); }
        }
        #endregion

        #region IsMyButtonPressed 変更通知プロパティ
        public static readonly DependencyProperty IsMyButtonPressedProperty =
            DependencyProperty.Register("IsMyButtonPressed", typeof(bool), typeof(ButtonBase), new UIPropertyMetadata(false));

        public bool IsMyButtonPressed
        {
            get { return (bool)GetValue(IsMyButtonPressedProperty); }
            set { SetValue(IsMyButtonPressedProperty, value); }
        }
        #endregion

        #region IsChecked 変更通知プロパティ
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ButtonBase), new UIPropertyMetadata(false));

        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
        #endregion

        #region VisibilityEx 変更通知プロパティ
        /// <summary>
        /// Changing VisibilityEx first drops all tracked pointers, so a hidden button keeps no
        /// highlight, pressed state or pending tooltip; the value is then copied to Visibility.
        /// </summary>
        public static readonly DependencyProperty VisibilityExProperty =
            DependencyProperty.Register("VisibilityEx", typeof(Visibility), typeof(ButtonBase), new UIPropertyMetadata((obj, e) =>
            {
                var btn = obj as ButtonBase;
                if (obj == null) return;
                btn.ClearHilight();
                btn.Visibility = (Visibility)e.NewValue;
            }));

        public Visibility VisibilityEx
        {
            get { return (Visibility)GetValue(VisibilityExProperty); }
            set { SetValue(VisibilityExProperty, value); }
        }
        #endregion

        #region MyMouseOverType 変更通知プロパティ
        /// <summary>
        /// Kind of pointer hovering the button; the background converter shows no hover image for
        /// Touch.
        /// </summary>
        public enum MouseOverPenType
        {
            None = 0x00,
            Mouse = 0x01,
            Pen = 0x02,
            Touch = 0x03,
        }

        public static readonly DependencyProperty MyMouseOverTypeProperty =
            DependencyProperty.Register("MyMouseOverType", typeof(MouseOverPenType), typeof(ButtonBase), new UIPropertyMetadata(MouseOverPenType.None));

        public MouseOverPenType MyMouseOverType
        {
            get { return (MouseOverPenType)GetValue(MyMouseOverTypeProperty); }
            set { SetValue(MyMouseOverTypeProperty, value); }
        }
        #endregion

        public PenID PushPenId { get { return _pushPenId; } }
        public Point? PushPosition { get { return _pushPos; } }
        #endregion

        #region プロパティ変更イベントハンドラ
        /// <summary>
        /// プロパティ変更イベントハンドラ
        /// </summary>
        internal void CurrentPropertyChanged(string propName)
        {
            // Property names are matched case-insensitively.
            if (string.Compare("IsMyMouseOver", propName, true) == 0)
            {
                bool mouseOver = 0 < _mouseOverPens.Count;
                {
                    var tmp = IsMyMouseOver;
                    // While any pressed pen is over the button the hover highlight is suppressed,
                    // so the pressed and hovered looks never show together.
                    if (0 < _buttonPressedPens2.Count)
                        IsMyMouseOver = false;
                    else
                        IsMyMouseOver = mouseOver;

                    // Touch wins once it is seen; otherwise the last pen of a known kind decides.
                    // Pens Pen then Mouse give Mouse, while Mouse, Touch, Pen give Touch.
                    MouseOverPenType mouseOverType = MouseOverPenType.None;
                    foreach (var id in _mouseOverPens)
                    {
                        var penType = id.IsMouse ? MouseOverPenType.Mouse : (id.IsPen ? MouseOverPenType.Pen : (id.IsTouch ? MouseOverPenType.Touch : MouseOverPenType.None));
                        if (mouseOverType != MouseOverPenType.Touch && penType != MouseOverPenType.None)
                            mouseOverType = penType;
                    }
                    MyMouseOverType = mouseOverType;

                    // Each recomputation restarts the delay, so the tooltip opens only 600 ms
                    // after the last change.
                    if (null != _timer)
                        _timer.Stop();

                    if (IsMyMouseOver && this.IsVisible)
                    {
                        if (null == _timer)
                        {
                            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(600) };
                            _timer.Tick += ShowTooltipTick;
                        }
                        // The tick reads the current hover flag at index 1 and the text at index
                        // 2; index 0 holds the previous IsMyMouseOver.
                        _timer.Tag = new List<object> { tmp, mouseOver, _toolTipString };
                        _timer.Start();
                    }
                    else
                        CloseToolTip();
                }
            }
            else if (string.Compare("IsMyButtonPressed", propName, true) == 0)
            {
                // True while at least one pressing pen is currently over the button.
                IsMyButtonPressed = 0 < _buttonPressedPens2.Count;
            }
        }
        #endregion

        #region ToolTip
        /// <summary>
        /// Pens hovering over the button without pressing it.
        /// </summary>
        private List<PenID> _mouseOverPens = new List<PenID>();
        /// <summary>
        /// Pens that went down on the button and are not yet released, whether or not they are
        /// still over it.
        /// </summary>
        private List<PenID> _buttonPressedPens = new List<PenID>();
        /// <summary>
        /// Subset of _buttonPressedPens that are currently over the button; a pen is removed when
        /// it leaves and added back when it returns.
        /// </summary>
        private List<PenID> _buttonPressedPens2 = new List<PenID>();

        internal void ClearHilight()
        {
            _mouseOverPens.Clear();
            _buttonPressedPens.Clear();
            _buttonPressedPens2.Clear();
            CurrentPropertyChanged("IsMyMouseOver");
            CurrentPropertyChanged("IsMyButtonPressed");
        }

        /// <summary>
        /// A pressed pen that comes back over the button rejoins the pressed-and-over list instead
        /// of the hover list, which restores the pressed look. A repeated report for the same pen
        /// changes nothing.
        /// </summary>
        internal void AddMouseOverPenId(PenID penId)
        {
            if (_buttonPressedPens.Contains(penId) && !_buttonPressedPens2.Contains(penId))
            {
                _buttonPressedPens2.Add(penId);
                CurrentPropertyChanged("IsMyButtonPressed");
            }
            else if (!_mouseOverPens.Contains(penId))
            {
                _mouseOverPens.Add(penId);
                CurrentPropertyChanged("IsMyMouseOver");
            }
        }

        internal void RemoveMouseOverPenId(PenID penId)
        {
            // The two checks are independent: a pressed pen leaves the pressed-and-over list, and
            // any hover entry for it is also removed.
            if (_buttonPressedPens.Contains(penId) && _buttonPressedPens2.Contains(penId))
            {
                _buttonPressedPens2.Remove(penId);
                CurrentPropertyChanged("IsMyButtonPressed");
            }
            if (_mouseOverPens.Contains(penId))
            {
                _mouseOverPens.Remove(penId);
                CurrentPropertyChanged("IsMyMouseOver");
            }
        }

        internal void AddButtonPressedPenId(PenID penId, Point? pos = null)
        {
            // A repeated press by the same pen is ignored, so PushPenId and PushPosition keep
            // their values from the first report.
            if (!_buttonPressedPens.Contains(penId))
            {
                _buttonPressedPens.Add(penId);
                _buttonPressedPens2.Add(penId);
                // IsMyMouseOver is recomputed here so the hover highlight turns off as soon as the
                // press starts.
                CurrentPropertyChanged("IsMyMouseOver");
                CurrentPropertyChanged("IsMyButtonPressed");

                _pushPenId = penId;
                _pushPos = pos;
            }
        }

        internal void RemoveButtonPressedPenId(PenID penId)
        {
            if (_buttonPressedPens.Contains(penId))
            {
                _buttonPressedPens.Remove(penId);
                _buttonPressedPens2.Remove(penId);
                CurrentPropertyChanged("IsMyButtonPressed");
                CurrentPropertyChanged("IsMyMouseOver");
            }
        }

        internal Rect GetRectOnScreen()
        {
            return GetRectOnScreen(this);
        }

        /// <summary>
        /// Builds the rectangle from the screen position of the element's top-left corner and its
        /// render size.
        /// </summary>
        private Rect GetRectOnScreen(UIElement control)
        {
            Point topLeft = control.PointToScreen(new Point(0, 0));
            return new Rect(topLeft.X, topLeft.Y, control.RenderSize.Width, control.RenderSize.Height);
        }

        public void CloseToolTip()
        {
            // Does nothing before the first tooltip exists; animation is switched off so the popup
            // closes at once.
            if (null != _toolTip)
            {
                _timer.Stop();
                _toolTip.PopupAnimation = PopupAnimation.None;
                _toolTip.IsOpen = false;
            }
        }

        private void ShowTooltipTick(object sender, EventArgs e)
        {
            try
            {
                var timer = sender as DispatcherTimer;
                if (null != timer)
                {
                    // The timer acts as a one-shot: each tick stops it, and only
                    // CurrentPropertyChanged starts it again.
                    timer.Stop();
                    // The pointer left during the delay, so nothing opens.
                    if (!IsMyMouseOver) return;

                    var oldNew = timer.Tag as List<object>;
                    if (null == oldNew || oldNew.Count < 3) return;
                    bool mouseOver = (bool)oldNew[1];
                    var tooltipStr = oldNew[2] as string;

                    if (!string.IsNullOrEmpty(tooltipStr) && this.IsEnabled)
                    {
                        #region Tooltip
                        #region _toolTipが未作成の場合
                        // The popup is created once, placed above the button, and reused; later
                        // ticks only update its text.
                        if (null == _toolTip)
                        {
                            _toolTip = new Popup
                            {
                                PlacementTarget = this,
                                Placement = PlacementMode.Top,
                                AllowsTransparency = true,
                                Child = new Menu.MenuToolTip { Text = tooltipStr },
                            };
                        }
                        #endregion
                        #region _toolTipが作成済みの場合
                        else if (_toolTip is Popup tt && tt.Child is Menu.MenuToolTip userTip)
                        {
                            userTip.Text = tooltipStr;
                        }
                        #endregion
                        if (mouseOver)
                        {
                            // Fade is used only when the user setting enables UI animation;
                            // otherwise the previous animation value stays.
                            if (Model.Settings.SettingModel.UserProperties.General.IsUIAnimationEnabled)
                                _toolTip.PopupAnimation = PopupAnimation.Fade;
                        }
                        else
                            _toolTip.PopupAnimation = PopupAnimation.None;

                        // Exceptions from opening the popup are swallowed, so a failure leaves the
                        // button working without a tooltip.
                        try
                        {
                            _toolTip.IsOpen = mouseOver;
                        }
                        catch (Exception) { }
                        #endregion
                    }
                    else if (!mouseOver && null != _toolTip)
                    {
                        _toolTip.PopupAnimation = PopupAnimation.None;
                        _toolTip.IsOpen = false;
                    }
                }
            }
            catch (Exception) { }
        }

        internal bool IsCanMouseOverButton()
        {
            #region Canvasの子要素をスキャンし、Z index的に自分が前にいれば、Enterできるボタン
            // Walks up the Parent chain to the ancestor that sits directly in a Canvas; without
            // such an ancestor the button is never treated as covered.
            Canvas wrapPanel = null;
            var btnParent = this as FrameworkElement;
            while (null != btnParent)
            {
                if (btnParent.Parent is Canvas)
                    break;

                btnParent = btnParent.Parent as FrameworkElement;
            }
            if (null != btnParent)
                wrapPanel = btnParent.Parent as Canvas;

            if (null == wrapPanel) return true;

            var myRect = GetRectOnScreen();
            foreach (UIElement child in wrapPanel.Children)
            {
                // Only visible siblings with a higher ZIndex than that ancestor count; the
                // ancestor itself has an equal ZIndex and is skipped.
                if (child.IsVisible && Panel.GetZIndex(child) > Panel.GetZIndex(btnParent))
                {
                    var childRect = GetRectOnScreen(child);
                    // The button counts as covered when at least one of its four screen corners
                    // lies inside the sibling. For example, a 40 by 20 button at 10,10 is covered
                    // by a sibling spanning 0,0 to 30,30, because that sibling contains the
                    // top-left corner.
                    if (childRect.Contains(myRect.TopLeft) || childRect.Contains(myRect.TopRight)
                        || childRect.Contains(myRect.BottomLeft) || childRect.Contains(myRect.BottomRight))
                        return false;
                }
            }
            return true;
            #endregion
        }

        #endregion

        public void SetMouseOver(bool mouseOver, PenID penId)
        {
            if (mouseOver) AddMouseOverPenId(penId); else RemoveMouseOverPenId(penId);
        }

        public void SetPressed(bool pressed, PenID penId)
        {
            if (pressed) AddButtonPressedPenId(penId); else RemoveButtonPressedPenId(penId);
        }

        private void Button_Loaded(object sender, RoutedEventArgs e)
        {
            // ToolTip is read once at load and only a string value is used, so non-string tooltip
            // content gives no tooltip.
            _toolTipString = this.ToolTip as string;
            this.ToolTip = null;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A click resets all pointer tracking so the button returns to its idle look.
            ClearHilight();
        }
    }
}
