using System.Xml;

using WhiteBoard.Model.DrawingObject;
using WpfApplicationFramework.Xml;

namespace WhiteBoard.Model.Project
{
	public partial class WhiteBoardProject
	{
		// Polyline, polygon and path shapes have no drawing object class (DrawingObjectFactory creates none),
		// so the program never holds one. They are written with the common shape attributes, and a file
		// that holds one loads without it (a null result is skipped like any unreadable object).

		#region Deserialize

		static IDrawingObject DeserializePolylineDrawingObject(XmlElement objElement)
		{
			return null;
		}

		static IDrawingObject DeserializePolygonDrawingObject(XmlElement objElement)
		{
			return null;
		}

		static IDrawingObject DeserializePathDrawingObject(XmlElement objElement)
		{
			return null;
		}

		#endregion

		#region Serialize

		static void SerializePolylineDrawingObject(XmlDocument document, XmlElement parentElement, IShapeDrawingObject obj)
		{
			XmlElement objElm = parentElement.AddChildElement(document, ElementNames.PolylineDrawingObject);

			SerializeShapeAttribute(document, objElm, obj);
		}

		static void SerializePolygonDrawingObject(XmlDocument document, XmlElement parentElement, IShapeDrawingObject obj)
		{
			XmlElement objElm = parentElement.AddChildElement(document, ElementNames.PolygonDrawingObject);

			SerializeShapeAttribute(document, objElm, obj);
		}

		static void SerializePathDrawingObject(XmlDocument document, XmlElement parentElement, IShapeDrawingObject obj)
		{
			XmlElement objElm = parentElement.AddChildElement(document, ElementNames.PathDrawingObject);

			SerializeShapeAttribute(document, objElm, obj);
		}

		#endregion
	}
}
