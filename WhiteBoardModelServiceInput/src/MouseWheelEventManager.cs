/*
 * Delivers the MouseWheel event of an IPenTouchMonitor through WPF's weak event pattern, so the
 * monitor holds no strong reference to subscribers. AddListener registers a
 * PenMouseWheelEventListener, or any IWeakEventListener, with the single manager for this type.
 * WPF calls StartListening when a source gets its first listener. Each MouseWheel raise then goes
 * through DeliverEvent, and every listener checks the manager type before calling its stored
 * handler.
 */
using System;
using System.Windows;

namespace WhiteBoard.Model.Service.Input
{
    /// <summary>
    /// MouseWheel用PenTouchMonitorWeakEventListenerクラス
    /// </summary>
    public class PenMouseWheelEventListener : IWeakEventListener
    {
        #region メソッド
        /// <summary>
        /// PenMouseWheelEventListenerクラスを初期化します。
        /// </summary>
        /// <param name="handler">MouseWheelEventHandler</param>
        public PenMouseWheelEventListener(MouseWheelEventHandler handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// WPF passes the manager type so that one listener could serve several managers. Only
        /// deliveries from MouseWheelEventManager are handled, which also guarantees that e can be
        /// cast to MouseWheelEventArgs.
        /// </summary>
        public bool ReceiveWeakEvent(
            Type managerType,
            object sender,
            EventArgs e)
        {
            //イベントを処理する必要があるかの確認
            if (managerType != typeof(MouseWheelEventManager))
            {
                return false;
            }

            //イベントの処理
            _handler(sender, (MouseWheelEventArgs)e);

            return true;
        }
        #endregion

        #region フィールド
        /// <summary>
        /// The listener holds the handler strongly, but the manager holds the listener only weakly.
        /// The caller must keep a reference to the listener, or wheel events stop once it is
        /// collected.
        /// </summary>
        private MouseWheelEventHandler _handler;
        #endregion
    }

    /// <summary>
    /// MouseWheel用WeakEventManagerクラス
    /// </summary>
    public class MouseWheelEventManager : WeakEventManager
    {

        #region メソッド

        /// <summary>
        /// 指定されたオブジェクトのイベントを登録します。
        /// </summary>
        /// <param name="source">IPenTouchMonitor</param>
        protected override void StartListening(object source)
        {
            var ipt = source as IPenTouchMonitor;

            if (ipt != null)
            {
                // Subscribes once per source. Objects that are not IPenTouchMonitor are ignored,
                // and StopListening must remove exactly this handler.
                ipt.MouseWheel += IPenTouchMonitor_MouseWheel;
            }
        }

        /// <summary>
        /// 指定されたオブジェクトのイベントを解除します。
        /// </summary>
        /// <param name="source">IPenTouchMonitor</param>
        protected override void StopListening(object source)
        {
            var ipt = source as IPenTouchMonitor;

            if (ipt != null)
            {
                ipt.MouseWheel -= IPenTouchMonitor_MouseWheel;
            }
        }

        private void IPenTouchMonitor_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            base.DeliverEvent(sender, e);
        }

        #region プロパティ

        /// <summary>
        /// 現在のMouseWheelEventManagerを取得します。
        /// </summary>
        public static MouseWheelEventManager CurrentManager
        {
            get
            {
                var type = typeof(MouseWheelEventManager);

                // Managers are stored in WPF's manager table, so the first access creates and
                // stores an instance and later accesses reuse it.
                MouseWheelEventManager manager = GetCurrentManager(type) as MouseWheelEventManager;

                if (manager == null)
                {
                    manager = new MouseWheelEventManager();
                    SetCurrentManager(type, manager);
                }

                return manager;
            }
        }
        #endregion

        #endregion

        #region  パブリックメソッド

        /// <summary>
        /// リスナーを登録します。
        /// </summary>
        /// <param name="source">インプットタッチイベントの登録を行うインプットタッチ情報クラスを取得または設定</param>
        /// <param name="listener">登録を行うリスナー</param>
        public static void AddListener(IPenTouchMonitor source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        /// <summary>
        /// リスナーを解除します。
        /// </summary>
        /// <param name="source">インプットタッチイベントの登録を行うインプットタッチ情報クラスを取得または設定</param>
        /// <param name="listener">解除を行うリスナー</param>
        public static void RemoveListener(IPenTouchMonitor source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        #endregion
    }
}
