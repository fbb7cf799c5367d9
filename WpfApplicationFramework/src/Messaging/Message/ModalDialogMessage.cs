/*
 * Describes a request to show a view model as a modal dialog and carries the dialog's Boolean
 * result back to the sender. The display options are dependency properties: the view model,
 * taskbar visibility, start position and whether the dialog has an owner. The result lives in the
 * single response slot inherited from ResponsiveInteractionMessage<Boolean>. DialogResult has an
 * internal setter, so only this assembly can write the outcome, and it reads false until something
 * is written.
 */
using System;
using System.Windows;
using WpfApplicationFramework.View;

namespace WpfApplicationFramework.Messaging.Message
{
    /// <summary>
    /// モーダルダイアログメッセージを表すクラス。
    /// </summary>
    public class ModalDialogMessage : ResponsiveInteractionMessage<Boolean>
    {
        /// <summary>
        /// Defaults to null; the parameterless and key-only constructors leave it unset.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            "ViewModel",
            typeof(IViewModel),
            typeof(ModalDialogMessage),
            new UIPropertyMetadata(null));

        public static readonly DependencyProperty ShowInTaskbarProperty = DependencyProperty.Register(
            "ShowInTaskbar",
            typeof(Boolean),
            typeof(ModalDialogMessage),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Defaults to CenterOwner, which is also what the view-model constructors pass.
        /// </summary>
        public static readonly DependencyProperty StartupLocationProperty = DependencyProperty.Register(
            "StartupLocation",
            typeof(WindowStartupLocation),
            typeof(ModalDialogMessage),
            new UIPropertyMetadata(WindowStartupLocation.CenterOwner));

        /// <summary>
        /// Defaults to true; no constructor takes it, so it can only be changed through the
        /// property.
        /// </summary>
        public static readonly DependencyProperty IsOwnedProperty = DependencyProperty.Register(
            "IsOwned",
            typeof(Boolean),
            typeof(ModalDialogMessage),
            new UIPropertyMetadata(true));

        /// <summary>
        /// <see cref="ModalDialogMessage"/> クラスの新しいインスタンスを生成します。
        /// </summary>
        public ModalDialogMessage()
        {
        }

        /// <summary>
        /// <see cref="ModalDialogMessage"/> クラスの新しいインスタンスを生成します。
        /// </summary>
        public ModalDialogMessage(string messageKey)
            : base(messageKey)
        {
        }

        /// <summary>
        /// <see cref="ModalDialogMessage"/> クラスの新しいインスタンスを生成します。
        /// </summary>
        /// <param name="viewModel">ダイアログ化するビューモデル。</param>
        public ModalDialogMessage(IViewModel viewModel)
            : this(viewModel, false, WindowStartupLocation.CenterOwner, null)
        {
        }

        /// <summary>
        /// <see cref="ModalDialogMessage"/> クラスの新しいインスタンスを生成します。
        /// </summary>
        /// <param name="viewModel">ダイアログ化するビューモデル。</param>
        public ModalDialogMessage(IViewModel viewModel, string messageKey)
            : this(viewModel, false, WindowStartupLocation.CenterOwner, messageKey)
        {
        }

        /// <summary>
        /// <see cref="ModalDialogMessage"/> クラスの新しいインスタンスを生成します。
        /// </summary>
        /// <param name="viewModel">ダイアログ化するビューモデル。</param>
        /// <param name="showInTaskbar">タスクバー表示するかを表す数値。</param>
        /// <param name="startupLocation">起動位置。</param>
        public ModalDialogMessage(IViewModel viewModel, Boolean showInTaskbar, WindowStartupLocation startupLocation, string messageKey)
            : base(messageKey)
        {
            this.ViewModel = viewModel;
            this.ShowInTaskbar = showInTaskbar;
            this.StartupLocation = startupLocation;
        }

        protected override Freezable CreateInstanceCore()
        {
            // IsOwned is not a constructor argument, so the new instance holds its default true
            // until a property copy replaces it.
            return new ModalDialogMessage(ViewModel, ShowInTaskbar, StartupLocation, MessageKey);
        }

        /// <summary>
        /// 対象のビューモデルを取得または設定します。
        /// </summary>
        public IViewModel ViewModel
        {
            get { return (IViewModel)this.GetValue(ViewModelProperty); }
            set { this.SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// タスクバー表示するかを表す数値取得または設定します。
        /// </summary>
        public Boolean ShowInTaskbar
        {
            get { return (Boolean)this.GetValue(ShowInTaskbarProperty); }
            set { this.SetValue(ShowInTaskbarProperty, value); }
        }

        /// <summary>
        /// 起動位置を取得または設定します。
        /// </summary>
        public WindowStartupLocation StartupLocation
        {
            get { return (WindowStartupLocation)this.GetValue(StartupLocationProperty); }
            set { this.SetValue(StartupLocationProperty, value); }
        }

        /// <summary>
        /// オーナー関係するかを表す数値を取得または設定します。
        /// </summary>
        public Boolean IsOwned
        {
            get { return (Boolean)this.GetValue(IsOwnedProperty); }
            set { this.SetValue(IsOwnedProperty, value); }
        }

        /// <summary>
        /// モーダルダイアログの戻り値を取得または設定します。
        /// </summary>
        public Boolean DialogResult
        {
            // Reads response slot 0; before any result is written, or if the slot holds no
            // Boolean, this is false.
            get { return this.Response; }
            internal set { this.Response = value; }
        }
    }
}
