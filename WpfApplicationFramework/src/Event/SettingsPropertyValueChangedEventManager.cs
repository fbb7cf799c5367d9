/*
 * Weak event manager for ISettingsModel.SettingsPropertyValueChanged, letting listeners subscribe
 * through the static AddListener and RemoveListener without the model keeping them alive. The WPF
 * base class calls StartListening when a source gains its first listener and StopListening when it
 * loses its last. The single handler forwards each raised event through DeliverEvent to the
 * listeners registered for that sender.
 */
using System.Windows;
using WpfApplicationFramework.Model.Settings;

namespace WpfApplicationFramework.Event
{
    public class SettingsPropertyValueChangedEventManager
        : WeakEventManager
    {
        #region Constructors

        public SettingsPropertyValueChangedEventManager()
        {
        }

        #endregion

        #region Methods

        #region Protected Methods

        protected override void StartListening(object source)
        {
            // Sources that are not an ISettingsModel are ignored, so no handler is attached for
            // them.
            var model = source as ISettingsModel;
            if (model != null)
            {
                model.SettingsPropertyValueChanged += SettingModel_SettingsPropertyValueChanged;
            }
        }

        protected override void StopListening(object source)
        {
            var model = source as ISettingsModel;
            if (model != null)
            {
                model.SettingsPropertyValueChanged -= SettingModel_SettingsPropertyValueChanged;
            }
        }

        private void SettingModel_SettingsPropertyValueChanged(object sender, SettingsPropertyValueChangedEventArgs e)
        {
            DeliverEvent(sender, e);
        }

        #endregion
        #region Public Methods

        public static SettingsPropertyValueChangedEventManager CurrentManager
        {
            get
            {
                // GetCurrentManager keeps one manager per dispatcher thread; the first access on a
                // thread creates and registers it, and later accesses on that thread reuse the
                // same instance.
                var manager = GetCurrentManager(typeof(SettingsPropertyValueChangedEventManager)) as SettingsPropertyValueChangedEventManager;
                if (manager == null)
                {
                    manager = new SettingsPropertyValueChangedEventManager();
                    SetCurrentManager(typeof(SettingsPropertyValueChangedEventManager), manager);
                }
                return manager;
            }
        }

        public static void AddListener(ISettingsModel source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(ISettingsModel source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        #endregion

        #endregion
    }
}
