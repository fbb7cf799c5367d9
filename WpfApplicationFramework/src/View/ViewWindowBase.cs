/*
 * Window base for views. On construction it wires load, unload and data-context handlers, applies
 * an optional owner and sets the default chrome flags. When the class carries a ViewAttribute with
 * AutoRegister, it also adds itself to the IApplicationService view list until Closed. When the
 * DataContext becomes an IViewModel, one InteractionMessageTrigger filled by
 * OnAddDefaultTriggerActions is attached and rebound to the view model's messenger on each change.
 * The chrome flags become native window styles only in OnSourceInitialized, and HookWndProc routes
 * native messages through position clamping and display-change handling before the overridable
 * WndProc.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interactivity;
using TriggerActionCollection = System.Windows.Interactivity.TriggerActionCollection;
using TriggerCollection = System.Windows.Interactivity.TriggerCollection;
using System.Windows.Interop;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Messaging.Actions;
using WpfApplicationFramework.Messaging.Actions.IO;
using WpfApplicationFramework.Messaging.Actions.Windows;
using WpfApplicationFramework.Service;
using WpfApplicationFramework.Service.Application;
using System.Windows.Media;
using WpfApplicationFramework.View.Helper;
using WpfApplicationFramework.View.Utility;


namespace WpfApplicationFramework.View
{
    public class ViewWindowBase : Window, IView
    {

        #region Fields



        /// <summary>
        /// Trigger created on the first IViewModel data context that yields at least one action; it
        /// is kept so later data-context changes rebind this same trigger instead of adding
        /// another.
        /// </summary>
        private InteractionMessageTrigger _defaultTrigger;

        /// <summary>
        /// Backing values for HasMinimizeBox and HasMaximizeBox, read when the native styles are
        /// applied in OnSourceInitialized.
        /// </summary>
        private bool _hasMinimizeBoxEnabled = true;
        private bool _hasMaximizeBoxEnabled = true;

        /// <summary>
        /// Last state passed to EnableCloseBox, EnableMinimizeBox or EnableMaximizeBox; the
        /// minimize and maximize values are also reset whenever HasMinimizeBox or HasMaximizeBox is
        /// set.
        /// </summary>
        private bool _isCloseBoxEnabled = true;
        private bool _isMinimizeBoxEnabled = true;
        private bool _isMaximizeBoxEnabled = true;

        /// <summary>
        /// Hook delegate held while HookWndProc has it installed. HwndSource keeps its hooks
        /// through weak references, so this field is what keeps the delegate alive, and it lets the
        /// same instance be removed later.
        /// </summary>
        private HwndSourceHook _wndProc;
        /// <summary>
        /// Render mode the window had before the first RenderMode change; it is null until then and
        /// null again after the Closing handler restores it.
        /// </summary>
        private RenderMode? _orgRenderMode;




        #endregion

        #region Constructor

        /// <summary>
        /// Handlers are attached before anything else. The chrome defaults are set here, before any
        /// subclass constructor body runs, so a subclass such as ViewDialogBase can override them.
        /// Registration with the application service comes last.
        /// </summary>
        public ViewWindowBase()
        {
            this.SetEventHandler();

            this.ShowSystemMenu = true;
            this.ShowIcon = true;
            this.HasMinimizeBox = true;
            this.HasMaximizeBox = true;
            this.AutoMovableBounds = false;

            this.RegisterView();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewWindowBase"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public ViewWindowBase(Window owner)
        {
            // Same sequence as the parameterless constructor, with the owner applied between
            // handler wiring and the chrome defaults.
            this.SetEventHandler();

            this.SetOwner(owner);

            this.ShowSystemMenu = true;
            this.ShowIcon = true;
            this.HasMinimizeBox = true;
            this.HasMaximizeBox = true;
            this.AutoMovableBounds = false;

            this.RegisterView();
        }

        /// <summary>
        /// Overload for a native owner handle, which SetOwner assigns through WindowInteropHelper
        /// rather than through the WPF Owner property.
        /// </summary>
        public ViewWindowBase(IntPtr owner)
        {
            this.SetEventHandler();

            this.SetOwner(owner);

            this.ShowSystemMenu = true;
            this.ShowIcon = true;
            this.HasMinimizeBox = true;
            this.HasMaximizeBox = true;
            this.AutoMovableBounds = false;

            this.RegisterView();
        }



        #endregion

        #region Property

        #region View

        /// <summary>
        /// Takes the name from the first ViewAttribute declared directly on the runtime type
        /// (inherit is false). A subclass without its own attribute therefore reports an empty
        /// string, not its base class's name.
        /// </summary>
        public string ViewName
        {
            get
            {
                string viewName = string.Empty;
                object[] attributes = GetType().GetCustomAttributes(typeof(ViewAttribute), false);
                if (attributes != null && attributes.Length > 0)
                {
                    viewName = ((ViewAttribute)attributes[0]).Name;
                }

                return viewName;
            }
        }

        public IntPtr GetWindowHandle()
        {
            return new Win32Window(this).Handle;
        }

        #endregion

        #region 外觀設定

        /// <summary>
        /// 是否可改變系統選單狀態
        /// </summary>
        public bool ShowSystemMenu { get; set; }

        /// <summary>
        /// 是否顯示 Icon
        /// </summary>
        public bool ShowIcon { get; set; }

        /// <summary>
        /// 是否顯示最小化按鈕
        /// </summary>
        public bool HasMinimizeBox
        {
            get
            {
                return this._hasMinimizeBoxEnabled;
            }
            set
            {
                // Setting the flag also resets the matching enabled flag kept by
                // EnableMinimizeBox, so the two agree until that method is called again.
                this._hasMinimizeBoxEnabled = value;
                this._isMinimizeBoxEnabled = value;
            }
        }

        /// <summary>
        /// 是否顯最大化按鈕
        /// </summary>
        public bool HasMaximizeBox
        {
            get
            {
                return this._hasMaximizeBoxEnabled;
            }
            set
            {
                this._hasMaximizeBoxEnabled = value;
                this._isMaximizeBoxEnabled = value;
            }
        }

        /// <summary>
        /// Screen-pixel rectangle the window may be dragged within; it is used only while the
        /// window procedure hook is installed. Null means no clamping unless AutoMovableBounds is
        /// set.
        /// </summary>
        public Int32Rect? MovableBounds { get; set; }

        /// <summary>
        /// When true, the primary screen's bounds replace MovableBounds on every move message.
        /// </summary>
        public bool AutoMovableBounds { get; set; }

        #endregion

        #region 多點觸控設定

        /// <summary>
        /// 呈現模式
        /// </summary>
        public RenderMode RenderMode
        {
            get
            {
                // Reads the composition target of the window's HwndSource, so this property can be
                // used only once the window has a native source.
                HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
                HwndTarget target = source.CompositionTarget;

                return target.RenderMode;
            }
            set
            {
                HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
                HwndTarget target = source.CompositionTarget;

                // Only a real change does anything. The first change records the original mode and
                // adds a Closing handler that puts it back.
                if (target.RenderMode != value)
                {
                    if (!_orgRenderMode.HasValue)
                    {
                        _orgRenderMode = target.RenderMode;
                        Closing += new CancelEventHandler((sender, e) =>
                        {
                            // A cancelled close leaves the changed mode in place, since the window
                            // stays open.
                            if (e.Cancel)
                                return;

                            HwndSource s = PresentationSource.FromVisual(this) as HwndSource;

                            // After restoring, the saved mode is cleared. A later change therefore
                            // records the then-current mode again and adds another Closing
                            // handler.
                            if (_orgRenderMode.HasValue &&
                                s.CompositionTarget.RenderMode != _orgRenderMode.Value)
                            {
                                s.CompositionTarget.RenderMode = _orgRenderMode.Value;
                                _orgRenderMode = null;
                            }
                        });
                    }

                    target.RenderMode = value;
                }
            }
        }

        #endregion

        protected WpfApplicationFramework.Service.Application.IApplicationService AppService
        {
            get
            {
                // Resolved from ServiceProvider.Default on every access rather than cached.
                return ServiceProvider.Default.GetService<WpfApplicationFramework.Service.Application.IApplicationService>(typeof(WpfApplicationFramework.Service.Application.IApplicationService));
            }
        }
        #endregion

        #region Function

        public void EnableCloseBox(bool enable)
        {
            // Grays or re-enables the Close item of the window's system menu; MF_ENABLED is 0, so
            // passing it clears the gray state. The menu is fetched from the window handle, which
            // must already exist.
            WindowInteropHelper windowIntPtr = new WindowInteropHelper(this);
            IntPtr windowSystemMenuHandle = Win32API.GetSystemMenu(windowIntPtr.Handle, false);
            Win32API.EnableMenuItem(windowSystemMenuHandle, Win32API.SC_CLOSE, (uint)(enable ? Win32API.MF_ENABLED : Win32API.MF_GRAYED));

            this._isCloseBoxEnabled = enable;
        }

        public void EnableMinimizeBox(bool enable)
        {
            // Same as EnableCloseBox but for the Minimize item; only the system menu entry
            // changes, and the WS_MINIMIZEBOX style set in OnSourceInitialized is untouched.
            WindowInteropHelper windowIntPtr = new WindowInteropHelper(this);
            IntPtr windowSystemMenuHandle = Win32API.GetSystemMenu(windowIntPtr.Handle, false);
            Win32API.EnableMenuItem(windowSystemMenuHandle, Win32API.SC_MINIMIZE, (uint)(enable ? Win32API.MF_ENABLED : Win32API.MF_GRAYED));

            this._isMinimizeBoxEnabled = enable;
        }

        public void EnableMaximizeBox(bool enable)
        {
            // Same as EnableCloseBox but for the Maximize item; the WS_MAXIMIZEBOX style bit is
            // left as it is.
            WindowInteropHelper windowIntPtr = new WindowInteropHelper(this);
            IntPtr windowSystemMenuHandle = Win32API.GetSystemMenu(windowIntPtr.Handle, false);
            Win32API.EnableMenuItem(windowSystemMenuHandle, Win32API.SC_MAXIMIZE, (uint)(enable ? Win32API.MF_ENABLED : Win32API.MF_GRAYED));

            this._isMaximizeBoxEnabled = enable;
        }

        public bool EnableToggleTouchEffect(bool enable)
        {
            // Hands the HwndSource handle to MultiTouchUtil.EnableToggleTouchEffect and returns
            // its result; it needs the source, so call it only after the window is initialized.
            var source = PresentationSource.FromVisual(this) as HwndSource;

            return WpfApplicationFramework.View.Utility.MultiTouchUtil.EnableToggleTouchEffect(source.Handle, enable);
        }
        #endregion

        #region Private

        /// <summary>
        /// Takes object so both owner-taking constructors share one path. A Window becomes the WPF
        /// Owner, a boxed IntPtr becomes the native owner through WindowInteropHelper, and null or
        /// any other type is ignored.
        /// </summary>
        private void SetOwner(object owner)
        {
            if (owner != null)
            {
                // 設定 WPF Owner
                if (owner is Window)
                {
                    this.Owner = (Window)owner;
                }
                else if (owner is IntPtr)
                {
                    WindowInteropHelper helper = new WindowInteropHelper(this);
                    helper.Owner = (IntPtr)owner;
                }
            }
        }

        private void SetEventHandler()
        {
            // Loaded and Unloaded are forwarded to the virtual OnLoaded and OnUnloaded, which
            // subclasses override.
            this.Loaded += (sender, e) =>
            {
                this.OnLoaded(sender, e);
            };

            this.Unloaded += (sender, e) =>
            {
                this.OnUnloaded(sender, e);
            };

            this.DataContextChanged += (sender, e) =>
            {
                IViewModel oldViewModel = e.OldValue as IViewModel;
                IViewModel newViewModel = e.NewValue as IViewModel;

                // When the previous context was a view model, its messenger binding is cleared
                // first so the trigger stops following the old messenger.
                if (oldViewModel != null && this._defaultTrigger != null)
                {
                    BindingOperations.ClearBinding(this._defaultTrigger, InteractionMessageTrigger.MessengerProperty);
                }

                if (newViewModel != null)
                {
                    TriggerCollection triggers = Interaction.GetTriggers(this);

                    InteractionMessageTrigger trigger = null;
                    // The trigger is built once: OnAddDefaultTriggerActions fills it, and it is
                    // added to the window's Interaction triggers and remembered only if it
                    // received at least one action.
                    if (this._defaultTrigger == null)
                    {
                        trigger = new InteractionMessageTrigger();

                        this.OnAddDefaultTriggerActions(trigger.Actions);
                        if (trigger.Actions.Count > 0)
                        {
                            triggers.Add(trigger);
                            this._defaultTrigger = trigger;
                        }
                    }
                    else
                    {
                        // Reuses the trigger already sitting in the Interaction triggers
                        // collection.
                        trigger = triggers[triggers.IndexOf(this._defaultTrigger)] as InteractionMessageTrigger;
                    }

                    // The binding path is the property name that
                    // PropertySupport.ExtractPropertyName takes from the Messenger lambda; the
                    // trigger's Messenger property is bound to it on every change to a view model.
                    Binding binding = new Binding(PropertySupport.ExtractPropertyName(() => newViewModel.Messenger));

                    BindingOperations.SetBinding(trigger, InteractionMessageTrigger.MessengerProperty, binding);
                }
            };
        }

        private void RegisterView()
        {

            object[] attributes = this.GetType().GetCustomAttributes(typeof(ViewAttribute), false);

            // Registration happens only when the runtime type itself declares a ViewAttribute with
            // AutoRegister set. The matching removal is tied to Closed, so the window stays in
            // Views until it closes.
            if (attributes == null || attributes.Length == 0 || !((ViewAttribute)attributes[0]).AutoRegister)
            {
                return;
            }

            WpfApplicationFramework.Service.Application.IApplicationService service = ServiceProvider.Default.GetService<WpfApplicationFramework.Service.Application.IApplicationService>(typeof(WpfApplicationFramework.Service.Application.IApplicationService));

            // 若找到 IApplicationService 的服務, 則自動註冊該視窗
            if (service != null)
            {
                service.Views.Add(this);
                this.Closed += (sender, e) => this.UnregisterView();
            }

        }

        private void UnregisterView()
        {
            // Looks the service up again at close time instead of holding the one used for
            // registration.
            WpfApplicationFramework.Service.Application.IApplicationService service = ServiceProvider.Default.GetService<WpfApplicationFramework.Service.Application.IApplicationService>(typeof(WpfApplicationFramework.Service.Application.IApplicationService));

            // 若找到 IApplicationService 的服務, 則自動移除該視窗
            if (service != null)
            {
                service.Views.Remove(this);
            }
        }

        /// <summary>
        /// Window-procedure hook installed by HookWndProc. It handles two messages itself, then
        /// passes every message on to the virtual WndProc and returns that result. Subclasses
        /// therefore still see messages already marked handled here.
        /// </summary>
        private IntPtr WndProcInternal(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {

            switch (msg)
            {
                // For this message lParam points to the proposed window rectangle. The rectangle
                // is clamped to the chosen bounds, and handled is set to whether it was changed.
                case 0x0216:
                    {
                        var posBounds = this.MovableBounds;
                        if (this.AutoMovableBounds)
                        {
                            // AutoMovableBounds takes priority over an explicit MovableBounds.
                            posBounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds.ToInt32Rect();
                        }

                        if (posBounds != null)
                        {
                            handled = this.RestrictWindowPosition(lParam, posBounds.Value);
                        }

                        break;
                    }
                case 0x007E:
                    {
                        try
                        {
                            // lParam packs the new width in its low 16 bits and the height in the
                            // next 16. For example, 0x04380780 gives 1920 by 1080; wParam is
                            // passed as the bpp argument.
                            System.Drawing.Size displaySize = new System.Drawing.Size(lParam.ToInt32() & 0xFFFF, lParam.ToInt32() >> 16 & 0xFFFF);

                            // Runs inside a catch-all, so an exception from unpacking or from
                            // OnDisplayChange is discarded and the message still reaches WndProc.
                            this.OnDisplayChange(displaySize, wParam.ToInt32());
                        }
                        catch { }

                        break;
                    }
            }

            return this.WndProc(hwnd, msg, wParam, lParam, ref handled);
        }

        /// <summary>
        /// Clamps the native rectangle edge by edge while keeping its width and height, writes it
        /// back only if something moved, and returns whether it did. For example, left -50 and
        /// right 750 (width 800) with bounds X 0 become left 0 and right 800. Right and bottom are
        /// checked after left and top, so a window larger than the bounds ends up aligned to
        /// GetRight() and GetBottom().
        /// </summary>
        private bool RestrictWindowPosition(IntPtr lParam, Int32Rect movableBounds)
        {
            // PtrToStructure maps the native memory onto RECT's fields in their declared order:
            // left, top, right, bottom.
            Win32API.RECT posRect = (Win32API.RECT)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(Win32API.RECT));
            bool isModified = false;

            int w = posRect.Width;
            int h = posRect.Height;

            if (posRect.left < movableBounds.X)
            {
                posRect.left = movableBounds.X;
                posRect.right = posRect.left + w;
                isModified = true;
            }
            if (posRect.top < movableBounds.Y)
            {
                posRect.top = movableBounds.Y;
                posRect.bottom = posRect.top + h;
                isModified = true;
            }
            if (posRect.right > movableBounds.GetRight())
            {
                posRect.right = movableBounds.GetRight();
                posRect.left = posRect.right - w;
                isModified = true;
            }
            if (posRect.bottom > movableBounds.GetBottom())
            {
                posRect.bottom = movableBounds.GetBottom();
                posRect.top = posRect.bottom - h;
                isModified = true;
            }

            if (isModified)
            {
                // fDeleteOld is false because RECT holds only ints, so there is nothing in the old
                // buffer to free.
                System.Runtime.InteropServices.Marshal.StructureToPtr(posRect, lParam, false);
            }

            return isModified;
        }


        #endregion

        #region Protected

        protected void HookWndProc(bool hook)
        {
            // Adds or removes WndProcInternal on the window's HwndSource. It needs the native
            // handle, so call it from OnSourceInitialized or later. Repeated calls with the same
            // flag do nothing because of the _wndProc check. MovableBounds, AutoMovableBounds and
            // OnDisplayChange only take effect while the hook is installed.
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);

            if (hook)
            {
                if (this._wndProc == null)
                {
                    this._wndProc = new HwndSourceHook(this.WndProcInternal);
                    source.AddHook(this._wndProc);
                }
            }
            else
            {
                if (this._wndProc != null)
                {
                    source.RemoveHook(this._wndProc);
                    this._wndProc = null;
                }
            }
        }

        protected T GetRegisteredView<T>(string name) where T : class, WpfApplicationFramework.View.IView
        {
            // Resolves the application service on each call and delegates to its GetView; returns
            // null when no service is found.
            WpfApplicationFramework.Service.Application.IApplicationService service = ServiceProvider.Default.GetService<WpfApplicationFramework.Service.Application.IApplicationService>(typeof(WpfApplicationFramework.Service.Application.IApplicationService));

            if (service == null)
            {
                return default(T);
            }

            return service.GetView<T>(name);
        }

        #endregion

        #region Callback

        #region Virtual Functions

        /// <summary>
        /// Actions the default trigger receives when it is first created. An override that leaves
        /// the collection empty means no default trigger is attached at all.
        /// </summary>
        protected virtual void OnAddDefaultTriggerActions(TriggerActionCollection actions)
        {
            // Basic
            actions.Add(new InformationDialogAction());
            actions.Add(new ConfirmationDialogAction());
            actions.Add(new OpenFileSelectionDialogAction());
            actions.Add(new SaveFileSelectionDialogAction());
            actions.Add(new OpenFolderSelectionDialogAction());

            // Window
            actions.Add(new WindowInteractionMessageAction());
            actions.Add(new WindowRectQueryAction());
            actions.Add(new WindowCloseAction());
            actions.Add(new WindowCenteringAction());
            actions.Add(new WindowForegroundAction());
            actions.Add(new ModalDialogAction());

            // Misc
            actions.Add(new WaitDialogAction());
            actions.Add(new MouseCursorChangeAction());
        }

        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Called by WndProcInternal for every message once HookWndProc(true) has run. The base
        /// returns IntPtr.Zero and leaves handled as WndProcInternal set it.
        /// </summary>
        protected virtual IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            return IntPtr.Zero;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // Applies the chrome flags as native styles now that the handle exists; changing the
            // flags after this point does not alter the window.
            base.OnSourceInitialized(e);

            IntPtr wndHandle = new WindowInteropHelper(this).Handle;

            if (!this.ShowSystemMenu)  // 解決不能隱藏系統選單
            {
                // When the system menu is hidden, WS_SYSMENU is cleared and the method returns
                // here, skipping the icon and minimize/maximize steps.
                int style = Win32API.GetWindowLong(wndHandle, Win32API.GWL_STYLE);
                style &= ~Win32API.WS_SYSMENU;
                Win32API.SetWindowLong(wndHandle, Win32API.GWL_STYLE, style);
                return;
            }
            else
            {
                if (!this.ShowIcon)  // 解決不能隱藏 Icon
                {
                    // Adds WS_EX_DLGMODALFRAME and sends WM_SETICON with a zero icon for wParam 0
                    // and 1 to drop the caption icon. SetWindowPos with SWP_FRAMECHANGED then
                    // redraws the frame without moving, sizing, reordering or activating the
                    // window.
                    int exStyle = Win32API.GetWindowLong(wndHandle, Win32API.GWL_EXSTYLE);
                    Win32API.SetWindowLong(wndHandle, Win32API.GWL_EXSTYLE, exStyle | Win32API.WS_EX_DLGMODALFRAME);

                    Win32API.SendMessage(wndHandle, Win32API.WM_SETICON, new IntPtr(0), IntPtr.Zero);
                    Win32API.SendMessage(wndHandle, Win32API.WM_SETICON, new IntPtr(1), IntPtr.Zero);
                    Win32API.SetWindowPos(wndHandle, IntPtr.Zero, 0, 0, 0, 0,
                        Win32API.SWP_NOMOVE | Win32API.SWP_NOSIZE | Win32API.SWP_NOZORDER |
                        Win32API.SWP_NOACTIVATE | Win32API.SWP_FRAMECHANGED);
                }
            }

            if (!this.HasMinimizeBox || !this.HasMaximizeBox)
            {
                // Clears only the style bits of the boxes turned off and leaves the rest of the
                // style as read.
                int style = Win32API.GetWindowLong(wndHandle, Win32API.GWL_STYLE);
                if (!this.HasMinimizeBox)
                {
                    style &= ~Win32API.WS_MINIMIZEBOX;
                }
                if (!this.HasMaximizeBox)
                {
                    style &= ~Win32API.WS_MAXIMIZEBOX;
                }
                Win32API.SetWindowLong(wndHandle, Win32API.GWL_STYLE, style);
            }
        }

        protected virtual void OnDisplayChange(System.Drawing.Size newSize, int bpp)
        {
            // Keeps the window inside the new display size: a negative edge moves to 0, and an
            // edge past the size is pulled back. For example, Top 900 and Height 300 with a new
            // height of 1080 give 1200 > 1080, so Top becomes 780.
            if (this.Top < 0.0)
            {
                this.Top = 0.0;
            }
            else if (this.Top + this.Height > newSize.Height)
            {
                this.Top = newSize.Height - this.Height;
            }

            if (this.Left < 0.0)
            {
                this.Left = 0.0;
            }
            else if (this.Left + this.Width > newSize.Width)
            {
                this.Left = newSize.Width - this.Width;
            }
        }

        #endregion

        #endregion

        #region Class

        /// <summary>
        /// Holds the user32 entry points and constants used above; being private and nested, it is
        /// reachable only from ViewWindowBase.
        /// </summary>
        private class Win32API
        {
            #region constants

            public const int WM_SYSCOMMAND = 0x112;
            public const int WM_SETICON = 0x0080;
            public const int GWL_STYLE = -16;
            public const int WS_SYSMENU = 0x80000;
            public const int WS_MINIMIZEBOX = 0x20000;
            public const int WS_MAXIMIZEBOX = 0x10000;

            public const int GWL_EXSTYLE = -20;
            public const int WS_EX_DLGMODALFRAME = 0x0001;

            public const int SWP_NOSIZE = 0x0001;
            public const int SWP_NOMOVE = 0x0002;
            public const int SWP_NOZORDER = 0x0004;
            public const int SWP_NOACTIVATE = 0x0010;
            public const int SWP_FRAMECHANGED = 0x0020;

            public const uint SC_SIZE = 0xF000;
            public const uint SC_MOVE = 0xF010;
            public const uint SC_MINIMIZE = 0xF020;
            public const uint SC_MAXIMIZE = 0xF030;
            public const uint SC_NEXTWINDOW = 0xF040;
            public const uint SC_PREVWINDOW = 0xF050;
            public const uint SC_CLOSE = 0xF060;
            public const uint SC_VSCROLL = 0xF070;
            public const uint SC_HSCROLL = 0xF080;
            public const uint SC_MOUSEMENU = 0xF090;
            public const uint SC_KEYMENU = 0xF100;
            public const uint SC_RESTORE = 0xF120;
            public const uint SC_TASKLIST = 0xF130;
            public const uint SC_SCREENSAVE = 0xF140;
            public const uint SC_HOTKEY = 0xF150;
            public const uint SC_DEFAULT = 0xF160;
            public const uint SC_CONTEXTHELP = 0xF180;
            public const uint SC_MONITORPOWER = 0xF170;

            public const uint MF_BYCOMMAND = 0x00000000;
            public const uint MF_ENABLED = 0x00000000;
            public const uint MF_GRAYED = 0x00000001;
            public const uint MF_DISABLED = 0x00000002;

            #endregion

            /// <summary>
            /// These are the 32-bit GetWindowLong and SetWindowLong entry points, which take and
            /// return int, the form the style code reads and writes.
            /// </summary>
            [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
            public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

            [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
            public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

            [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
            public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

            [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
            public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

            [DllImport("user32.dll", EntryPoint = "SendMessage")]
            public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

            [DllImport("user32.dll", EntryPoint = "GetSystemMenu")]
            public static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

            [DllImport("user32.dll", EntryPoint = "EnableMenuItem")]
            public static extern uint EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

            #region Struct

            /// <summary>
            /// Mirrors the native RECT as four ints in left, top, right, bottom order. The
            /// constructors take a position and size and derive right and bottom; for example,
            /// RECT(10, 20, 100, 50) gives right 110 and bottom 70. Constructors taking WPF doubles
            /// truncate through int casts.
            /// </summary>
            public struct RECT
            {
                public int left, top, right, bottom;

                public RECT(int x, int y, int width, int height)
                {
                    this.left = x;
                    this.top = y;
                    this.right = this.left + width;
                    this.bottom = this.top + height;
                }


                public RECT(int width, int height)
                    : this(0, 0, width, height)
                {

                }

                public RECT(System.Drawing.Point pos, System.Drawing.Size size)
                    : this(
                    pos.X, pos.Y, size.Width, size.Height
                    )
                {
                }

                public RECT(System.Drawing.Size size)
                    : this(
                    0, 0, size.Width, size.Height
                    )
                {
                }

                public RECT(Rectangle rect)
                    : this(
                    rect.X, rect.Y, rect.Width, rect.Height
                    )
                {
                }

                public RECT(System.Windows.Point pos, System.Windows.Size size)
                    : this(
                    (int)pos.X, (int)pos.Y, (int)size.Width, (int)size.Height
                    )
                {
                }

                public RECT(System.Windows.Size size)
                    : this(
                    0, 0, (int)size.Width, (int)size.Height
                    )
                {
                }

                public RECT(System.Windows.Rect rect)
                    : this(
                    (int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height
                    )
                {
                }

                public RECT(System.Windows.Int32Rect rect)
                    : this(
                    rect.X, rect.Y, rect.Width, rect.Height
                    )
                {
                }

                /// <summary>
                /// Width and Height are derived from the edges. Their setters move only right or
                /// bottom and treat a negative value as 0, so left and top stay put.
                /// </summary>
                public int Width
                {
                    get
                    {
                        return this.right - this.left;
                    }
                    set
                    {
                        this.right = this.left + Math.Max(value, 0);
                    }
                }

                public int Height
                {
                    get
                    {
                        return this.bottom - this.top;
                    }
                    set
                    {
                        this.bottom = this.top + Math.Max(value, 0);
                    }
                }
            }

            #endregion
        }

        #endregion
    }
}
