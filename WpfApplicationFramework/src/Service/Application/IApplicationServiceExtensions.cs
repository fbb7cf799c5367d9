/*
 * Provides name- and type-based lookup over the service's Models, ViewModels and Views
 * collections, with the same rules for each. If a non-empty name is given, only the entry under
 * that key is considered. A missing key or one whose entry is not of type T gives null, with no
 * fallback search. If the name is null or empty, the collection is scanned in its own order and
 * the first entry of type T is returned. A null service gives null in design mode and throws
 * otherwise.
 */
using System;
using WpfApplicationFramework.Helper;
using WpfApplicationFramework.Model;
using WpfApplicationFramework.View;

namespace WpfApplicationFramework.Service.Application
{
    public static class IApplicationServiceExtensions
    {
        /// <summary>
        /// サービスが保持する、指定したキーの管理対象を取得します。
        /// </summary>
        /// <param name="service">サービス。</param>
        /// <param name="name">キー値。</param>
        /// <returns>管理対象。</returns>
        public static IModel GetModel(this IApplicationService service, string name)
        {
            // Passing IModel as T makes any entry stored under the key match, so this returns null
            // only when the key is missing.
            return IApplicationServiceExtensions.GetModel<IModel>(service, name);
        }

        /// <summary>
        /// サービスが保持する、指定した型の管理対象を取得します。
        /// </summary>
        /// <typeparam name="T">型。</typeparam>
        /// <param name="service">サービス。</param>
        /// <returns>管理対象。</returns>
        public static T GetModel<T>(this IApplicationService service)
            where T : class, IModel
        {
            // With a null name the typed lookup scans every model and returns the first one of
            // type T.
            return IApplicationServiceExtensions.GetModel<T>(service, null);
        }

        /// <summary>
        /// サービスが保持する、指定した型かつキーの管理対象を取得します。
        /// </summary>
        /// <typeparam name="T">型。</typeparam>
        /// <param name="service">サービス。</param>
        /// <param name="name">キー値。</param>
        /// <returns>管理対象。</returns>
        public static T GetModel<T>(this IApplicationService service, string name)
            where T : class, IModel
        {
            // In design mode a null service is tolerated so that designer previews get null
            // instead of an exception.
            if (service == null)
            {
                if (DesignerInfo.IsDesignMode)
                {
                    return null;
                }
                else
                {
                    throw new ArgumentNullException("service", "'service' argument is null.");
                }
            }

            // Name is specified.
            if (string.IsNullOrEmpty(name) == false)
            {
                IModel model;
                // The key decides alone: if it is missing the method returns null without also
                // searching by type.
                if (service.Models.TryGet(name, out model) == false)
                {
                    return null;
                }

                // A found entry of a different type also yields null; for example, a model stored
                // under "Main" that is not a T gives null even if another model of type T exists.
                return model as T;
            }

            // Name isn't specified.
            foreach (var model in service.Models)
            {
                // The first match in enumeration order wins, so when two entries share type T,
                // which one is returned depends on the collection's order.
                var casttedModel = model as T;
                if (casttedModel != null)
                {
                    return casttedModel;
                }
            }
            // Reached when the collection is empty or holds nothing of type T.
            return null;
        }

        /// <summary>
        /// サービスが保持する、指定したキーのビューモデルを取得します。
        /// </summary>
        /// <param name="service">サービス。</param>
        /// <param name="name">キー値。</param>
        /// <returns>ビューモデル。</returns>
        public static IViewModel GetViewModel(this IApplicationService service, string name)
        {
            // IViewModel as T accepts whatever view model sits under the key.
            return IApplicationServiceExtensions.GetViewModel<IViewModel>(service, name);
        }

        /// <summary>
        /// サービスが保持する、指定した型のビューモデルを取得します。
        /// </summary>
        /// <typeparam name="T">型。</typeparam>
        /// <param name="service">サービス。</param>
        /// <returns>ビューモデル。</returns>
        public static T GetViewModel<T>(this IApplicationService service)
            where T : class, IViewModel
        {
            // With a null name this scans the view models by type.
            return IApplicationServiceExtensions.GetViewModel<T>(service, null);
        }

        /// <summary>
        /// サービスが保持する、指定した型かつキーのビューモデルを取得します。
        /// </summary>
        /// <typeparam name="T">型。</typeparam>
        /// <param name="service">サービス。</param>
        /// <param name="name">キー値。</param>
        /// <returns>ビューモデル。</returns>
        public static T GetViewModel<T>(this IApplicationService service, string name)
            where T : class, IViewModel
        {
            // Same design-mode rule as GetModel.
            if (service == null)
            {
                if (DesignerInfo.IsDesignMode)
                {
                    return null;
                }
                else
                {
                    throw new ArgumentNullException("service", "'service' argument is null.");
                }
            }

            // Name is specified.
            if (string.IsNullOrEmpty(name) == false)
            {
                IViewModel viewModel;
                // Key lookup on ViewModels, with the same no-fallback rule as GetModel.
                if (service.ViewModels.TryGet(name, out viewModel) == false)
                {
                    return null;
                }

                return viewModel as T;
            }

            // Name isn't specified.
            foreach (var viewModel in service.ViewModels)
            {
                // First view model of type T in enumeration order.
                var casttedViewModel = viewModel as T;
                if (casttedViewModel != null)
                {
                    return casttedViewModel;
                }
            }
            return null;
        }

        /// <summary>
        /// サービスが保持する、指定したキーのビューを取得します。
        /// </summary>
        /// <param name="service">サービス。</param>
        /// <param name="name">キー値。</param>
        /// <returns>ビュー。</returns>
        public static IView GetView(this IApplicationService service, string name)
        {
            // IView as T accepts any view stored under the key.
            return IApplicationServiceExtensions.GetView<IView>(service, name);
        }

        /// <summary>
        /// サービスが保持する、指定した型のビューを取得します。
        /// </summary>
        /// <typeparam name="T">型。</typeparam>
        /// <param name="service">サービス。</param>
        /// <returns>ビュー。</returns>
        public static T GetView<T>(this IApplicationService service)
            where T : class, IView
        {
            // With a null name this scans the views by type.
            return IApplicationServiceExtensions.GetView<T>(service, null);
        }

        /// <summary>
        /// サービスが保持する、指定した型かつキーのビューを取得します。
        /// </summary>
        /// <typeparam name="T">型。</typeparam>
        /// <param name="service">サービス。</param>
        /// <param name="name">キー値。</param>
        /// <returns>ビュー。</returns>
        public static T GetView<T>(this IApplicationService service, string name)
            where T : class, IView
        {
            // Same design-mode rule as GetModel.
            if (service == null)
            {
                if (DesignerInfo.IsDesignMode)
                {
                    return null;
                }
                else
                {
                    throw new ArgumentNullException("service", "'service' argument is null.");
                }
            }

            // Name is specified.
            if (string.IsNullOrEmpty(name) == false)
            {
                IView view;
                // Key lookup on Views, with the same no-fallback rule as GetModel.
                if (service.Views.TryGet(name, out view) == false)
                {
                    return null;
                }

                return view as T;
            }

            // Name isn't specified.
            foreach (var view in service.Views)
            {
                // First view of type T in enumeration order.
                var casttedView = view as T;
                if (casttedView != null)
                {
                    return casttedView;
                }
            }
            return null;
        }
    }
}
