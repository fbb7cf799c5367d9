/*
 * Shape view model whose geometry comes from an IGeometryDrawingObject model, built by the factory
 * when none is supplied.
 */
using System.Windows.Media;
using WhiteBoard.Model.DrawingObject;

namespace WhiteBoard.View.DrawingObject
{
	/// <summary>
	/// ジオメトリ描画オブジェクトビューモデル
	/// </summary>
	abstract class GeometryDrawingObjectViewModel : ShapeDrawingObjectViewModel
	{
		public GeometryDrawingObjectViewModel()
            : base( DrawingObjectFactory.CreateShapeDrawingObject(ShapeType.Geometry) )
		{
		}
		public GeometryDrawingObjectViewModel(IGeometryDrawingObject drawObj)
			: base( drawObj )
		{
		}

		protected override System.Windows.Media.Geometry CreateGeometry()
		{
			// The clone must be a Geometry at runtime or this cast throws.
			return (Geometry)GeometryDrawingObject.Clone();
		}

		public IGeometryDrawingObject GeometryDrawingObject
		{
			get { return (IGeometryDrawingObject)this.DrawingObject; }
		}
	}
}
