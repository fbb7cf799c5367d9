using WpfApplicationFramework.Messaging;

namespace WhiteBoard.View.Messaging
{
	/// <summary>
	/// ForceCompleteDrawingObjectMessage を受けて、描画途中のオブジェクトを確定させるアクション (MainWindow.xaml)。
	/// </summary>
	class ForceCompleteDrawingObjectAction : InteractionMessageAction<MainWindow>
	{
		protected override bool InvokeAction(InteractionMessage message)
		{
			ForceCompleteDrawingObjectMessage msg = message as ForceCompleteDrawingObjectMessage;
			if (msg == null)
				return false;

			this.AssociatedObject.DrawingForm.ForceCompleteDrawingObjects(msg.TargetPens);

			return true;
		}
	}
}
