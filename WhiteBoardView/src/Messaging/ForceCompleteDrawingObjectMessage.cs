/*
 * A message asking that drawing objects in progress be completed at once, optionally limited to
 * the pens in TargetPens.
 */
using System.Collections.Generic;
using System.Windows;
using WhiteBoard.Model.Service.Input;
using WpfApplicationFramework.Messaging;

namespace WhiteBoard.View.Messaging
{
	/// <summary>
	/// 強制的に描画オブジェクト作成を完了するよう要求するメッセージ。
	/// </summary>
	class ForceCompleteDrawingObjectMessage : InteractionMessage
	{
		public ForceCompleteDrawingObjectMessage() : this(null)
		{
		}

		public ForceCompleteDrawingObjectMessage(string messageKey) : base(messageKey)
		{
		}

		protected override System.Windows.Freezable CreateInstanceCore()
		{
			// The clone copies TargetPens into a new list so later changes to either list do not
			// affect the other; null stays null.
			var instance = new ForceCompleteDrawingObjectMessage(this.MessageKey);
			if (TargetPens != null)
			{
				instance.TargetPens = new List<PenID>(TargetPens);
			}
			return instance;
		}

		/// <summary>
		/// 強制完了対象のペンID
		/// </summary>
		public IList<PenID> TargetPens { get; set; }
	}
}
