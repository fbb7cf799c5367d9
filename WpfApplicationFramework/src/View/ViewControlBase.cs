/*
 * Base user control for views. It routes Loaded and Unloaded to methods that subclasses can
 * override. If its class carries a ViewAttribute with AutoRegister set, it adds itself to the
 * application service's view registry during construction. ViewName comes from the same attribute,
 * so a view without one has an empty name, which TryGet rejects. Each use looks up the application
 * service from ServiceProvider.Default, and registry work is skipped when no service is
 * registered.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using WpfApplicationFramework.View.Helper;
using WpfApplicationFramework.Service;
using WpfApplicationFramework.Service.Application;

namespace WpfApplicationFramework.View
{
	public class ViewControlBase : UserControl, IView
	{
		public ViewControlBase()
		{
			SetEventHandler();
			RegisterView();
		}

		public string ViewName
		{
			get
			{
				string viewName = string.Empty;
				// inherit is false, so only an attribute on the concrete class counts, not one on
				// a base view class.
				var atts = this.GetType().GetCustomAttributes(typeof(ViewAttribute), false);
				if (atts != null && atts.Length > 0)
				{
					viewName = ((ViewAttribute)atts[0]).Name;
				}
				return viewName;
			}
		}

		public IntPtr GetWindowHandle()
		{
			return (new Win32Window(this)).Handle;
		}

		protected virtual void OnLoaded(object sender, RoutedEventArgs e)
		{
		}

		protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
		{
		}

		protected IApplicationService AppService
		{
			get
			{
				return ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));
			}
		}

		#region 初期化処理

		private void SetEventHandler()
		{
			// The handlers forward to virtual methods, so subclasses override those methods
			// instead of subscribing themselves.
			this.Loaded += (sender, e) =>
			{
				OnLoaded(sender, e);
			};
			this.Unloaded += (sender, e) =>
			{
				OnUnloaded(sender, e);
			};
		}

		private void RegisterView()
		{
			var atts = this.GetType().GetCustomAttributes(typeof(ViewAttribute), false);
			// Without the attribute, or with AutoRegister false, the view stays out of the
			// registry. A repeated Add just returns false.
			if (atts == null || atts.Length == 0 || !((ViewAttribute)atts[0]).AutoRegister)
			{
				return;
			}
			var appService = ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));
			if (appService != null)
			{
				appService.Views.Add(this);
			}
		}

		private void UnregisterView()
		{
			var appService = ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));
			if (appService != null)
			{
				appService.Views.Remove(this);
			}
		}

		#endregion

		/// <summary>
		/// Returns null when no application service is registered; otherwise the lookup is left to
		/// GetView.
		/// </summary>
		protected T GetRegisteredView<T>(string name) where T : class, IView
		{
			IApplicationService appService = ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));
			if (appService == null)
			{
				return null;
			}

			return appService.GetView<T>(name);
		}
	}
}
