/*
 * Shows the license text in a modal dialog centered on the primary screen, closed with a true
 * result when the user agrees. After the native window exists the base hook is installed. On load
 * the system menu loses its size-related commands, the text is read from a file beside the entry
 * assembly, and the window is centered again on its first render.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Reflection;

using WhiteBoard.Model.Utility;
using WhiteBoard.Model.Settings;
using WhiteBoard.View.Utility;
using WpfApplicationFramework.View;
using WpfApplicationFramework.View.Helper;
using WIN = System.Windows;

namespace WhiteBoard.View.Dialog
{
  partial class EULADialog : ViewDialogBase
  {
    public EULADialog()
    {
      this.InitializeComponent();
      this.AutoMovableBounds = true;
    }

    #region イベントハンドラ

    protected override void OnSourceInitialized(EventArgs e)
    {
      base.OnSourceInitialized(e);
      base.HookWndProc(true);
    }

    protected override void OnLoaded(object sender, RoutedEventArgs e)
    {
      base.OnLoaded(sender, e);

      //最小化・最大化・元に戻す・サイズ変更をシステムメニューから消す
      IntPtr sysMenuPtr = PInvokeUtil.GetSystemMenu(Win32Window.GetWindowHandle(this), false);
      uint SC_MINIMIZE = 0xF020;
      // Flag 0 makes DeleteMenu treat the value as a command identifier rather than a menu
      // position.
      PInvokeUtil.DeleteMenu(sysMenuPtr, SC_MINIMIZE, 0);
      uint SC_MAXIMIZE = 0xF030;
      PInvokeUtil.DeleteMenu(sysMenuPtr, SC_MAXIMIZE, 0);
      uint SC_RESTORE = 0xF120;
      PInvokeUtil.DeleteMenu(sysMenuPtr, SC_RESTORE, 0);
      uint SC_SIZE = 0xF000;
      PInvokeUtil.DeleteMenu(sysMenuPtr, SC_SIZE, 0);

      UpdateLocation();
      EnableToggleTouchEffect(false);

      try
      {
        if (!PInvokeUtil.DwmIsCompositionEnabled())
        {
          this.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
        }
      }
      catch (Exception)
      {
      }

      try
      {
        string directory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        directory = Path.Combine(directory, @"Resource\EULA");
        string path = Path.Combine(directory, Resource.String.Others.EULAFileName);
        // If the file is missing or unreadable, the text box keeps its current content and the
        // dialog still opens.
        this.TextBox.Text = File.ReadAllText(path, System.Text.Encoding.UTF8);
      }
      catch (Exception)
      {
        //テキストを表示できないくらい
      }
    }

    /// <summary>
    /// 同意して起動を続ける
    /// </summary>
    private void AgreeButton_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = true;
    }

    bool _isFirstRender = true;
    protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
    {
      // Only the first render re-centers, so later renders don't pull a window the user has moved
      // back to the center.
      if (_isFirstRender)
      {
        _isFirstRender = false;
        this.UpdateLocation();
      }
      base.OnRender(drawingContext);
    }

    #endregion

    #region メソッド

    void UpdateLocation()
    {
      int tmpDpiX = 0, tmpDpiY = 0;
      WpfApplicationFramework.View.Utility.DPIUtil.GetMonitorDPI(ref tmpDpiX, ref tmpDpiY);

      System.Windows.Forms.Screen primaryScreen = System.Windows.Forms.Screen.PrimaryScreen;

      // Screen bounds are in pixels, so they are divided by DPI/96 to get WPF units. For example,
      // 1920 px at 144 DPI gives 1280, and a 600-wide dialog gets Left = (1280 - 600) / 2 = 340.
      this.Left = (primaryScreen.Bounds.Width / ((double)tmpDpiX / 96) - this.ActualWidth) / 2;
      this.Top = (primaryScreen.Bounds.Height / ((double)tmpDpiY / 96) - this.ActualHeight) / 2;
    }

    #endregion
  }
}
