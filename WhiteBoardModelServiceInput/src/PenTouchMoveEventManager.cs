/*
 * Forwards the TouchMove event of an IPenTouchMonitor to subscribers through WPF weak events, so
 * frequent move notifications never tie listener lifetimes to the monitor. Callers use the static
 * AddListener and RemoveListener, which reach the shared manager through CurrentManager. When a
 * source gets its first listener, WPF calls StartListening to hook TouchMove. Each move is then
 * passed to DeliverEvent, and PenTouchMoveEventListener calls its handler once it has confirmed
 * the sending manager.
 */
using System;
using System.Windows;

namespace WhiteBoard.Model.Service.Input
{
    /// <summary>
    /// PenTouchMove用PenTouchMonitorWeakEventListenerクラス
    /// </summary>
    public class PenTouchMoveEventListener : IWeakEventListener
    {
        #region メソッド
        /// <summary>
        /// PenTouchMoveEventListenerクラスを初期化します。
        /// </summary>
        /// <param name="eventType">PenTouchEventType</param>
        /// <param name="handler">PenTouchEventHandler</param>
        public PenTouchMoveEventListener(PenTouchEventType eventType, PenTouchEventHandler handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// The manager-type check rejects deliveries from other managers, so the PenTouchEventArgs
        /// cast only meets TouchMove arguments.
        /// </summary>
        public bool ReceiveWeakEvent(
            Type managerType,
            object sender,
            EventArgs e)
        {
            //イベントを処理する必要があるかの確認
            if (managerType != typeof(PenTouchMoveEventManager))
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
        /// The handler stays strongly held inside the listener, while the manager keeps only a weak
        /// reference to the listener. Collecting the listener therefore silently ends move
        /// delivery.
        /// </summary>
        private PenTouchEventHandler _handler;
        #endregion
    }

    /// <summary>
    /// PenTouchMove用WeakEventManagerクラス
    /// </summary>
    public class PenTouchMoveEventManager : WeakEventManager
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
                // Attached once per source. StopListening removes the same method when WPF finds
                // that source has no listeners left.
                ipt.TouchMove += IPenTouchMonitor_TouchMove;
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
                ipt.TouchMove -= IPenTouchMonitor_TouchMove;
            }
        }

        private void IPenTouchMonitor_TouchMove(object sender, PenTouchEventArgs e)
        {
            base.DeliverEvent(sender, e);
        }

        #region プロパティ

        /// <summary>
        /// 現在のPenTouchMoveEventManagerを取得します。
        /// </summary>
        public static PenTouchMoveEventManager CurrentManager
        {
            get
            {
                var type = typeof(PenTouchMoveEventManager);

                // The lookup runs on every access. A new manager is created and stored only when
                // none is registered yet.
                PenTouchMoveEventManager manager = GetCurrentManager(type) as PenTouchMoveEventManager;

                if(manager == null)
                {
                    manager = new PenTouchMoveEventManager();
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
            // Removes only the entry for this source and listener pair. Other sources the listener
            // was added to keep delivering.
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        #endregion
    }
}
