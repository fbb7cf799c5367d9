/*
 * A file-selection message for opening PowerPoint files. Besides the base file-selection data, it
 * carries a board type, a menu position and an ordered list of files, all as dependency
 * properties. CreateInstanceCore builds a copy with the same message key, assigns the three extra
 * properties, then passes the copy to CopyProperties before returning it.
 */
using System.Collections.Generic;
using System.Windows;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Messaging.Message.IO;


namespace WhiteBoard.View.Messaging
{
	/// <summary>
	/// PowerPointファイルを開くためのメッセージです。
	/// </summary>
	class OpenPowerPointSelectionMessage : FileSelectionMessage
	{
		#region コンストラクタ

		/// <summary>
		/// デフォルトのコンストラクタです。
		/// </summary>
		public OpenPowerPointSelectionMessage()
		{
		}

		/// <summary>
		/// メッセージのキーを指定したコンストラクタです。
		/// </summary>
		/// <param name="messageKey">メッセージキー</param>
		public OpenPowerPointSelectionMessage(string messageKey)
			: base(messageKey)
		{
		}

		#endregion


		#region プロパティ

		/// <summary>
		/// 依存関係プロパティのインスタンス
		/// 	BoardType
		/// </summary>
		public static readonly DependencyProperty BoardTypeProperty
			= DependencyProperty.Register("BoardType", typeof(DrawingBoardType), typeof(OpenPowerPointSelectionMessage),
				new UIPropertyMetadata(DrawingBoardType.None));

		/// <summary>
		/// 依存関係プロパティのインスタンス
		/// 	MenuPosition
		/// </summary>
		public static readonly DependencyProperty MenuPositionProperty
			= DependencyProperty.Register("MenuPosition", typeof(DrawingMenuPosition), typeof(OpenPowerPointSelectionMessage),
				new UIPropertyMetadata(DrawingMenuPosition.None));

		/// <summary>
		/// 依存関係プロパティのインスタンス
		/// 	FileList
		/// </summary>
		public static readonly DependencyProperty FileListProperty
			= DependencyProperty.Register("FileList", typeof(List<string>), typeof(OpenPowerPointSelectionMessage),
				new UIPropertyMetadata(new List<string>()));


		/// <summary>
		/// 描画ボードタイプを設定、取得します。
		/// </summary>
		public DrawingBoardType BoardType
		{
			get
			{
				// Reads DrawingBoardType.None until a value is set.
				return (DrawingBoardType)GetValue(BoardTypeProperty);
			}
			set
			{
				SetValue(BoardTypeProperty, value);
			}
		}

		/// <summary>
		/// メインメニュー位置を設定、取得します。
		/// </summary>
		public DrawingMenuPosition MenuPosition
		{
			get
			{
				// Reads DrawingMenuPosition.None until a value is set.
				return (DrawingMenuPosition)GetValue(MenuPositionProperty);
			}
			set
			{
				SetValue(MenuPositionProperty, value);
			}
		}

		/// <summary>
		/// 開くファイルの順番リストを設定、取得します。
		/// </summary>
		public List<string> FileList
		{
			get
			{
				// An instance whose FileList was never set reads the single List object registered
				// as the metadata default, the same object every such instance sees.
				return (List<string>)GetValue(FileListProperty);
			}
			set
			{
				SetValue(FileListProperty, value);
			}
		}

		#endregion

		#region ファイナライザ

		#endregion


		#region Publicメソッド

		#endregion


		#region Protectedメソッド

		/// <summary>
		/// @inheritdoc
		/// </summary>
		/// <returns>値がコピーされた Message</returns>
		protected override Freezable CreateInstanceCore()
		{
			// The copy gets the same FileList reference, so the original and the copy share one
			// list object.
			OpenPowerPointSelectionMessage message = new OpenPowerPointSelectionMessage(MessageKey)
			{
				BoardType	 = this.BoardType,
				MenuPosition = this.MenuPosition,
				FileList	 = this.FileList
			};

			// CopyProperties runs after the three assignments, on the already-populated copy.
			CopyProperties(message);
			return message;
		}

		#endregion


		#region Privateメソッド

		#endregion


		#region イベント

		#endregion


		#region イベントハンドラ

		#endregion


		#region デリゲート

		#endregion


		#region インスタンス変数

		#endregion
	}
}
