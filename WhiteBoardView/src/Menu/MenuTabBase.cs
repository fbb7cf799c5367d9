/*
 * Serves as the base for a side menu tab, a control that receives pen input through
 * IPenTouchEventListener and turns it into presses, clicks, hover state and vertical dragging.
 * Touch-down records the pressed button and, for the tab button, a drag start point. Touch-move
 * updates hover on registered buttons, or after a vertical threshold turns the press into a drag
 * that moves Canvas.Top. Touch-up clicks when the pen is released over the same button and resets
 * press and drag state. Show and Hide scale the tab horizontally from its screen-side edge and
 * signal AnimateCompleteEvent on completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WhiteBoard.Model;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WhiteBoard.View.Utility;
using WpfApplicationFramework;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// タブを表します。
    /// </summary>
    internal abstract class MenuTabBase : UserControl, IPenTouchEventListener
    {
        /// <summary>
        /// タッチダウンの切り替え判定に使用する縦方向のドラッグ距離のしきい値を表します。
        /// </summary>
        private const double MinimumVerticalDragDistance = 12;

        /// <summary>
        /// メニューパネルを示す依存関係プロパティです。
        /// </summary>
        public static readonly DependencyProperty MenuPanelProperty =
            DependencyProperty.Register("MenuPanel", typeof(MenuPanelBase), typeof(MenuTabBase),
                                        new UIPropertyMetadata(null));
        /// <summary>
        /// 最大の移動位置。この値を加味して最大位置を求める。下側のマージンと考えてください。
        /// </summary>
        public static readonly DependencyProperty MaxMovablePositionProperty =
            DependencyProperty.Register("MoveBottomMargin", typeof(double), typeof(MenuTabBase), new UIPropertyMetadata(0.0));

        /// <summary>
        /// クリック時に発生するメニュータブ固有のルーティング イベントです。
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
            "Click", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(MenuTabBase));
        /// <summary>
        /// ドラッグ開始時に発生するメニュータブ固有のルーティング イベントです。
        /// </summary>
        public static readonly RoutedEvent DragStartedEvent = EventManager.RegisterRoutedEvent(
            "DragStarted", RoutingStrategy.Direct, typeof(DragStartedEventHandler), typeof(MenuTabBase));
        /// <summary>
        /// ドラッグ終了時に発生するメニュータブ固有のルーティング イベントです。
        /// </summary>
        public static readonly RoutedEvent DragCompletedEvent = EventManager.RegisterRoutedEvent(
            "DragCompleted", RoutingStrategy.Direct, typeof(DragCompletedEventHandler), typeof(MenuTabBase));
        /// <summary>
        /// ドラッグ中に発生するメニュータブ固有のルーティング イベントです。
        /// </summary>
        public static readonly RoutedEvent DraggingEvent = EventManager.RegisterRoutedEvent(
            "Dragging", RoutingStrategy.Direct, typeof(DraggingEventHandler), typeof(MenuTabBase));

        /// <summary>
        /// 押下されているボタンを取得または設定します。
        /// </summary>
        private MenuButtonBase _touchDownButton;
        /// <summary>
        /// ドラッグ開始位置を取得または設定します。
        /// </summary>
        private Point? _dragStartPos;
        /// <summary>
        /// ドラッグ操作に使用されているペンIDを取得または設定します。
        /// </summary>
        private PenID? _dragPenID;
        /// <summary>
        /// ドラッグ中かどうかを取得または設定します。
        /// </summary>
        private bool _dragging;
        /// <summary>
        /// タブボタンを取得します。
        /// </summary>
        protected MenuButtonBase _tabButton;
        /// <summary>
        /// ボタンを格納したリストを取得します。
        /// </summary>
        protected readonly List<MenuButtonBase> _buttons = new List<MenuButtonBase>();

        /// <summary>
        /// Maps each pen to the timestamp of its last release over its pressed button. OnTouchUp
        /// skips a click within 100 of that timestamp and stores every such release here, whether
        /// it clicked or not.
        /// </summary>
        private Dictionary<PenID, int> _clickTimeDict = new Dictionary<PenID, int>();

        /// <summary>
        /// 実行中の非表示アニメーションを取得または設定します。
        /// </summary>
        private DoubleAnimation _hideAnimation;

        /// <summary>
        /// アニメーション開始直前に停止するように設定するイベント。
        /// （このイベントに対してResetすること）
        /// </summary>
        public ManualResetEvent AnimateCompleteEvent { get; private set; }
        /// <summary>
        /// ドラッグ中かどうかを示す値を取得します。
        /// </summary>
        public bool IsDragging { get { return _dragStartPos.HasValue; } }

        public MenuPanelBase MenuPanel
        {
            // The touch handlers, Show and Hide read this without a null check. The touch entry
            // points catch the resulting exception and report the input as unhandled.
            get { return (MenuPanelBase) GetValue(MenuPanelProperty); }
            set { SetValue(MenuPanelProperty, value); }
        }

        /// <summary>
        /// 最大移動位置の取得、設定
        /// </summary>
        public double MoveBottomMargin
        {
            // This value is stored under the property registered as MoveBottomMargin. The drag
            // clamp in OnTouchMove subtracts it from the canvas bottom.
            get { return (double) GetValue(MaxMovablePositionProperty); }
            set { SetValue(MaxMovablePositionProperty, value); }
        }

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        public event DragStartedEventHandler DragStarted
        {
            add { AddHandler(DragStartedEvent, value); }
            remove { RemoveHandler(DragStartedEvent, value); }
        }

        public event DragCompletedEventHandler DragCompleted
        {
            add { AddHandler(DragCompletedEvent, value); }
            remove { RemoveHandler(DragCompletedEvent, value); }
        }

        public event DraggingEventHandler Dragging
        {
            add { AddHandler(DraggingEvent, value); }
            remove { RemoveHandler(DraggingEvent, value); }
        }


        /// <summary>
        /// 初期化処理を行います。
        /// </summary>
        public MenuTabBase()
        {
            // Show and Hide animate ScaleX on this transform. The event starts signalled, so
            // waiters pass until the first animation resets it.
            RenderTransform = new ScaleTransform(1, 1);
            AnimateCompleteEvent = new ManualResetEvent(true);
            CursorUtil.SetDummyCursor(this);
        }

        /// <summary>
        /// 指定されたボードの種類におけるタブの高さを取得します。
        /// </summary>
        public abstract double GetTabHeight(DrawingBoardType type);

        /// <summary>
        /// 指定されたボードの種類におけるタブの幅を取得します。
        /// </summary>
        public abstract double GetTabWidth(DrawingBoardType type);

        #region IPenTouchEventListener 実装
        /// <summary>
        /// ペンが画面に接触した時に呼ばれます。
        /// </summary>
        /// <param name="e">イベント引数</param>
        bool IPenTouchEventListener.TouchDown(object sender, PenTouchEventArgs e)
        {
            // Resolves the pen and converts the position to this control's coordinates before
            // delegating. Any exception, including one from a missing MenuPanel, reports the input
            // as not handled.
            try
            {
                var penInfo = MenuPanel.Pens.GetPen(e.PenID);
                var pos = e.GetPosition(this);
                return OnTouchDown(penInfo, pos, e);
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// ペンが画面から離された時に呼ばれます。
        /// </summary>
        /// <param name="e">イベント引数</param>
        bool IPenTouchEventListener.TouchUp(object sender, PenTouchEventArgs e)
        {
            try
            {
                var penInfo = MenuPanel.Pens.GetPen(e.PenID);
                var pos = e.GetPosition(this);
                return OnTouchUp(sender, penInfo, pos, e);
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// ペンが画面に接触しながら移動している時に呼ばれます。
        /// </summary>
        /// <param name="e">イベント引数</param>
        bool IPenTouchEventListener.TouchMove(object sender, PenTouchEventArgs e)
        {
            try
            {
                var penInfo = MenuPanel.Pens.GetPen(e.PenID);
                var pos = e.GetPosition(this);
                return OnTouchMove(penInfo, pos, e);
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region タッチ時処理メソッド

        /// <summary>
        /// ペンが画面に接触した時の処理を行います。
        /// </summary>
        /// <param name="penInfo">ペン情報</param>
        /// <param name="pos">ペン位置</param>
        /// <returns>ペンの入力状態に変化がありハンドルしたならばtrue; そうでなければfalse</returns>
        protected virtual bool OnTouchDown(PenInfo penInfo, Point pos, PenTouchEventArgs e)
        {
            // Pens that are drawing, and contacts without the tip switch pressed, are left to
            // other listeners.
            if (penInfo.IsDrawing)
                return false;
            if (e.TipSwitch == false)
                return false;

            var button = this.HitTest<MenuButtonBase>(pos);
            if (button == null)
                return false;

            // With Switch1 set the touch is consumed over a button but nothing is pressed, so no
            // click or drag can follow from it.
            if (e.Switch1)
                return true;

            if (e.TipSwitch)
            {
                button.IsPressed = true;
                _touchDownButton = button;

                // タブボタンに対するタッチ開始
                if (button == _tabButton)
                {
                    // Only the tab button can be dragged. The start point is in this control's
                    // coordinates and is later subtracted from the pen location to keep the grab
                    // offset. It also makes IsDragging true from now, before the drag threshold is
                    // passed.
                    _dragStartPos = pos;
                    _dragPenID = penInfo.Id;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// ペンが画面から離された時の処理を行います。
        /// </summary>
        /// <param name="penInfo">ペン情報</param>
        /// <param name="pos">ペン位置</param>
        /// <returns>ペンの入力状態に変化がありハンドルしたならばtrue; そうでなければfalse</returns>
        protected virtual bool OnTouchUp(object sender, PenInfo penInfo, Point pos, PenTouchEventArgs e)
        {
            // This check sits before the try, so a drawing pen's release leaves press and drag
            // state untouched.
            if (penInfo.IsDrawing)
                return false;

            try
            {
                // This return still runs the finally block, so a drag whose press was already
                // dropped raises DragCompleted here.
                if (_touchDownButton == null)
                    return false;

                var button = this.HitTest<MenuButtonBase>(pos);
                // A click requires release over the same button that was pressed. Releasing
                // elsewhere still returns true and resets state in finally.
                if (_touchDownButton == button)
                {
                    if (e.Switch1)
                        return true;

                    int lastTime;
                    // On a pen's first release lastTime is int.MaxValue, so the gap test passes.
                    // After that, timestamps 5000 then 5080 differ by 80 and the second click is
                    // skipped, but its timestamp is still stored below, so releases that each fall
                    // within 100 of the last keep being skipped.
                    if (!_clickTimeDict.TryGetValue(e.PenID, out lastTime))
                    {
                        lastTime = int.MaxValue;
                        _clickTimeDict.Add(e.PenID, e.Timestamp);
                    }
                    if (Math.Abs(e.Timestamp - lastTime) > 100)
                    {
                        // 描画中のオブジェクトを確定させる
                        if (sender is MainWindow && ((MainWindow)sender).DataContext is MainWindowViewModel)
                        {
                            ((MainWindowViewModel)((MainWindow)sender).DataContext).ForceCompleteDrawingObjects();
                        }

                        // _touchDownButton is still set here because it is cleared only in
                        // finally, and OnClick relies on this to decide whether to raise the tab
                        // Click.
                        OnClick(button, penInfo, pos, e);
                    }

                    _clickTimeDict[e.PenID] = e.Timestamp;
                    // For touch input the thread pauses 100 ms before IsPressed is cleared. Pen
                    // input clears it immediately.
                    if(e.PenID.IsTouch)
                        Thread.Sleep(100); // ボタンを押した感をだす
                    button.IsPressed = false;
                }
                return true;
            }
            finally
            {
                // Runs on every path past the drawing check and clears the press and drag start,
                // so the next touch-down starts fresh.
                _touchDownButton = null;
                _dragStartPos = null;
                _dragPenID = null;

                // ドラッグ操作終了
                if (_dragging)
                {
                    // DragCompleted fires only after the move threshold was passed, so a plain tap
                    // on the tab never raises it.
                    RaiseEvent(new DragCompletedEventArgs(penInfo.Id, DragCompletedEvent));
                    _dragging = false;
                }
            }
        }

        /// <summary>
        /// ペンが画面に接触しながら移動している時の処理を行います。
        /// </summary>
        /// <param name="penInfo">ペン情報</param>
        /// <param name="pos">ペン位置</param>
        /// <returns>ペンの入力状態に変化がありハンドルしたならばtrue; そうでなければfalse</returns>
        protected virtual bool OnTouchMove(PenInfo penInfo, Point pos, PenTouchEventArgs e)
        {
            if (penInfo.IsDrawing)
                return false;

            // Hover is tracked only while no tab press is pending. Once the tab button is pressed,
            // moves go straight to the drag logic.
            if (_dragStartPos == null)
            {
                // タブ以外のドラッグ
                // タブ開閉のタッチ中か確認
                var button = this.HitTest<MenuButtonBase>(pos);

                // ドラッグ操作中処理（タブ以外のボタンのドラッグ）
                if (button != null)
                {
                    if (e.Switch1)
                        return true;

                    // ドラッグ中ならば状態適用
                    foreach (var b in _buttons)
                    {
                        // Every button receives the pen location, not only the button under the
                        // pen.
                        b.MousePosition = e.Location.ToWindowsPoint();
                        if (button != null && button == b)
                        {
                            // A button covered by a higher element on the menu canvas does not
                            // gain this pen's hover. Setting button to null also sends the
                            // remaining buttons in the loop to the removal branch.
                            if (!IsCanMouseOverButton(b))
                            {
                                button = null;
                            }
                            else if (b.HoveredPenIDs.Contains(penInfo.Id) == false)
                                b.HoveredPenIDs.Add(penInfo.Id);
                        }
                        else
                        {
                            b.HoveredPenIDs.Remove(penInfo.Id);
                        }

                        // Hover is held as a set of pen IDs, so a button stays highlighted while
                        // any pen remains over it, for example when one of two pens leaves.
                        b.IsMouseOver = b.HoveredPenIDs.Count > 0;
                    }
                }
                else
                {
                    // When no button is under the pen, the pen is removed from every button's
                    // hover set.
                    foreach (var b in _buttons) 
                    {
                        b.MousePosition = e.Location.ToWindowsPoint();
                        b.HoveredPenIDs.Remove(penInfo.Id);
                        b.IsMouseOver = b.HoveredPenIDs.Count > 0;
                    }
                }
            }

            if (_touchDownButton != null)
            {
                // タブドラッグ開始判定
                if (_dragStartPos != null && _dragPenID != null && _dragPenID == e.PenID)
                {
                    // The drag starts once the same pen moves vertically more than 12 from where
                    // it touched the tab: starting at Y 40, it begins at Y 53 but not at 52.
                    // Horizontal movement never counts.
                    if (Math.Abs(pos.Y - _dragStartPos.Value.Y) > MinimumVerticalDragDistance)
                    {
                        // ドラッグ操作開始
                        _touchDownButton.HoveredPenIDs.Clear();
                        _touchDownButton.IsMouseOver = false;
                        _touchDownButton.IsPressed = false;
                        // Nulling the pressed button turns the press into a drag. The touch-up
                        // will not click, and later moves fall through to the drag branch below.
                        _touchDownButton = null;
                        _dragging = true;
                        RaiseEvent(new DragStartedEventArgs(penInfo.Id, DragStartedEvent));
                    }
                }
            }
            else if (_dragging && _dragStartPos != null && _dragPenID != null && _dragPenID == e.PenID)
            {
                // タブドラッグ操作
                // タブ移動
                var rc = MenuPanel.CanvasBounds;
                // The pen location minus the grab point inside the tab gives the new top. Grabbed
                // 30 below the tab's top with the pen at 400, the top becomes 370.
                var newTop = e.Location.Y - _dragStartPos.Value.Y;
                var maxTop = rc.Bottom - this.ActualHeight - MoveBottomMargin;
                // The top is clamped between the canvas top and the canvas bottom minus the tab
                // height and MoveBottomMargin. With bounds 0 to 800, height 300 and margin 50,
                // maxTop is 450, so 570 becomes 450. Math.Max runs last, so the canvas top wins if
                // maxTop falls below it.
                newTop = Math.Max(Math.Min(newTop, maxTop), rc.Top);
                this.SetValue(Canvas.TopProperty, newTop);

                // Only moves of the dragging pen reach this point. Other pens' moves return false.
                OnDragging(penInfo, newTop);
                return true;
            }
            return false;
        }

        #endregion

        #region タッチ時イベント


        /// <summary>
        /// ボタンがクリックされた時の処理を行います。
        /// </summary>
        /// <param name="button">ボタン</param>
        /// <param name="penInfo">ペン情報</param>
        /// <param name="pos">ペン位置</param>
        protected virtual void OnClick(MenuButtonBase button, PenInfo penInfo, Point pos, PenTouchEventArgs e)
        {
            // 閉じるようにし、コマンドを実行します。
            button.CloseToolTip();
            // The button's Click is raised with this tab as source. The tab's own Click follows
            // only when the pressed button was the tab button, and then the command executes with
            // the pen and menu side.
            button.RaiseEvent(new RoutedEventArgs(MenuButtonBase.ClickEvent, this));
            if (_touchDownButton == _tabButton)
                RaiseEvent(new RoutedEventArgs(ClickEvent));
            button.ExecuteCommand(penInfo.Id, MenuPanel.MenuPosition);
        }

        /// <summary>
        /// ドラッグ中に発生するメニュータブ固有のルーティング イベントを発生させます。
        /// </summary>
        protected virtual void OnDragging(PenInfo penInfo, double top)
        {
            RaiseEvent(new DraggingEventArgs(penInfo.Id, DraggingEvent));
        }
        #endregion

        /// <summary>
        /// ボタンのマウスオーバー情報をクリアします。
        /// </summary>
        public void ClearMouseOver(PenID? penId = null)
        {
            if (penId != null)
            {
                foreach (var button in _buttons)
                {
                    // With a pen given, only buttons that this pen hovered are reset. They lose
                    // press and hover completely, even if other pens remain in their sets.
                    if (button.HoveredPenIDs.Remove(penId.Value))
                    {
                        button.IsPressed = false;
                        button.IsMouseOver = false;
                    }
                }
            }
            else
            {
                foreach (var button in _buttons)
                {
                    // Without a pen, every button's hover set, press and hover flags are reset;
                    // Hide uses this form.
                    button.HoveredPenIDs.Clear();
                    button.IsPressed = false;
                    button.IsMouseOver = false;
                }
            }
        }

        /// <summary>
        /// 指定された座標がメニュータブの範囲に含まれているかを調べます。
        /// </summary>
        public bool InRange(Point pos)
        {
            // pos must be in the parent canvas's coordinates, because the content bounds are
            // shifted by Canvas.Left and Canvas.Top to land there.
            var bounds = VisualTreeHelper.GetDescendantBounds(this);
            var offset = new Vector(Canvas.GetLeft(this), Canvas.GetTop(this));
            bounds.Offset(offset);
            return bounds.Contains(pos);
        }
        /// <summary>
        /// キャンセル処理を行います。
        /// </summary>
        public void CancelTouchDown()
        {
            // Drops the pending press and drag start but leaves _dragging and button visuals as
            // they are. A later touch-up therefore returns false yet still raises DragCompleted if
            // a drag was running.
            _touchDownButton = null;
            _dragStartPos = null;
            _dragPenID = null;
        }

        public void SetVisibility(Visibility visibility)
        {
            // Switches visibility without animation.
            if (visibility == Visibility.Visible)
                Show(false);
            else
                Hide(false);
        }

        /// <summary>
        /// タブおよび全ボタンを表示します。
        /// </summary>
        public void Show(bool isAnimation)
        {
            // Skips when already shown, unless a hide animation is still running, since the tab
            // stays visible until that animation ends. Clearing _hideAnimation then stops that
            // animation's completion from hiding the tab.
            if (IsVisible && _hideAnimation == null)
                return;
            _hideAnimation = null;

            // Scaling is anchored at the screen-side edge: x 0 for a left menu and the right edge
            // for any other side, so the tab grows and shrinks toward that edge.
            if (MenuPanel.MenuPosition == DrawingMenuPosition.Left)
                RenderTransform.SetValue(ScaleTransform.CenterXProperty, 0.0);
            else
                RenderTransform.SetValue(ScaleTransform.CenterXProperty, ActualWidth);
            Visibility = Visibility.Visible;

            var minCopyWidth = 0.1; var maxCopyWidth = 1.0;
            if (isAnimation)
            {
                // ScaleX grows from 0.1 to 1.0 over 200 ms. The event is reset before the
                // animation starts and set when it completes.
                DoubleAnimation animation = new DoubleAnimation(minCopyWidth, maxCopyWidth, new Duration(TimeSpan.FromMilliseconds(200)));
                animation.Completed += (sender, e) => AnimateCompleteEvent.Set();
                AnimateCompleteEvent.Reset();

                RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
            }
            else
            {
                // The running animation must be removed first, or its held value would override
                // the local ScaleX set next.
                RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, null);
                RenderTransform.SetValue(ScaleTransform.ScaleXProperty, maxCopyWidth);
            }
        }

        /// <summary>
        /// タブおよび全ボタンを隠します。
        /// </summary>
        public void Hide(bool animation)
        {
            // Never hides during a drag, and does nothing when the tab is already invisible.
            if (_dragging == true)
                return;

            if (IsVisible == false)
                return;

            // Clears every button's hover for all pens.
            ClearMouseOver();

            if (MenuPanel.MenuPosition == DrawingMenuPosition.Left)
                RenderTransform.SetValue(ScaleTransform.CenterXProperty, 0.0);
            else
                RenderTransform.SetValue(ScaleTransform.CenterXProperty, ActualWidth);

            var minCopyWidth = 0.1; var maxCopyWidth = 1.0;
            if (animation)
            {
                DoubleAnimation anime = new DoubleAnimation(maxCopyWidth, minCopyWidth, new Duration(TimeSpan.FromMilliseconds(200)));
                anime.Completed += (sender, e) =>
                {
                    // Only the latest hide may hide the tab, because a later Show nulls
                    // _hideAnimation and a later Hide replaces it. A superseded animation only
                    // signals completion.
                    if (_hideAnimation == anime)
                    {
                        Visibility = Visibility.Hidden;
                        _hideAnimation = null;
                    }
                    AnimateCompleteEvent.Set();
                };
                _hideAnimation = anime;
                AnimateCompleteEvent.Reset();

                RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, anime);
            }
            else
            {
                RenderTransform.BeginAnimation(ScaleTransform.ScaleXProperty, null);
                // Without animation the scale drops straight to 0.1 and the tab is hidden at once.
                RenderTransform.SetValue(ScaleTransform.ScaleXProperty, minCopyWidth);
                Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// ボタンにマウスオーバー状態を適用できるか判定する
        /// </summary>
        /// <param name="button"></param>
        /// <returns></returns>
        internal bool IsCanMouseOverButton(MenuButtonBase button)
        {
            // 描画メニューのキャンバスを取得
            Canvas canvas = null;
            FrameworkElement drawingMenuCanvas = this;

            // Climbs through any Popup parents, then takes the Canvas holding that element. ZIndex
            // values are compared against this element.
            while (drawingMenuCanvas.Parent is Popup)
            {
                drawingMenuCanvas = drawingMenuCanvas.Parent as FrameworkElement;
            }

            if (drawingMenuCanvas != null)
            {
                canvas = drawingMenuCanvas.Parent as Canvas;
            }

            if (canvas == null)
            {
                // MenuTabを他の場所に表示してときはMouseOverしたいので、とりあえずtrueにしておく
                return true;
            }

            // ボタンの矩形
            var buttonRect = GetRectOnScreen(button);
            // Shrinks the button rect by half a unit on each side, so an element that only touches
            // its edge does not count. A 100×40 rect at (10,10) becomes 99×39 at (10.5,10.5).
            buttonRect.Inflate(-0.5, -0.5);

            //描画メニュー以外にメニュータブが被さっている場合、ポインタが被さっているならボタンにMouseOverを適用しないようにする
            for (int i = 0; i < canvas.Children.Count; i++)
            {
                var closeItem = canvas.Children[i];
                // Visibility and ZIndex come from the child itself, read before a thumbnail panel
                // is swapped for its Body, whose rectangle is used instead.
                var visible = closeItem.IsVisible;
                var zindex = Panel.GetZIndex(closeItem);

                // サムネイルの場合はBodyを見るようにする
                if (closeItem is PageThumbnailListPanel)
                {
                    closeItem = ((PageThumbnailListPanel)closeItem).Body;
                }

                // 描画メニューでなく表示されており、より手前にあるなら
                if (visible && zindex > Panel.GetZIndex(drawingMenuCanvas))
                {
                    // Only visible children above the menu element are tested. The menu element
                    // itself never passes, because its ZIndex is not greater than its own.
                    var closeRect = GetRectOnScreen(closeItem);

                    // The button counts as covered when any of its four corners lies inside the
                    // element's rectangle.
                    if (closeRect.Contains(buttonRect.TopLeft) || closeRect.Contains(buttonRect.TopRight) || 
                        closeRect.Contains(buttonRect.BottomLeft) || closeRect.Contains(buttonRect.BottomRight))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private Rect GetRectOnScreen(UIElement control)
        {
            // PointToScreen throws when the control is not connected to a presentation source.
            // From OnTouchMove, that exception reaches the listener's catch and the move reports
            // false.
            var pt = control.PointToScreen(new Point(0, 0));
            return new Rect(pt.X, pt.Y, control.RenderSize.Width, control.RenderSize.Height);
        }
    }
}
