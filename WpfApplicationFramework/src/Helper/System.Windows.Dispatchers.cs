using System.Windows;
using System.Windows.Threading;

namespace WpfApplicationFramework.Helper
{
	/// <summary>
	/// コントロールの操作範囲外からコントロールを操作するために、
	/// Dispatcher の操作を補助する。
	/// </summary>
	public static class DispatcherHelper
	{
		/// <summary>
		/// 標準の Dispatcher を取得する。
		/// </summary>
		/// <returns>取得した Dispatcher。</returns>
		public static Dispatcher GetDefaultDispatcher()
		{
			if (System.Windows.Application.Current != null)
			{
				return System.Windows.Application.Current.Dispatcher;
			}

			return Dispatcher.CurrentDispatcher;
		}

		#region DoEvents・ExitFrames メソッド

		/// <summary>
		/// 指定した Dispatcher の処理を一旦解放する。
		/// </summary>
		public static void DoEvents()
		{
			DoEvents(null);
		}

		/// <summary>
		/// 指定した Dispatcher の処理が停止している場合は一旦解放し、
		/// 指定した Dispatcher の動作を再開する。
		/// </summary>
		/// <param name="dispatcher">監視対象とする Dispatcher。</param>
		public static void DoEvents(Dispatcher dispatcher)
		{
			// Dispatcher の実行を終了させるためのフレーム生成
			DispatcherFrame frame = new DispatcherFrame();

			if (dispatcher == null)
			{
				// 監視対象 Dispatcher が指定されていない場合は、
				// 実行中のスレッドの Dispatcher を取得する。
				dispatcher = Dispatcher.CurrentDispatcher;
			}
			
			// 実行する Dispatcher の処理を指定
			dispatcher.BeginInvoke(DispatcherPriority.Background,
				new DispatcherOperationCallback(ExitFrames), frame);

			// Dispatcher の処理の実行を開始
			Dispatcher.PushFrame(frame);
		}

		/// <summary>
		/// Dispatcher の処理の実行を終了する。
		/// </summary>
		/// <param name="f">ExitFrames メソッドの実行を終了するためのフレーム。</param>
		/// <returns>常に null。</returns>
		private static object ExitFrames(object f)
		{
			((DispatcherFrame)f).Continue = false;
			return null;
		}

		#endregion
	}
}
