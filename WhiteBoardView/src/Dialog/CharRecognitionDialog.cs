/*
 * A candidate-picker dialog that shows a deduplicated list of strings and reports the one the user
 * confirms. SetTexts fills a private list, and OnLoaded copies that list into CandidateList, so
 * the texts must be set before the dialog loads. On load it also removes sizing entries from the
 * system menu and, if a start position was given, places the window there clamped to the primary
 * screen. OK copies the selection into SelectedText and sets DialogResult; Cancel only empties
 * SelectedText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using WhiteBoard.Model.Utility;
using WpfApplicationFramework.Helper;
using WpfApplicationFramework.View;
using WpfApplicationFramework.View.Helper;
using WpfApplicationFramework.View.Utility;

namespace WhiteBoard.View.Dialog
{
	partial class CharRecognitionDialog : ViewDialogBase
	{
		private readonly List<string> _texts = new List<string>();
		/// <summary>
		/// Requested top-left position; null keeps the window's default placement.
		/// </summary>
		private readonly Point? _initialDisplayPos;

		public CharRecognitionDialog() : this(null)
		{
		}

		public CharRecognitionDialog(Point? pos)
		{
			InitializeComponent();

			_initialDisplayPos = pos;
			AutoMovableBounds = true;
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);

			// WndProcフック開始
			HookWndProc(true);
		}

		protected override void OnLoaded(object sender, RoutedEventArgs e)
		{
			base.OnLoaded(sender, e);

			// メニューからシステムメニューを削除する
			var hMenu = PInvokeUtil.GetSystemMenu(Win32Window.GetWindowHandle(this), false);
			// Removes the four system-menu entries named in the trailing comments, leaving the
			// dialog without menu commands to minimize, maximize, restore or resize it.
			PInvokeUtil.DeleteMenu(hMenu, 0xF020, 0x00000000); // SC_MINIMIZE
			PInvokeUtil.DeleteMenu(hMenu, 0xF030, 0x00000000); // SC_MAXIMIZE
			PInvokeUtil.DeleteMenu(hMenu, 0xF120, 0x00000000); // SC_RESTORE
			PInvokeUtil.DeleteMenu(hMenu, 0XF000, 0x00000000); // SC_SIZE

			this.EnableToggleTouchEffect(false);

			// DWM無効時はレンダリングモードをソフトウエアに設定
			try
			{
				if (!PInvokeUtil.DwmIsCompositionEnabled())
				{
					RenderMode = RenderMode.SoftwareOnly;
				}
			}
			catch (Exception)
			{
				// DwmIsCompositionApi無効エラーなど
			}

			if (_initialDisplayPos != null)
			{
				// ウィンドウ左上座標を指定座標に設定する。
				// ただし、ワーク領域外にはみ出す場合、ワーク領域内に収める。
				Rect rect = new Rect(_initialDisplayPos.Value, new Size(this.ActualWidth, this.ActualHeight));

				var monitor = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
				var ratioX = 1.0; var ratioY = 1.0;
				DPIUtil.GetDPIScale(out ratioX, out ratioY);
				monitor.X = (int)(monitor.X / ratioX);
				monitor.Y = (int)(monitor.Y / ratioY);
				monitor.Width = (int)(monitor.Width / ratioX);
				monitor.Height = (int)(monitor.Height / ratioY);
				rect.X = (double)(rect.X / ratioX);
				rect.Y = (double)(rect.Y / ratioY);

				// Clamps the position to the DPI-scaled primary screen with a 10-unit margin; for
				// example X 1800 at scale 1.5 becomes 1200, and a 1920 screen width becomes 1280,
				// so a 300-wide dialog gets X = min(max(1200, 0), 1280 - 300 - 10) = 970.
				rect.X = Math.Min(Math.Max(rect.X, 0), monitor.Right - rect.Width - 10);
				rect.Y = Math.Min(Math.Max(rect.Y, 0), monitor.Bottom - rect.Height - 10);

				this.Left = rect.X;
				this.Top = rect.Y;
			}

			// 候補リスト内容を設定
			foreach (string s in _texts)
			{
				CandidateList.Items.Add(s);
			}
			if (CandidateList.Items.Count > 0)
			{
				// Preselects the first candidate so OK returns it without an explicit pick; with
				// no candidates nothing is selected.
				CandidateList.SelectedIndex = 0;
			}

			// ボタン押下通知やビジー表示変更などの反映。
			DispatcherHelper.DoEvents();
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			var selected = CandidateList.SelectedItem;
			if (selected != null)
			{
				// When nothing is selected SelectedText keeps its previous value, which is null if
				// never set.
				SelectedText = selected.ToString();
			}
			DialogResult = true;
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			// Cleared so a caller reading SelectedText after cancelling gets an empty string
			// rather than an earlier choice.
			SelectedText = string.Empty;
		}

		#region 外部公開プロパティ

		public string SelectedText { get; private set; }

		public void SetTexts(IEnumerable<string> texts)
		{
			_texts.Clear();
			foreach (string s in texts)
			{
				// Skips duplicates while keeping the first occurrence and the input order, so
				// "a","b","a" becomes "a","b".
				if (_texts.IndexOf(s) < 0)
				{
					_texts.Add(s);
				}
			}
		}

		#endregion // 外部公開プロパティ
	}
}
