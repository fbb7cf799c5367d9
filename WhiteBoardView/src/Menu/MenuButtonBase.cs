/*
 * Provides the shared behaviour for the whiteboard's menu buttons: command binding, pen-aware
 * command execution, hover state and a delayed tooltip shown in a custom Popup. Hover is driven
 * from outside by setting IsMouseOver, which replaces the WPF property of the same name. On each
 * change it starts or cancels a DispatcherTimer, and when the timer ticks while the button is
 * still hovered, the ToolTip text is shown above the button. ExecuteCommand builds a
 * CommandParameterCollection headed by the pen and the menu position and runs Command through
 * View.CommandManager. HoveredPenIDs is kept by callers and decides IsMouseOverFocus whenever the
 * hover state changes.
 */
namespace WhiteBoard.View.Menu
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Model.Service.Input;
    using Model.Settings;
    using WpfApplicationFramework.View;

    /// <summary>
    /// MenuButton
    /// </summary>
    internal class MenuButtonBase : UserControl
    {
        /// <summary>
        /// コマンドプロパティ
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(
                "Command",
                typeof(ICommand),
                typeof(MenuButtonBase),
                new UIPropertyMetadata(null, OnCommandPropertyChanged));

        /// <summary>
        /// コマンドパラメータプロパティ
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(
                "CommandParameter",
                typeof(object),
                typeof(MenuButtonBase),
              new UIPropertyMetadata(null));

        /// <summary>
        /// マウス座標プロパティ
        /// </summary>
        public static readonly DependencyProperty MousePositionProperty =
            DependencyProperty.Register(
                "MousePosition",
                typeof(Point),
                typeof(MenuButtonBase),
                new UIPropertyMetadata(new Point(double.NaN, double.NaN)));

        /// <summary>
        /// マウスオーバープロパティ
        /// </summary>
        public static readonly DependencyProperty IsMouseOverProperty =
            DependencyProperty.Register(
                "IsMouseOver",
                typeof(bool),
                typeof(MenuButtonBase),
                new UIPropertyMetadata(false, OnIsMouseOverPropertyChanged));

        /// <summary>
        /// 押下プロパティ
        /// </summary>
        public static readonly DependencyProperty IsPressedProperty =
            DependencyProperty.Register(
                "IsPressed",
                typeof(bool),
                typeof(MenuButtonBase),
                new UIPropertyMetadata(false));

        /// <summary>
        /// チェック状態プロパティ
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register(
                "IsChecked",
                typeof(bool?),
                typeof(MenuButtonBase),
                new UIPropertyMetadata(false));

        /// <summary>
        /// マウスオーバーフォーカスプロパティ
        /// </summary>
        public static readonly DependencyProperty IsMouseOverFocusProperty =
            DependencyProperty.Register(
                "IsMouseOverFocus",
                typeof(bool),
                typeof(MenuButtonBase),
                new UIPropertyMetadata(true));

        /// <summary>
        /// クリックイベントルーティングイベント
        /// </summary>
        public static readonly RoutedEvent ClickEvent =
             EventManager.RegisterRoutedEvent(
                 "Click",
                 RoutingStrategy.Bubble,
                 typeof(RoutedEventHandler),
                 typeof(MenuButtonBase));

        /// <summary>
        /// ツールチップ
        /// </summary>
        private Popup _toolTip;

        /// <summary>
        /// ツールチップ表示用タイマー
        /// </summary>
        private DispatcherTimer _timer;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MenuButtonBase()
            : base()
        {
            // HoveredPenIDs is never reassigned after this, so callers add and remove entries in
            // this one list.
            this.HoveredPenIDs = new List<PenID>();
            // Delay in milliseconds before the tooltip appears; it is read only when the timer is
            // first created, so a change made after the first hover has no effect.
            this.ToolTipInterval = 600;
        }

        #region ICommand(Command)

        /// <summary>
        /// コマンドオブジェクト変更処理
        /// </summary>
        /// <param name="d">依存関係オブジェクト</param>
        /// <param name="e">変更イベント</param>
        private static void OnCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MenuButtonBase c = d as MenuButtonBase;
            ICommand oldValue = e.OldValue as ICommand;
            ICommand newValue = e.NewValue as ICommand;
            // Moving the CanExecuteChanged subscription from the old command to the new one keeps
            // a replaced command from holding a reference to this button through its event.
            if (oldValue != null)
            {
                oldValue.CanExecuteChanged -= c.ICommand_CanExecuteChanged;
            }
            if (newValue != null)
            {
                newValue.CanExecuteChanged += c.ICommand_CanExecuteChanged;
            }
        }

        /// <summary>
        /// 実行結果変更処理
        /// </summary>
        /// <param name="sender">操作要求オブジェクト</param>
        /// <param name="e">発生イベント</param>
        private void ICommand_CanExecuteChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 標準ツールチップの表示を抑止
        /// </summary>
        protected override void OnToolTipOpening(ToolTipEventArgs e)
        {
            // Marking the event handled suppresses the standard WPF tooltip, because the ToolTip
            // text is shown instead by the Popup built in ShowTooltipTick.
            e.Handled = true;
        }
        #endregion

        #region Command

        /// <summary>
        /// コマンド
        /// </summary>
        public ICommand Command
        {
            get
            {
                var value = GetValue(CommandProperty);
                return (ICommand)value;
            }

            set
            {
                SetValue(CommandProperty, value);
            }
        }
        #endregion

        #region CommandParameter

        /// <summary>
        /// コマンドパラメータ
        /// </summary>
        public object CommandParameter
        {
            get
            {
                return GetValue(CommandParameterProperty);
            }

            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }
        #endregion

        #region MousePosition

        /// <summary>
        /// マウス座標
        /// </summary>
        public Point MousePosition
        {
            get
            {
                return (Point)this.GetValue(MousePositionProperty);
            }

            set
            {
                this.SetValue(MousePositionProperty, value);
            }
        }
        #endregion

        #region IsMouseOver

        /// <summary>
        /// マウスオーバー
        /// </summary>
        public new bool IsMouseOver
        {
            // The new modifier hides UIElement.IsMouseOver; code that reads the property through a
            // UIElement reference still gets the WPF hit-test value, not this one.
            get
            {
                return (bool)this.GetValue(IsMouseOverProperty);
            }

            set
            {
                this.SetValue(IsMouseOverProperty, value);
            }
        }

        /// <summary>
        /// マウスオーバー状態変更処理
        /// </summary>
        /// <param name="d">依存関係オブジェクト</param>
        /// <param name="e">変更イベント</param>
        private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // 変更プロパティを調査
            MenuButtonBase c = d as MenuButtonBase;
            bool oldValue = (bool)e.OldValue;
            bool newValue = (bool)e.NewValue;

            // Any pending show is cancelled first, so each change restarts the delay and a quick
            // leave-and-return waits the full interval again.
            if (c._timer != null)
            {
                // 表示待ちのタイマーを停止
                c._timer.Stop();
            }
            if (newValue)
            {
                // The timer is created lazily and reused, and its Tick handler is attached only
                // this once.
                if (c._timer == null)
                {
                    // ツールチップ表示用タイマーを初期化
                    c._timer = new DispatcherTimer();
                    c._timer.Interval = TimeSpan.FromMilliseconds(c.ToolTipInterval);
                    c._timer.Tick += c.ShowTooltipTick;
                }

                // ツールチップ用パラメータを作成
                List<object> tags = new List<object>();
                // The tag holds [old value, new value, tooltip text], and ShowTooltipTick reads
                // indexes 1 and 2. The text is captured now, so a ToolTip change made during the
                // wait only shows on the next hover.
                tags.Add(oldValue);
                tags.Add(newValue);
                tags.Add(c.ToolTip as string);

                // ツールチップを表示する
                c._timer.Tag = tags;
                // A DispatcherTimer ticks on the dispatcher thread, so the tick handler can work
                // with the Popup directly.
                c._timer.Start();
            }
            else if (c._toolTip != null)
            {
                // The Popup is created only inside a tick, which needs the timer, so _timer is
                // non-null whenever _toolTip is.
                c._timer.Stop();
                // Animation is switched off so the tooltip disappears at once instead of fading
                // out.
                c._toolTip.PopupAnimation = PopupAnimation.None;
                c._toolTip.IsOpen = newValue;
            }

            // マウスオーバー状態の変更を通知
            c.OnIsMouseOverChanged(newValue, oldValue);

            // マウスオーバーフォーカス状態を更新
            var isFocus = false;
            // IsMouseOverFocus becomes true only when some hovered pointer is a mouse or a pen; an
            // empty list, or one holding only other kinds of PenID, gives false and replaces the
            // default of true.
            foreach (var id in c.HoveredPenIDs)
            {
                if (id.IsMouse || id.IsPen)
                {
                    isFocus = true;
                    break;
                }
            }

            c.IsMouseOverFocus = isFocus;
        }
        #endregion

        #region IsPressed

        /// <summary>
        /// 押下
        /// </summary>
        public bool IsPressed
        {
            get
            {
                return (bool)this.GetValue(IsPressedProperty);
            }

            set
            {
                this.SetValue(IsPressedProperty, value);
            }
        }
        #endregion

        #region IsChecked

        /// <summary>
        /// ボタンの状態
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                return (bool?)this.GetValue(IsCheckedProperty);
            }

            set
            {
                this.SetValue(IsCheckedProperty, value);
            }
        }
        #endregion

        #region IsMouseOverFocus

        /// <summary>
        /// マウスオーバーにてフォーカス
        /// </summary>
        public bool IsMouseOverFocus
        {
            get
            {
                return (bool)this.GetValue(IsMouseOverFocusProperty);
            }

            set
            {
                this.SetValue(IsMouseOverFocusProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Clickイベント
        /// </summary>
        public event RoutedEventHandler Click
        {
            add
            {
                // Handlers are stored with the routed event system under ClickEvent, a bubbling
                // event, so ancestors can also handle a Click raised on this button.
                AddHandler(ClickEvent, value);
            }

            remove
            {
                this.RemoveHandler(ClickEvent, value);
            }
        }

        /// <summary>
        /// ポインタを所持
        /// </summary>
        public IList<PenID> HoveredPenIDs { get; private set; }

        /// <summary>
        /// ツールチップを表示する時間
        /// </summary>
        public int ToolTipInterval { get; set; }

        /// <summary>
        /// コマンドを実行する
        /// </summary>
        public void ExecuteCommand(PenID penId)
        {
            // Uses DrawingMenuPosition.None when the caller has no menu position to report.
            this.ExecuteCommand(penId, DrawingMenuPosition.None);
        }

        /// <summary>
        /// コマンドを実行する
        /// </summary>
        public void ExecuteCommand(PenID penId, DrawingMenuPosition position)
        {
            // A disabled button ignores the request entirely, even when Command itself could
            // execute.
            if (!this.IsEnabled)
            {
                return;
            }

            // コマンド、コマンドパラメータ引数を生成
            if (Command != null)
            {
                // The parameter is built for each call, so each execution carries the pointer that
                // triggered it.
                var parameter = CreateCommandParameter(penId, position);
                View.CommandManager.Execute(Command, parameter);
            }
        }

        /// <summary>
        /// Closes the tooltip at once, without a fade, and cancels any pending show; until the
        /// first tick has created the Popup it does nothing.
        /// </summary>
        public void CloseToolTip()
        {
            if (this._toolTip != null)
            {
                // ポップアップを閉じて、遅延解除タイマーも停止する
                this._timer.Stop();
                this._toolTip.PopupAnimation = PopupAnimation.None;
                this._toolTip.IsOpen = false;
            }
        }

        /// <summary>
        /// ツールチップ表示開始
        /// </summary>
        /// <param name="sender">操作要求オブジェクト</param>
        /// <param name="e">発生イベント</param>
        private void ShowTooltipTick(object sender, EventArgs e)
        {
            try
            {
                var timer = sender as DispatcherTimer;
                if (timer != null)
                {
                    // Stopping first makes each hover show the tooltip at most once; another show
                    // needs a new IsMouseOver change.
                    timer.Stop();
                    // If the pointer left during the delay, nothing is shown.
                    if (!IsMouseOver)
                    {
                        return;
                    }

                    // タイマーのTagにツールチップを表示するために必要な情報を格納しているので、それを取得する
                    var tags = timer.Tag as List<object>;
                    // A tag of another type, or a list shorter than three entries, is ignored
                    // rather than indexed.
                    if (tags == null || tags.Count < 3)
                    {
                        return;
                    }

                    // Index 1 is the IsMouseOver value captured when the timer was started; it
                    // decides both the animation and whether the Popup opens.
                    var isOpen = (bool)tags[1];
                    var toolTipText = tags[2] as string;
                    // With no text, or with a disabled button, nothing is shown; in that case an
                    // existing Popup is closed only when isOpen is false.
                    if (!string.IsNullOrEmpty(toolTipText) && this.IsEnabled)
                    {
                        if (this._toolTip == null)
                        {
                            // 親要素にツールチップを表示していたが、タイミングによっては表示されない。
                            // ので、未表示の画面一番上にポップアップを乗せる事で機能を実現して、
                            // 擬似的にツールチップの様に見せる。
                            this._toolTip = new Popup();
                            this._toolTip.PlacementTarget = this;
                            this._toolTip.Placement = PlacementMode.Top;
                            // AllowsTransparency lets the MenuToolTip child render transparent
                            // areas instead of sitting on an opaque window background.
                            this._toolTip.AllowsTransparency = true;
                            this._toolTip.Child = new MenuToolTip() { Text = toolTipText };
                        }
                        else
                        {
                            var newToolTip = this._toolTip;
                            if (newToolTip != null)
                            {
                                var c = newToolTip.Child as MenuToolTip;
                                if (c != null)
                                {
                                    c.Text = toolTipText;
                                }
                            }
                        }

                        // ポップアップの設定
                        if (isOpen)
                        {
                            // Fade is applied only when the user setting enables UI animation;
                            // otherwise the Popup keeps whatever animation it already had.
                            if (SettingModel.UserProperties.General.IsUIAnimationEnabled)
                            {
                                this._toolTip.PopupAnimation = PopupAnimation.Fade;
                            }
                        }
                        else
                        {
                            this._toolTip.PopupAnimation = PopupAnimation.None;
                        }

                        try
                        {
                            // Exceptions from opening the Popup are swallowed here, and anything
                            // else in this handler by the outer catch, so a failed tooltip never
                            // propagates out of the timer tick.
                            this._toolTip.IsOpen = isOpen;
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else if (!isOpen && this._toolTip != null)
                    {
                        this._toolTip.PopupAnimation = PopupAnimation.None;
                        this._toolTip.IsOpen = false;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// コマンドパラメータ引数の生成
        /// </summary>
        /// <param name="penId">ポインタ情報</param>
        /// <param name="position">メニュー位置</param>
        /// <returns>生成したコマンドパラメータ</returns>
        protected virtual object CreateCommandParameter(PenID penId, DrawingMenuPosition position)
        {
            // The result is ordered [penId, position, extra...]: for CommandParameter "Pen" it is
            // [penId, position, "Pen"], and for a CommandParameterCollection {a, b} it is [penId,
            // position, a, b], since a collection is flattened rather than nested.
            CommandParameterCollection parameter = new CommandParameterCollection();
            parameter.Add(penId);
            parameter.Add(position);

            var parameters = parameter;
            if (this.CommandParameter != null)
            {
                var param = this.CommandParameter as CommandParameterCollection;
                if (param != null)
                {
                    foreach (var item in param)
                    {
                        parameters.Add(item);
                    }
                }
                else
                {
                    parameters.Add(this.CommandParameter);
                }
            }

            return parameters;
        }

        /// <summary>
        /// マウスオーバー状態変更通知
        /// </summary>
        /// <param name="newValue">新しい値</param>
        /// <param name="oldValue">元の値</param>
        protected virtual void OnIsMouseOverChanged(bool newValue, bool oldValue)
        {
        }
    }
}
