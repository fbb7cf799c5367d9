/*
 * Serves as the application base class. At startup it creates the named mutexes, hooks unhandled
 * errors, runs the OnStartup hook and shows the window from CreateWindow. At exit it runs the
 * OnExit hook, disposes the registered view models and models, and closes the mutexes. The mutexes
 * are created before the hook runs, so an override can read IsMultipleStartup and return an exit
 * code to stop a second copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Threading;

using WpfApplicationFramework.Service;
using WpfApplicationFramework.Service.Application;
using WpfApplicationFramework.Model;
using WpfApplicationFramework.View;
using System.Windows.Threading;

namespace WpfApplicationFramework.Application
{
	/// <summary>
	/// <see cref="System.Windows.Application"/>抽象クラスの実装を表します。
	/// </summary>
	public abstract class ApplicationBase : System.Windows.Application
	{
		/// <summary>
		/// Created in OnStartup, read by IsMultipleStartup, and closed and set to null in OnExit.
		/// </summary>
		private Mutex[] _mutexs;

		/// <summary>
		/// A null result shuts the application down without showing any window.
		/// </summary>
		protected abstract Window CreateWindow();

		#region OnStartup

		/// <see cref="System.Windows.Application.OnStartup"/>
		protected sealed override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);

			var mutexList = new List<Mutex>();

			// もし、複数起動防止用のミューテックス名が指定されている時は、ミューテックスを作成する
			var mutexNames = this.MultipleStartPreventionMutexNames;
			if (mutexNames != null)
			{
				foreach (var mutexName in mutexNames)
				{
					// Null or empty names are skipped, so no mutex is made for them.
					if (string.IsNullOrEmpty(mutexName))
					{
						continue;
					}

					// Created without taking ownership; ownership is first tried when
					// IsMultipleStartup is read.
					mutexList.Add(new Mutex(false, mutexName));
				}
			}
			_mutexs = mutexList.ToArray();

			// 例外処理
			var domain = AppDomain.CurrentDomain;
			// An exception object that isn't an Exception becomes null here, and HandleException
			// then does nothing.
			domain.UnhandledException += (sender, ex) => { this.HandleException(ex.ExceptionObject as Exception); };

			// アプリケーション起動処理
			{
				try
				{
					// OnStartupメソッド実行と、終了フラグの処理
					int? exitCode = this.OnStartup(new CommandLine(e.Args));
					// Any value, including 0, ends the application before a window is created.
					if (exitCode.HasValue)
					{
						this.Shutdown(exitCode.Value);
						return;
					}

					// メインウィンドウの作成及び表示
					var window = this.CreateWindow();
					if (window == null)
					{
						this.Shutdown();
						return;
					}
					window.Show();
				}
				catch (Exception ex)
				{
					// Shows the error and exits the process with code 1.
					this.HandleException(ex);
				}
				// Set only after the window is shown, so that closing this window ends the
				// application. The early returns above skip this line.
				this.ShutdownMode = ShutdownMode.OnMainWindowClose;
			}
		}

		#endregion

		#region OnExit

		/// <see cref="System.Windows.Application.OnExit"/>
		protected override void OnExit(ExitEventArgs e)
		{
			// The hook runs before disposal, and its result replaces the exit code.
			e.ApplicationExitCode = this.OnExit(e.ApplicationExitCode);

			base.OnExit(e);

			// 登録されているViewModelやModelのDisposeをする

			var service = ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));

			// ViewModelのDispose
			var viewModels = new List<IViewModel>(service.ViewModels);
			// Iterates copies of the service's collections, so disposal works on a snapshot taken
			// before any Dispose runs.
			foreach (var viewModel in viewModels)
			{
				var disposable = viewModel as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}

			// ModelのDispose
			var models = new List<IModel>(service.Models);
			foreach (var model in models)
			{
				var disposable = model as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}

			// ミューテックスの解放
			if (_mutexs != null)
			{
				foreach (var mutex in _mutexs)
				{
					mutex.Close();
				}
				_mutexs = null;
			}
		}

		#endregion

		#region public プロパティ

		/// <summary>
		/// アプリケーションが多重起動しているかどうかを取得します。
		/// </summary>
		/// <remarks>
		/// このプロパティは オーバーライドされた MultipleStartPreventionMutexNames で取得したいずれか 1 つ以上のミューテックスが取得できなかった場合に true を返します。
		/// </remarks>
		public bool IsMultipleStartup
		{
			get
			{
				if (_mutexs != null)
				{
					foreach (var mutex in _mutexs)
					{
						// Tries each mutex without waiting. The first one that can't be taken
						// makes the result true.
						if (!mutex.WaitOne(0, false))
						{
							return true;
						}
					}
				}

				return false;
			}
		}

		/// <summary>
		/// 複数起動を防止する処理に使用する Mutex 名の配列を取得します。
		/// Mutex は配列の要素数分作成します。
		/// また、配列の要素に Null または 空白 を含む場合は、Mutex を作成しません。
		/// 全ての Mutex を取得できるかどうかで、複数起動を防止しているかどうかを判断します。
		/// </summary>
		public virtual string[] MultipleStartPreventionMutexNames
		{
			get
			{
				// Unless overridden, returns null, so no mutexes are created and IsMultipleStartup
				// is false.
				return null;
			}
		}

		#endregion

		#region private メソッド

		/// <summary>
		/// 例外の内容をユーザーに通知し、アプリケーションを終了します。
		/// </summary>
		/// <param name="e"></param>
		private void HandleException(Exception e)
		{
			if (e != null)
			{
				var message = string.Format("An unhandled exception occurred, and the application is terminating.\n\n{0}", e.Message);
				System.Windows.MessageBox.Show(message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
				// Ends the process immediately with exit code 1.
				Environment.Exit(1);
			}
		}

		#endregion

		#region protected メソッド

		/// <summary>
		/// アプリケーションの起動時に実行される処理を実装します。
		/// 終了させる場合は戻り値にint?型の値を返して Main に制御を戻してください。
		/// 終了させない場合は Nullを返却してください。
		/// </summary>
		/// <param name="cmdLine">
		/// <see cref="CommandLine"/> 型の引数にはコマンドライン引数を渡します。
		/// </param>
		protected virtual int? OnStartup(CommandLine cmdLine)
		{
			// Mainに制御を戻さない=終了させない。
			return null;
		}

		/// <summary>
		/// アプリケーション終了時に実行される処理を実装します。
		/// 実装側で終了コードを取得する場合は 引数の終了コードを返却してください。
		/// </summary>
		/// <param name="exitCode">
		/// アプリケーションの終了コード。
		/// </param>
		protected virtual int OnExit(int exitCode)
		{
			// The default keeps the exit code WPF supplies unchanged.
			return exitCode;
		}

		#endregion
	}
}
