/*
 * Provides an on-screen overlay for picking a desktop window or dragging out a region, driven by
 * pen, touch and mouse input through IPenTouchEventListener. Setting SelectionMode resets the
 * selection state, installs or removes a global mouse hook, and shows or hides the canvas.
 * Touch-down and move events track either the window under the pointer or the drag rectangle, and
 * draw an orange frame shape and a cross cursor image over it. Touch-up raises WindowSelected or
 * RegionSelected, then ends the mode either at once or after a three-second delay; Cancel raises
 * the same events flagged as cancelled. The flags _capturing and _eventRaising and a pending
 * _delayCloseTimer make the input handlers and Cancel return early while an event is being raised,
 * a touch-up is running or a delayed close is pending.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using DColor = System.Drawing.Color;
using DRectangle = System.Drawing.Rectangle;
using DPoint = System.Drawing.Point;
using WPoint = System.Windows.Point;
using WPointWin = System.Windows.Point;
using WRect = System.Windows.Rect;
using WColor = System.Windows.Media.Color;
using WDependencyObject = System.Windows.DependencyObject;
using WDependencyProperty = System.Windows.DependencyProperty;
using WDependencyPropertyChangedEventArgs = System.Windows.DependencyPropertyChangedEventArgs;
using WFrameworkElement = System.Windows.FrameworkElement;
using WImageSource = System.Windows.Media.ImageSource;
using WInputArgs = System.Windows.Input.InputEventArgs;
using WMouseButton = System.Windows.Input.MouseButton;
using WMouseEventArgs = System.Windows.Input.MouseEventArgs;
using WMouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;

using WPrintVisual = System.Windows.Media.Visual;
using WRoutedEvent = System.Windows.RoutedEvent;
using WRoutedEventArgs = System.Windows.RoutedEventArgs;
using WRoutedEventHandler = System.Windows.RoutedEventHandler;
using System.Drawing;
using WhiteBoard.Model.Service.Input;

namespace WhiteBoard.View
{
    using WpfApplicationFramework;
    using WpfApplicationFramework.Helper;
    using WhiteBoard.Model.Utility;
    using WpfApplicationFramework.View;
    using WpfApplicationFramework.View.Helper;

    /// <summary>
    /// Overlay canvas that always holds the frame shape as child 0 and the cross cursor image as
    /// child 1; OnIsEllipseRegionPropertyChanged depends on the frame being at index 0.
    /// </summary>
    class RegionSelectCanvas : Canvas, IPenTouchEventListener
    {
        /// <summary>
        /// Defaults to None; every change goes through OnSelectionModePropertyChanged, which resets
        /// the frame, the selected window and the first-touch flag.
        /// </summary>
        public static readonly WDependencyProperty SelectionModeProperty
            = WDependencyProperty.Register("SelectionMode", typeof(DesktopSelectionMode), typeof(RegionSelectCanvas),
                new System.Windows.UIPropertyMetadata(DesktopSelectionMode.None, OnSelectionModePropertyChanged));

        /// <summary>
        /// Identifies the pen allowed to drive the selection; while it is Empty, every input
        /// handler returns true without acting.
        /// </summary>
        public static readonly WDependencyProperty PenIDProperty =
            WDependencyProperty.Register("PenID", typeof(PenID), typeof(RegionSelectCanvas),
                new System.Windows.UIPropertyMetadata(PenID.Empty));

        /// <summary>
        /// Switching this replaces the frame shape with an ellipse or a rectangle of zero size.
        /// </summary>
        public static readonly WDependencyProperty IsEllipseRegionProperty =
            WDependencyProperty.Register("IsEllipseRegion", typeof(bool), typeof(RegionSelectCanvas),
                new System.Windows.UIPropertyMetadata(false, OnIsEllipseRegionPropertyChanged));

        public RegionSelectCanvas()
        {
            // Added before the cursor so that it stays at child index 0.
            _border = CreateRegionShape(false);
            _cursor = new System.Windows.Controls.Image() { Source = Resource.Image.Cursor.Cross };
            SetLeft(_cursor, 0);
            SetTop(_cursor, 0);
            Children.Add(_border);
            Children.Add(_cursor);
            // Stores the handle of the owning main window so UpdateSelectionWindow can skip the
            // overlay's own window when hit-testing the desktop.
            Loaded += (sender, e) =>
            {
                _mainWindowHandle = DependencyObjectExtensions.FindVisualAncestor<MainWindow>(this).GetWindowHandle();
            };
            
            // On each visibility change, picks the cursor and adds the handles of the main
            // window's helper dialogs to _ignoreWindows; the HashSet ignores handles that were
            // already added on earlier changes.
            IsVisibleChanged += (sender, e) =>
            {
                var mainWindow = DependencyObjectExtensions.FindVisualAncestor<MainWindow>(this);

                if (mainWindow != null)
                {
                    var vm = (MainWindowViewModel)mainWindow.DataContext;

                    // The arrow cursor is used only on a desktop board in one of the three active
                    // modes; any other case gets the dummy cursor.
                    if (vm.CurrentBoardType == Model.DrawingObject.DrawingBoardType.Desktop &&
                        (SelectionMode == DesktopSelectionMode.Window ||
                         SelectionMode == DesktopSelectionMode.TopWindow ||
                         SelectionMode == DesktopSelectionMode.Region))
                    {
                        Cursor = System.Windows.Input.Cursors.Arrow;
                    }
                    else
                    {
                        Utility.CursorUtil.SetDummyCursor(this);
                    }

                    if (mainWindow.CaptureDialog != null)
                    {
                        // Each dialog is read in its own try block so that a failing handle lookup
                        // does not stop the remaining dialogs from being added.
                        try
                        {
                            _ignoreWindows.Add(mainWindow.CaptureDialog.GetWindowHandle());
                        }
                        catch (Exception) {}
                    }

                    if (mainWindow.RecorderDialog != null)
                    {
                        try
                        {
                            _ignoreWindows.Add(mainWindow.RecorderDialog.GetWindowHandle());
                        }
                        catch (Exception) { }
                    }

                    if (mainWindow.EducationToolsDialog != null)
                    {
                        try
                        {
                            _ignoreWindows.Add(mainWindow.EducationToolsDialog.GetWindowHandle());
                        }
                        catch (Exception) { }
                    }

                    if (mainWindow.MagnifierDialog != null)
                    {
                        try
                        {
                            // The magnifier can contribute several handles, and every one of them
                            // is ignored.
                            foreach (var hWnd in mainWindow.MagnifierDialog.GetWindowHandles()) 
                            {
                                _ignoreWindows.Add(hWnd);
                            }
                        }
                        catch (Exception) { }
                    }
                }
            };
        }
        /// <summary>
        /// Explicit interface entry point: passes a null PenInfo to the shared handler and turns
        /// any exception into a false result. TouchUp and TouchMove below follow the same pattern.
        /// </summary>
        bool IPenTouchEventListener.TouchDown(object sender, PenTouchEventArgs e)
        {
            try
            {
                return OnTouchDown(null, e);

            }
            catch (Exception)
            {
                return false;
            }
        }
        bool IPenTouchEventListener.TouchUp(object sender, PenTouchEventArgs e)
        {
            try
            {
                return OnTouchUp(null, e);
            }
            catch (Exception)
            {
                return false;
            }
        }
        bool IPenTouchEventListener.TouchMove(object sender, PenTouchEventArgs e)
        {
            try
            {
                return OnTouchMove(null, e);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Marks every hooked mouse message other than WM_MOUSEMOVE as cancelled, so only pointer
        /// movement is left unflagged while a selection mode is active.
        /// </summary>
        void MouseHooked(object sender, WpfApplicationFramework.Helper.MouseHookedEventArgs e)
        {
            if ((WindowMessage.WM_MOUSEMOVE != e.Message))
            {
                e.Cancel = true;
            }
        }

        public DesktopSelectionMode SelectionMode
        {
            get { return (DesktopSelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }
        /// <summary>
        /// Resets to a blank frame, no selected window and a re-armed first touch, and always
        /// removes the hook before a mode may reinstall it, so switching between two active modes
        /// produces a fresh hook.
        /// </summary>
        static void OnSelectionModePropertyChanged(WDependencyObject d, WDependencyPropertyChangedEventArgs e)
        {
            var obj = d as RegionSelectCanvas;
            var mode = (DesktopSelectionMode)e.NewValue;
            obj._border.Width = 0;
            obj._border.Height = 0;
            obj._selectedWindow = IntPtr.Zero;
            obj._firstTouchDown = true;
            obj.SetMouseHook(false);

            if (mode == DesktopSelectionMode.Window || mode == DesktopSelectionMode.TopWindow)
            {
                obj.SetMouseHook(true);
                // Windowモードの場合はCanvasを表示して、領域の外の部分は選択できないようにする
                obj.Visibility = System.Windows.Visibility.Visible;

                if (obj.PenID.IsTouch)
                {
                    // Touch pens get a brush with alpha 1 out of 255, which is almost invisible,
                    // while other pens get a fully transparent background. UpdateSelectionWindow
                    // temporarily swaps any non-transparent brush for Transparent while it
                    // hit-tests.
                    obj.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(1, 0, 0, 0));

                }
                else
                {
                    obj.Background = System.Windows.Media.Brushes.Transparent;

                }
            }
            else if (mode == DesktopSelectionMode.Region)
            {
                obj.SetMouseHook(true);
                // Region mode always uses the alpha-1 brush, whatever the kind of pen.
                obj.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(1, 0, 0, 0));
                obj.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // None, or any other value, clears the owning pen, parks the cursor at the origin
                // and collapses the canvas.
                obj.PenID = PenID.Empty;
                obj.SetCursorPos(new System.Windows.Point(0, 0));
                obj.Visibility = System.Windows.Visibility.Collapsed;
                obj.Background = System.Windows.Media.Brushes.Transparent;
            }
        }

        public PenID PenID
        {
            get { return (PenID)GetValue(PenIDProperty); }
            set { SetValue(PenIDProperty, value); }
        }

        public bool IsEllipseRegion
        {
            get { return (bool)GetValue(IsEllipseRegionProperty); }
            set { SetValue(IsEllipseRegionProperty, value); }
        }
        static void OnIsEllipseRegionPropertyChanged(WDependencyObject d, WDependencyPropertyChangedEventArgs e)
        {
            var obj = d as RegionSelectCanvas;
            var ellipse = (bool)e.NewValue;
            // Replaces child 0, the old frame, with a zero-size shape, so any frame drawn so far
            // disappears until the next SetBorder call.
            obj.Children.RemoveAt(0);
            obj._border = obj.CreateRegionShape(ellipse);
            obj.Children.Insert(0, obj._border);
        }

        public event DesktopWindowSelectedEventHandler WindowSelected { add { AddHandler(WindowSelectedEvent, value); } remove { RemoveHandler(WindowSelectedEvent, value); } }
        public event DesktopRegionSelectedEventHandler RegionSelected { add { AddHandler(RegionSelectedEvent, value); } remove { RemoveHandler(RegionSelectedEvent, value); } }

        /// <summary>
        /// Direct routing means that only handlers attached to this canvas receive the event.
        /// </summary>
        public static readonly WRoutedEvent WindowSelectedEvent = System.Windows.EventManager.RegisterRoutedEvent("WindowSelected", System.Windows.RoutingStrategy.Direct, typeof(DesktopWindowSelectedEventHandler), typeof(RegionSelectCanvas));
        public static readonly WRoutedEvent RegionSelectedEvent = System.Windows.EventManager.RegisterRoutedEvent("RegionSelected", System.Windows.RoutingStrategy.Direct, typeof(DesktopRegionSelectedEventHandler), typeof(RegionSelectCanvas));

        /// <summary>
        /// Ends an active selection without a result: it raises the mode's event with IsCanceled
        /// set, a zero handle or WRect.Empty, then sets None. It does nothing while a delayed close
        /// is pending, while an event is being raised, or when no mode is active. Exceptions are
        /// swallowed.
        /// </summary>
        public void Cancel()
        {
            try
            {
                if (_delayCloseTimer != null)
                {
                    return;
                }
                if (_eventRaising)
                {
                    return;
                }

                if (SelectionMode == DesktopSelectionMode.Window || SelectionMode == DesktopSelectionMode.TopWindow)
                {
                    _cursor.Visibility = System.Windows.Visibility.Hidden;

                    SetMouseHook(false);

                    // The flag is cleared in finally, so a throwing handler cannot leave the
                    // canvas permanently blocked.
                    _eventRaising = true;
                    try
                    {
                        var e = new DesktopWindowSelectedEventArgs(IntPtr.Zero, WindowSelectedEvent);
                        e.IsCanceled = true;
                        RaiseEvent(e);
                    }
                    finally
                    {
                        _eventRaising = false;
                    }

                    // Runs OnSelectionModePropertyChanged, which clears PenID and collapses the
                    // canvas.
                    SelectionMode = DesktopSelectionMode.None;
                }

                else if (SelectionMode == DesktopSelectionMode.Region)
                {
                    _cursor.Visibility = System.Windows.Visibility.Hidden;

                    SetMouseHook(false);

                    try
                    {
                        _eventRaising = true;

                        DesktopRegionSelectedEventArgs e = new DesktopRegionSelectedEventArgs(WRect.Empty, RegionSelectedEvent);
                        e.IsCanceled = true;
                        RaiseEvent(e);
                    }
                    finally
                    {
                        _eventRaising = false;
                    }

                    // Cleared so that the next Region session starts a new drag rather than
                    // continuing from the old anchor.
                    _selectStartPos = null;
                    SelectionMode = DesktopSelectionMode.None;
                }
            }
            catch (Exception)
            {

            }
        }



        /// <summary>
        /// Builds an unfilled frame with a 2-pixel orange stroke and zero size; the SetBorder
        /// overloads later place and size it.
        /// </summary>
        System.Windows.Shapes.Shape CreateRegionShape(bool ellipse)
        {
            System.Windows.Shapes.Shape retVal;
            if (ellipse)
            {
                retVal = new System.Windows.Shapes.Ellipse();
            }
            else
            {
                retVal = new System.Windows.Shapes.Rectangle();
            }
            retVal.Width = 0;
            retVal.Height = 0;
            retVal.Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 80, 0));
            retVal.StrokeThickness = 2;
            retVal.SnapsToDevicePixels = true;
            return retVal;
        }

        /// <summary>
        /// Returns false while a touch-up is running, a delayed close is pending or an event is
        /// being raised, and true otherwise, including for events from a pen other than PenID.
        /// </summary>
        bool OnTouchDown(PenInfo penInfo, PenTouchEventArgs e)
        {
            if (_capturing)
                return false;
            if (_delayCloseTimer != null)
            {
                return false;
            }
            if (_eventRaising)
            {
                return false;
            }

            // When the owning pen is a touch pen, the first touch-down after a mode change adopts
            // the incoming touch id. This lets whichever finger lands first take over, once per
            // mode change.
            if (PenID.IsTouch && e.PenID.IsTouch && _firstTouchDown)
            {
                PenID = e.PenID;
                _firstTouchDown = false;
            }
            // For example, if PenID is Empty, or the event comes from a different pen, the handler
            // returns true and nothing changes.
            if (PenID.IsEmpty || PenID != e.PenID)
            {
                return true;
            }

            if (SelectionMode == DesktopSelectionMode.Window || SelectionMode == DesktopSelectionMode.TopWindow)
            {
                // The cross image is shown only for non-touch pens in window modes.
                if (PenID.IsTouch == false)
                {
                    if (_cursor.Visibility != System.Windows.Visibility.Visible)
                    {
                        _cursor.Visibility = System.Windows.Visibility.Visible;
                    }
                }

                // マウスカーソル位置から選択中のウィンドウを取得
                Action proc = () =>
                {

                    // If the hit window is one of the ignored dialogs, the previous selection is
                    // restored, so the frame does not jump onto the tool windows.
                    IntPtr prevSelectedWindow;
                    if (UpdateSelectionWindow(e.Location, out prevSelectedWindow))
                    {
                        if (_ignoreWindows.Contains(_selectedWindow))
                        {
                            _selectedWindow = prevSelectedWindow;
                        }
                        SetBorder(_selectedWindow, SelectionMode == DesktopSelectionMode.TopWindow);
                        SetCursorPos(e.Location.ToWindowsPoint());
                    }
                };
                // Touch input is deferred to the dispatcher when the IsWindows8 extension reports
                // true for the OS version; in every other case the lookup runs synchronously.
                if (e.PenID.IsTouch && Environment.OSVersion.IsWindows8())
                {
                    Dispatcher.BeginInvoke(proc);
                }
                else
                {
                    proc();

                }
            }
            else if (SelectionMode == DesktopSelectionMode.Region)
            {
                if (_cursor.Visibility != System.Windows.Visibility.Visible)
                {
                    _cursor.Visibility = System.Windows.Visibility.Visible;
                }
                // The anchor is set only once per drag; later touch-downs with the anchor already
                // set leave it and the frame untouched.
                if (_selectStartPos == null)
                {
                    _selectStartPos = e.Location.ToWindowsPoint();
                    SetBorder(_selectStartPos.Value, e.Location.ToWindowsPoint());
                }
            }
            return true;
        }

         /// <summary>
         /// Sets _capturing for the whole body, including its DoEvents and sleep calls, so that any
         /// handler entered in the meantime returns false; finally always clears the flag.
         /// </summary>
         bool OnTouchUp(PenInfo penInfo, PenTouchEventArgs e)
        {
            if (_capturing)
                return false;
            try 
            {
                _capturing = true;
                if (_delayCloseTimer != null)
                {
                    return false;
                }
                if (_eventRaising)
                {
                    return false;
                }
                // This check comes after _capturing is set, but the finally block still resets the
                // flag on this early return.
                if (PenID.IsEmpty || PenID != e.PenID)
                {
                    return true;
                }

                if (SelectionMode == DesktopSelectionMode.Window || SelectionMode == DesktopSelectionMode.TopWindow)
                {
                    // A touch-up with no selected window does nothing and leaves the mode active,
                    // so the user can try again.
                    if (_selectedWindow != IntPtr.Zero)
                    {
                        _cursor.Visibility = System.Windows.Visibility.Hidden;
                        DispatcherHelper.DoEvents();

                        SetMouseHook(false);

                        _eventRaising = true;
                        DesktopWindowSelectedEventArgs e2;
                        try
                        {
                            // If RaiseEvent throws, finally clears _eventRaising and the exception
                            // reaches the interface wrapper, which returns false.
                            e2 = new DesktopWindowSelectedEventArgs(_selectedWindow, WindowSelectedEvent);
                            e2.ClickLocation = e.Location.ToWindowsPoint();
                            RaiseEvent(e2);
                        }
                        finally
                        {
                            _eventRaising = false;
                        }
                        _selectedWindow = IntPtr.Zero;

                        // A handler can set IsSelectionFrameDelayClose to keep the frame visible
                        // for three seconds instead of closing at once.
                        if (e2.IsSelectionFrameDelayClose)
                        {
                            DelayClose();
                        }
                        else
                        {
                            SelectionMode = DesktopSelectionMode.None;
                        }
                    }
                }
                else if (SelectionMode == DesktopSelectionMode.Region && _selectStartPos != null)
                {
                    _cursor.Visibility = System.Windows.Visibility.Hidden;
                    DispatcherHelper.DoEvents();

                    // The frame is drawn inflated by FRAME_MARGIN, but the rectangle returned, and
                    // reported in the event, is the bare span between the anchor and the release
                    // point.
                    WRect region = SetBorder(_selectStartPos.Value, e.Location.ToWindowsPoint());
                    SetMouseHook(false);

                    DesktopRegionSelectedEventArgs e2;
                    try
                    {
                        _eventRaising = true;

                        // Blocks the UI thread for at least about 100 ms, 10 rounds of 10 ms,
                        // calling DoEvents before each sleep, before the region event is raised.
                        for (int i = 0; i < 10; i++)
                        {
                            DispatcherHelper.DoEvents();
                            System.Threading.Thread.Sleep(10);

                        }
                        e2 = new DesktopRegionSelectedEventArgs(region, RegionSelectedEvent);
                        RaiseEvent(e2);
                    }
                    finally
                    {
                        _eventRaising = false;
                    }
                    _selectStartPos = null;
                    
                    if (e2.IsSelectionFrameDelayClose)
                    {
                        // The almost-opaque Region background is dropped while the frame stays
                        // visible during the delayed close.
                        Background = System.Windows.Media.Brushes.Transparent;
                        DelayClose();
                    }
                    else
                    {
                        SelectionMode = DesktopSelectionMode.None;
                    }
                }
            
                return true;
            }
            finally
            {
                _capturing = false;
                Trace.WriteLine("mouse up");
            }
        }

         /// <summary>
         /// Uses the same guards and pen filter as OnTouchDown, but only updates the frame and
         /// cursor; it never raises events.
         /// </summary>
         bool OnTouchMove(PenInfo penInfo, PenTouchEventArgs e)
        {
            if (_capturing)
                return false;
            if (_delayCloseTimer != null)
            {
                return false;
            }
            if (_eventRaising)
            {
                return false;
            }

            if (PenID.IsEmpty || PenID != e.PenID)
            {
                return true;
            }

            if (SelectionMode == DesktopSelectionMode.Window || SelectionMode == DesktopSelectionMode.TopWindow)
            {
                if (PenID.IsTouch == false)
                {
                    if (_cursor.Visibility != System.Windows.Visibility.Visible)
                    {
                        _cursor.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                IntPtr prevSelectedWindow;
                // Window tracking on movement applies only to non-touch pens; a touch pen picks
                // its window on touch-down alone.
                if (!e.PenID.IsTouch && UpdateSelectionWindow(e.Location, out prevSelectedWindow))
                {
                    if (_ignoreWindows.Contains(_selectedWindow))
                    {
                        _selectedWindow = prevSelectedWindow;
                    }
                    SetBorder(_selectedWindow, SelectionMode == DesktopSelectionMode.TopWindow);
                    SetCursorPos(e.Location.ToWindowsPoint());
                }
            }
            else if (SelectionMode == DesktopSelectionMode.Region)
            {
                if (_cursor.Visibility != System.Windows.Visibility.Visible)
                {
                    _cursor.Visibility = System.Windows.Visibility.Visible;
                }
                // Pushes the cursor outward past the dragged corner by FRAME_MARGIN. For example,
                // with the anchor at (100,100) and the pointer at (150,80), X moves right to 154
                // and Y moves up to 76. Without an anchor, the cursor follows the pointer exactly.
                WPoint p = e.Location.ToWindowsPoint();
                if (_selectStartPos != null)
                {
                    SetBorder(_selectStartPos.Value, e.Location.ToWindowsPoint());
                    if (p.X <= _selectStartPos.Value.X)
                    {
                        p.X -= FRAME_MARGIN;
                    }
                    else
                    {
                        p.X += FRAME_MARGIN;
                    }
                    if (p.Y <= _selectStartPos.Value.Y)
                    {
                        p.Y -= FRAME_MARGIN;
                    }
                    else
                    {
                        p.Y += FRAME_MARGIN;
                    }
                }
                SetCursorPos(p);
            }
            return true;
        }

        /// <summary>
        /// Hit-tests the desktop at pos with the overlay's background made transparent, then
        /// restores the background in finally. It repeats the same query up to 1000 times until the
        /// result differs from the main window handle. On success it shifts _selectedWindow into
        /// prevSelectedWindow; on failure it reports zero and leaves _selectedWindow unchanged.
        /// </summary>
        bool UpdateSelectionWindow(DPoint pos, out IntPtr prevSelectedWindow)
        {
            System.Windows.Media.Brush prevBackground = null;
            if (Background != System.Windows.Media.Brushes.Transparent)
            {
                prevBackground = Background;
                Background = System.Windows.Media.Brushes.Transparent;
                DispatcherHelper.DoEvents();
            }
            try
            {
                for (int i = 0; i < 1000; i++)
                {
                    var targetWindow = PInvokeUtil.FindWindowAtPoint(pos.X, pos.Y, true);
                    if (SelectionMode == DesktopSelectionMode.TopWindow)
                    {
                        // In TopWindow mode, the hit is replaced by its root owner, following the
                        // Win32 GA_ROOTOWNER rule of walking up the parent and owner chains.
                        targetWindow = PInvokeUtil.GetAncestor(targetWindow, GA_ROOTOWNER);
                    }
                    if (targetWindow != _mainWindowHandle)
                    {
                        prevSelectedWindow = _selectedWindow;
                        _selectedWindow = targetWindow;
                        return true;
                    }
                }
                prevSelectedWindow = IntPtr.Zero;
                return false;
            }
            finally
            {
                if (prevBackground != null)
                {
                    Background = prevBackground;
                    DispatcherHelper.DoEvents();
                }
            }
        }

        /// <summary>
        /// Frames a window: it reads the screen rectangle, clips it to the primary screen, then
        /// grows it by FRAME_WIDTH on each side. For example, a window at (-10,50) sized 300×200 is
        /// clipped to (0,50,290,200) and drawn at (-2,48,294,204). A zero handle leaves the
        /// rectangle at zeros, which gives (-2,-2,4,4).
        /// </summary>
        WRect SetBorder(IntPtr hwnd, bool topLevelWindow)
        {
            if (topLevelWindow)
            {
                hwnd = PInvokeUtil.GetAncestor(hwnd, GA_ROOTOWNER);
            }
            PInvokeUtil.RECT r = new PInvokeUtil.RECT();
            if (hwnd != IntPtr.Zero)
            {
                PInvokeUtil.GetWindowRect(new HandleRef(this, hwnd), out r);
            }
            WRect bounds = new WRect(r.X, r.Y, r.Width, r.Height);

            DRectangle zone = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            if (bounds.X < zone.X)
            {
                // Trims the part that lies left of the screen before moving X, and Math.Max keeps
                // the width from going negative when the window is entirely off-screen.
                bounds.Width = Math.Max(0, bounds.Width - (zone.X - bounds.X));
                bounds.X = zone.X;
            }
            if (bounds.Right > zone.Right)
            {
                bounds.Width = Math.Max(0, zone.Right - bounds.X);
            }
            if (bounds.Y < zone.Y)
            {
                bounds.Height = Math.Max(0, bounds.Height - (zone.Y - bounds.Y));
                bounds.Y = zone.Y;
            }
            if (bounds.Bottom > zone.Bottom)
            {
                bounds.Height = Math.Max(0, zone.Bottom - bounds.Y);
            }
            bounds.Inflate(FRAME_WIDTH, FRAME_WIDTH);
            SetBorder(bounds);
            return bounds;
        }
        /// <summary>
        /// Framing a drag: WRect normalizes the two corners, so dragging in any direction works.
        /// For example, (50,30) to (10,10) is drawn as (6,6,48,28) and returned as (10,10,40,20).
        /// </summary>
        WRect SetBorder(WPointWin startPos, WPointWin endPos)
        {
            WRect retVal = new WRect(startPos, endPos);
            retVal.Inflate(FRAME_MARGIN, FRAME_MARGIN);
            SetBorder(retVal);
            retVal.Inflate(-FRAME_MARGIN, -FRAME_MARGIN);
            return retVal;
        }
        /// <summary>
        /// Positions and sizes the frame shape in canvas coordinates; the value is taken as given,
        /// with no clipping.
        /// </summary>
        void SetBorder(WRect bounds)
        {
            System.Windows.Controls.Canvas.SetLeft(_border, bounds.X);
            System.Windows.Controls.Canvas.SetTop(_border, bounds.Y);
            _border.Width = bounds.Width;
            _border.Height = bounds.Height;
        }
        /// <summary>
        /// Centers the cursor image on pos; before the first layout, ActualWidth and ActualHeight
        /// are 0, so the top-left corner lands on the point.
        /// </summary>
        void SetCursorPos(WPoint pos)
        {
            System.Windows.Controls.Canvas.SetLeft(_cursor, pos.X - _cursor.ActualWidth / 2);
            System.Windows.Controls.Canvas.SetTop(_cursor, pos.Y - _cursor.ActualHeight / 2);
        }

        /// <summary>
        /// Replaces any pending timer with a new three-second one. The DispatcherTimer constructor
        /// that takes a callback starts it at once. While the timer field is non-null, input
        /// handlers and Cancel return early; when it fires, it clears itself and sets None.
        /// </summary>
        void DelayClose()
        {
            if (_delayCloseTimer != null)
                _delayCloseTimer.Stop();

            _delayCloseTimer = new System.Windows.Threading.DispatcherTimer(
                TimeSpan.FromSeconds(3),
                System.Windows.Threading.DispatcherPriority.Background,
                (s, ev) =>
                {
                    if (_delayCloseTimer != null)
                    {
                        _delayCloseTimer.Stop();
                        _delayCloseTimer = null;
                    }
                    SelectionMode = DesktopSelectionMode.None;
                },
                Dispatcher);
        }

        /// <summary>
        /// Idempotent: creating an existing hook or removing an absent one is a no-op, and the
        /// method returns true only when the hook state actually changed.
        /// </summary>
        bool SetMouseHook(bool set)
        {
            if (set)
            {
                if (_mouseHook == null)
                {
                    _mouseHook = new WpfApplicationFramework.Helper.MouseHook(MouseHooked);
                    return true;
                }
            }
            else
            {
                if (_mouseHook != null)
                {
                    _mouseHook.Dispose();
                    _mouseHook = null;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// FRAME_WIDTH pads window frames. FRAME_MARGIN pads region frames and offsets the cursor.
        /// GA_ROOTOWNER is the Win32 flag value passed to GetAncestor.
        /// </summary>
        private const int FRAME_WIDTH = 2;
        private const int FRAME_MARGIN = 4;
        private const uint GA_ROOTOWNER = 3;

        System.Windows.Shapes.Shape _border;
        /// <summary>
        /// Null when no drag is in progress; it is set on touch-down in Region mode and cleared on
        /// touch-up or cancel.
        /// </summary>
        WPoint? _selectStartPos;
        /// <summary>
        /// IntPtr.Zero means no window is currently chosen, and OnTouchUp raises nothing in that
        /// case.
        /// </summary>
        IntPtr _selectedWindow;
        WpfApplicationFramework.Helper.MouseHook _mouseHook;
        System.Windows.Threading.DispatcherTimer _delayCloseTimer;

        System.Windows.Controls.Image _cursor;

        IntPtr _mainWindowHandle;

        /// <summary>
        /// Handles of helper dialogs that the window selection must not land on; entries are only
        /// ever added.
        /// </summary>
        HashSet<IntPtr> _ignoreWindows = new HashSet<IntPtr>();

        /// <summary>
        /// True while WindowSelected or RegionSelected is being raised; it blocks input handling
        /// and Cancel so that handlers cannot re-enter.
        /// </summary>
        bool _eventRaising;
        bool _capturing;
        /// <summary>
        /// Re-armed by every SelectionMode change so that one touch pen can be adopted per session.
        /// </summary>
        bool _firstTouchDown=true;
    }
}
