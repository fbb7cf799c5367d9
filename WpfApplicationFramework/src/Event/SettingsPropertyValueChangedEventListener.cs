using System;
using System.Windows;
using WpfApplicationFramework.Model.Settings;

namespace WpfApplicationFramework.Event
{
	/// <summary>
	/// <see cref="SettingsPropertyValueChangedEventListener"/> のコールバックを呼び出す。
	/// </summary>
	public class SettingsPropertyValueChangedEventListener : IWeakEventListener
	{
		private EventHandler<SettingsPropertyValueChangedEventArgs> _handler;

		/// <summary>
		/// <see cref="SettingsPropertyValueChangedEventListener"/> クラスの新しいインスタンスを初期化する。
		/// </summary>
		/// <param name="handler">実際にリスナーとして登録された時に、このハンドラーが呼ばれます。</param>
		public SettingsPropertyValueChangedEventListener(EventHandler<SettingsPropertyValueChangedEventArgs> handler)
		{
			_handler = handler;
		}

		/// <summary>
		/// <see cref="SettingsPropertyValueChangedEventManager"/> はイベントのイベント マネージャーで、
		/// on event (source or storage) を保持する。 ソース は managerType の型から渡される。
		/// 
		/// <see cref="SettingsPropertyValueChangedEventManager.DeliverEvent"/> が呼ばれた すべての
		/// リスナーは、特定の managerType イベントに与えられる。
		/// そして managerType は リスナー の機能を記録するために, <see cref="SettingsPropertyValueChangedEventManager.AddListener"/> で 
		/// 最初に使用されるべきです。
		/// </summary>
		/// <param name="managerType">呼び出しもとのマネージャー クラスの型。</param>
		/// <param name="sender">イベントのソース。 マネージャーによっては、ソースは使用されない場合があります。</param>
		/// <param name="e">イベントは、それを利用する処理のためのイベント データをカプセル化する。</param>
		/// <returns>リスナーは、例外が発生しない限り true です。</returns>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType != typeof(SettingsPropertyValueChangedEventManager))
			{
				return false;
			}
			_handler(sender, (SettingsPropertyValueChangedEventArgs)e);
			return true;
		}
	}
}
