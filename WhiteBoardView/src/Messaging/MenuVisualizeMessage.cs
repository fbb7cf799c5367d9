/*
 * Interaction message telling the view to show or hide the menu, along with whether to animate and
 * the menu position, each held in a dependency property.
 */
using System.Windows;
using WpfApplicationFramework.Messaging;

using WhiteBoard.Model.Settings;

namespace WhiteBoard.View.Messaging
{
	internal class MenuVisualizeMessage : InteractionMessage
	{
		/// <summary>
		/// Defaults: Left position, not visualized, no animation.
		/// </summary>
		public static readonly DependencyProperty MenuPositionProperty =
			DependencyProperty.Register( "MenuPosition", typeof(DrawingMenuPosition), typeof(MenuVisualizeMessage), new UIPropertyMetadata(DrawingMenuPosition.Left));

		public static readonly DependencyProperty VisualizeProperty = 
			DependencyProperty.Register("Visualize", typeof(bool), typeof(MenuVisualizeMessage), new UIPropertyMetadata(false));

		public static readonly DependencyProperty IsAnimationProperty =
			DependencyProperty.Register("IsAnimation", typeof(bool), typeof(MenuVisualizeMessage), new UIPropertyMetadata(false));

		/// <summary>
		/// Every constructor ends in the (bool, string) one; only Visualize can be given there, so
		/// IsAnimation and MenuPosition are set afterwards as properties.
		/// </summary>
		public MenuVisualizeMessage()
			: this(false, null)
		{
		}

		public MenuVisualizeMessage(string messageKey)
			: this(false, messageKey)
		{
		}

		public MenuVisualizeMessage(bool visualize)
			: this(visualize, null)
		{
		}

		public MenuVisualizeMessage(bool visualize, string messageKey)
			: base(messageKey)
		{
			this.Visualize = visualize;
		}

		protected override System.Windows.Freezable CreateInstanceCore()
		{
			// Freezable copies are made through this, so all three values and the message key are
			// carried across; a property left out here would revert to its default in the copy.
			return new MenuVisualizeMessage(base.MessageKey)
			{
				Visualize = this.Visualize,
				IsAnimation = this.IsAnimation,
				MenuPosition = this.MenuPosition
			};
		}
		public WhiteBoard.Model.Settings.DrawingMenuPosition MenuPosition
		{
			get { return (WhiteBoard.Model.Settings.DrawingMenuPosition)GetValue(MenuPositionProperty); }
			set { SetValue(MenuPositionProperty, value); }
		}

		public bool Visualize
		{
			get { return (bool)GetValue(VisualizeProperty); }
			set { SetValue(VisualizeProperty, value); }
		}
		public bool IsAnimation
		{
			get { return (bool)GetValue(IsAnimationProperty); }
			set { SetValue(IsAnimationProperty, value); }
		}
	}
}
