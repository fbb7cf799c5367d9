/*
 * Defines four selection modes and a drawing-board view model that stores the chosen mode and
 * makes sure the board has a page to draw on. The parameterless constructor asks the factory for a
 * color board and passes it, with no parent, to the two-argument constructor. That constructor
 * lets the base constructor run first and then adds one new page if the board still has none. The
 * SelectionMode setter raises change notification only when the value actually differs.
 */
using System.Windows;
using WhiteBoard.Model.DrawingObject;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Windows.Point;
using Color = System.Windows.Media.Color;
using WpfApplicationFramework.View;
using Mouse = System.Windows.Input.Mouse;
using WpfApplicationFramework;
using WhiteBoard.View.Utility;

namespace WhiteBoard.View.DrawingObject
{
	/// <summary>
	/// Four selection modes: range, desktop, window and fixed size, in that declared order.
	/// </summary>
	internal enum DesktopSelectionMode
	{
		/// <summary>
		/// 範囲選択
		/// </summary>
		RangeSeletion,

		/// <summary>
		/// デスクトップ
		/// </summary>
		Desktop,

		/// <summary>
		/// ウィンドウ
		/// </summary>
		Window,

		/// <summary>
		/// 固定サイズ
		/// </summary>
		FixedSize
	}
	/// <summary>
	/// デスクトップ描画ボードのビューモデルクラス
	/// </summary>
	internal class DesktopDrawingBoardViewModel : DrawingBoardViewModel
	{
		//============================================================
		//  プロパティ
		//============================================================
		#region プロパティ
		/// <summary>
		/// 選択モードを取得または設定する
		/// </summary>
		[ViewModelProperty("SelectionMode")]
		public DesktopSelectionMode SelectionMode
		{
			get { return _selectionMode; }
			set
			{
				// Assigning the mode already held does nothing, so repeated sets with the same
				// value raise no notification.
				if (_selectionMode != value)
				{
					_selectionMode = value;
					RaisePropertyChanged(() => this.SelectionMode);
				}
			}
		}
		#endregion

		//============================================================
		//  フィールド
		//============================================================
		#region フィールド
		//** 選択モード
		private DesktopSelectionMode _selectionMode;
		#endregion

		
		//============================================================
		//  コンストラクタ
		//============================================================
		#region コンストラクタ
		/// <summary>
		/// デスクトップ描画ボードのビューモデルの新しいインスタンスを初期化する
		/// </summary>
		public DesktopDrawingBoardViewModel()
			: this( null, DrawingObjectFactory.CreateDrawingBoard<IColorDrawingBoard>(DrawingBoardType.Color) )
		{ }

		/// <summary>
		/// デスクトップ描画ボードのビューモデルの新しいインスタンスを初期化する
		/// </summary>
		/// <param name="parent">親ビューモデル</param>
		/// <param name="drawBoard">描画ボード</param>
		public DesktopDrawingBoardViewModel( IViewModel parent, IDrawingBoard drawBoard )
			: base( parent, drawBoard )
		{
			// デスクトップに描くページ (デスクトップボードはページを持たずに作られます)
			if ( this.Pages.Count == 0 )
			{
				// This runs after the base constructor, so Pages already shows what the board
				// brought in. One page is added only when that left the list empty. A board that
				// already has pages keeps them as they are.
				this.Pages.Add( new DrawingPageViewModel( this, DrawingObjectFactory.CreateDrawingPage() ) );
			}
		}
		#endregion
	}
}
