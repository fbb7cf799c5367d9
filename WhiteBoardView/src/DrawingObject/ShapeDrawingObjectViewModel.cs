/*
 * Abstract base for shape view models. Line color, thickness, pen style and the highlighter flag
 * are passed straight through to the underlying shape object, and change notification is raised
 * only when a value really changes. The WPF geometry that each subclass builds in CreateGeometry
 * is held behind a weak reference. It is rebuilt whenever there is none yet or the garbage
 * collector has reclaimed it. The draw start and end positions, line-mode flag and start time are
 * only stored here.
 */
using System;
using WpfApplicationFramework.View;
using System.Windows;
using System.Windows.Media;
using System.Drawing.Drawing2D;
using WhiteBoard.Model.DrawingObject;
using System.Drawing.Imaging;
using WpfApplicationFramework;
using WhiteBoard.View.Utility;
using System.Drawing;
using Point = System.Windows.Point;
using Color = System.Windows.Media.Color;
using Pen = System.Drawing.Pen;
using WpfApplicationFramework.View.Utility;

namespace WhiteBoard.View.DrawingObject
{
	/// <summary>
	/// シェイプ描画オブジェクトのビューモデルクラス
	/// </summary>
	internal abstract class ShapeDrawingObjectViewModel : DrawingObjectViewModel
	{
		//============================================================
		//  フィールド
		//============================================================
		#region フィールド
		// 描画情報
		private WeakReference _geometry;	//** ジオメトリ
		//============================================================
		#endregion

		/// <summary>
		/// ジオメトリを作成する
		/// </summary>
		/// <returns>ジオメトリ</returns>
		protected abstract Geometry CreateGeometry();


		//============================================================
		//  コンストラクタ
		//============================================================
		#region コンストラクタ
		/// <summary>
		/// シェイプ描画オブジェクトのビューモデルの新しいインスタンスを初期化
		/// </summary>
		/// <param name="drawObj">描画オブジェクト</param>
		public ShapeDrawingObjectViewModel(IShapeDrawingObject drawObj)
			: base( drawObj )
		{ }
		#endregion

		#region プロパティ
		/// <summary>
		/// 線の色を取得または設定する
		/// </summary>
		[ViewModelProperty("Color")]
		public Color Color
		{
			get
			{
				return this.ShapeDrawingObject.Color;
			}
			set
			{
				// Unchanged colors are ignored, so bindings that write back the same value raise
				// no notification.
				if (this.ShapeDrawingObject.Color != value)
				{
					this.ShapeDrawingObject.Color = value;
					RaisePropertyChanged(() => this.Color);
				}
			}
		}

		/// <summary>
		/// 線の太さを取得または設定する
		/// </summary>
		[ViewModelProperty("Thickness")]
		public double Thickness
		{
			get
			{
				return this.ShapeDrawingObject.Thickness;
			}
			set
			{
				// The comparison is an exact double equality, so any difference at all counts as a
				// change.
				if (this.ShapeDrawingObject.Thickness != value)
				{
					this.ShapeDrawingObject.Thickness = value;
					RaisePropertyChanged(() => this.Thickness);
				}
			}
		}

		/// <summary>
		/// 線の種類を取得または設定する
		/// </summary>
		[ViewModelProperty("PenStyle")]
		public PenStyle PenStyle
		{
			get
			{
				return this.ShapeDrawingObject.Style;
			}
			set
			{
				if (this.ShapeDrawingObject.Style != value)
				{
					this.ShapeDrawingObject.Style = value;
					RaisePropertyChanged(() => this.PenStyle);
				}
			}
		}

		/// <summary>
		/// 蛍光ペンかどうかを取得または設定する
		/// </summary>
		[ViewModelProperty("IsHighlighter")]
		public bool IsHighlighter
		{
			get
			{
				return this.ShapeDrawingObject.IsHighlighter;
			}
			set
			{
				if (this.ShapeDrawingObject.IsHighlighter != value)
				{
					this.ShapeDrawingObject.IsHighlighter = value;
					RaisePropertyChanged(() => this.IsHighlighter);
				}
			}
		}

		/// <summary>
		/// IShapeDrawingObject オブジェクトを取得する
		/// </summary>
		public IShapeDrawingObject ShapeDrawingObject
		{
			get
			{
				// This is an explicit cast; a drawing object that is not an IShapeDrawingObject
				// throws InvalidCastException.
				return (IShapeDrawingObject)this.DrawingObject;
			}
		}

		/// <summary>
		/// シェイプの種類を取得する
		/// </summary>
		public ShapeType ShapeType
		{
			get
			{
				return this.ShapeDrawingObject.ShapeType;
			}
		}

		/// <summary>
		/// ジオメトリを取得する
		/// </summary>
		public Geometry Geometry
		{
			get
			{
				// The local variable keeps a strong reference, so the geometry just built or read
				// cannot be collected before it is returned.
				Geometry geomery;
				// The first access creates the geometry and starts the weak cache.
				if (_geometry == null)
				{
					geomery = CreateGeometry();
					_geometry = new WeakReference(geomery);
				}
				else
				{
					// Target becomes null once the collector has reclaimed the geometry. A fresh
					// one is then built from the current state and cached again.
					geomery = _geometry.Target as Geometry;
					if (geomery == null)
					{
						geomery = CreateGeometry();
						_geometry = new WeakReference(geomery);
					}
				}
				return geomery;
			}
		}
		/// <summary>
		/// 図形描画の開始位置を取得または設定する
		/// </summary>
		public Point DrawStartPosition { get; set; }
		/// <summary>
		/// 図形描画の終了位置を取得または設定する
		/// </summary>
		public Point DrawEndPosition { get; set; }
		/// <summary>
		/// 線描画モードかどうかを取得または設定する
		/// </summary>
		public bool IsLineMode { get; set; }

		public int DrawStartTime { get; set; }
		#endregion
	}
}
