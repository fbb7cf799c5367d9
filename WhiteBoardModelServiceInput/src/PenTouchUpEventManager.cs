/*
 * Routes the TouchUp event of an IPenTouchMonitor to subscribers through WPF weak events, so the
 * monitor never keeps them alive. The static AddListener and RemoveListener go through the lazily
 * created CurrentManager. WPF subscribes to the monitor through StartListening when the first
 * listener for that source arrives. Each TouchUp is then forwarded by DeliverEvent, and
 * PenTouchUpEventListener passes it to its PenTouchEventHandler after confirming which manager
 * sent it.
 */
using System;
using System.Windows;

namespace WhiteBoard.Model.Service.Input
{
    /// <summary>
    /// PenTouchUp用PenTouchMonitorWeakEventListenerクラス
    /// </summary>
    public class PenTouchUpEventListener : IWeakEventListener
    {
        #region メソッド
        /// <summary>
        /// PenTouchUpEventListenerクラスを初期化します。
        /// </summary>
        /// <param name="eventType">PenTouchEventType</param>
        /// <param name="handler">PenTouchEventHandler</param>
        public PenTouchUpEventListener(PenTouchEventType eventType, PenTouchEventHandler handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// Returns false for any other manager type, so the cast to PenTouchEventArgs only runs on
        /// TouchUp deliveries from PenTouchUpEventManager.
        /// </summary>
        public bool ReceiveWeakEvent(
            Type managerType,
            object sender,
            EventArgs e)
        {
            //イベントを処理する必要があるかの確認
            if (managerType != typeof(PenTouchUpEventManager))
            {
                return false;
            }

            //イベントの処理
            _handler(sender, (PenTouchEventArgs)e);

            return true;
        }
        #endregion

        #region フィールド
        /// <summary>
        /// Only the manager's weak reference points to the listener, so whoever registers it must
        /// keep it alive for as long as TouchUp should reach the handler.
        /// </summary>
        private PenTouchEventHandler _handler;
        #endregion
    }

    /// <summary>
    /// PenTouchUp用WeakEventManagerクラス
    /// </summary>
    public class PenTouchUpEventManager : WeakEventManager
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
                // The same handler method is attached here and detached in StopListening, so one
                // source is never subscribed twice by this manager.
                ipt.TouchUp += IPenTouchMonitor_TouchUp;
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
                ipt.TouchUp -= IPenTouchMonitor_TouchUp;
            }
        }

        private void IPenTouchMonitor_TouchUp(object sender, PenTouchEventArgs e)
        {
            base.DeliverEvent(sender, e);
        }

        #region プロパティ

        /// <summary>
        /// 現在のPenTouchUpEventManagerを取得します。
        /// </summary>
        public static PenTouchUpEventManager CurrentManager
        {
            get
            {
                var type = typeof(PenTouchUpEventManager);

                // The first call creates the manager and stores it with SetCurrentManager. Every
                // later call finds it, so all listeners share one instance.
                PenTouchUpEventManager manager = GetCurrentManager(type) as PenTouchUpEventManager;

                if (manager == null)
                {
                    manager = new PenTouchUpEventManager();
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
            // Registering the same listener for a second source adds another weak entry. Each
            // source is tracked separately, and RemoveListener must name the source used here.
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
