/*
 * Reads and writes whiteboard projects as XML. A root element carries the version, display
 * resolution and style attributes; boards hold pages, pages hold drawing objects, and objects can
 * nest inside groups. Load and Save walk that tree from the top down through a chain of static
 * Deserialize and Serialize helpers, each of which handles one element and passes its children to
 * the next level. Enum values are stored as fixed text names through paired ConvertFrom and
 * ConvertTo lookups, and all element and attribute names come from the nested name classes. A
 * second pair, LoadDrawingObjects and SaveDrawingObjects, uses the same object format for a flat
 * list of objects with no boards or pages.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;

using WhiteBoard.Model.DrawingObject;
using WpfApplicationFramework.Helper;
using WpfApplicationFramework.Xml;

namespace WhiteBoard.Model.Project
{
	public partial class WhiteBoardProject
	{
		/// <summary>
		/// Save writes these two as "major.minor", so the current pair produces the Version
		/// attribute "1.5". Load compares against a float literal of the same value rather than
		/// these constants, so the constants and that literal must change together when the format
		/// changes.
		/// </summary>
		const int PROJECT_MAJOR_VERSION = 1;
		const int PROJECT_MINOR_VERSION = 5;

		/// <summary>
		/// Only the extension text is defined here; nothing in this class appends it to a path or
		/// checks it.
		/// </summary>
		public const string PROJECT_FILE_EXTENSION = ".wbp";

		/// <summary>
		/// A new project starts with an empty board list, image data embedding turned on and the
		/// Standard style. Save writes exactly these values if the caller changes nothing.
		/// </summary>
		public WhiteBoardProject()
		{
			DrawingBoards = new List<IDrawingBoard>();
			IsWriteImageData = true;
			Style = ProjectStyle.Standard;
		}

		#region Public propperties

		/// <summary>
		/// Only Load sets this, from the file's Version attribute. Save ignores it and always
		/// writes the constants, so a 1.2 file that is loaded and saved again becomes a 1.5 file.
		/// </summary>
		public int MajorVersion { get; private set; }

		public int MinorVersion { get; private set; }

		/// <summary>
		/// Load and Save neither read nor write the name.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The constructor creates the list once and nothing replaces it afterwards. Load clears
		/// and refills it in place, so any reference held elsewhere sees the newly loaded boards.
		/// </summary>
		public List<IDrawingBoard> DrawingBoards { get; private set; }

		/// <summary>
		/// Saved as base64 of the stream's internal buffer through GetBuffer. After Load, a loaded
		/// thumbnail stream is positioned at its end, because DeserializeThumbnail does not rewind
		/// it.
		/// </summary>
		public MemoryStream Thumbnail { get; set; }

		/// <summary>
		/// Written as the DisplayResolution attribute. When that attribute is missing or cannot be
		/// parsed on load, the value becomes 0 by 0 and the load continues.
		/// </summary>
		public System.Drawing.Size DisplayResolution { get; set; }

		/// <summary>
		/// Stored as the enum member name: Save writes Style.ToString() and Load reads it back with
		/// Enum.Parse, falling back to Standard on any failure.
		/// </summary>
		public ProjectStyle Style { get; set; }

		#endregion

		/// <summary>
		/// Opens the file read-only while still letting other readers open it, and disposes the
		/// stream once parsing ends. Project exceptions pass through unchanged. Any other
		/// exception, such as a missing file or denied access, is wrapped together with the current
		/// method.
		/// </summary>
		public virtual void Load(string fileName)
		{
			try
			{
				using (FileStream s = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					this.Load(s);
				}
			}
			catch (WhiteBoardProjectException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(ex.ToString(), MethodBase.GetCurrentMethod(), ex);
			}
		}

		/// <summary>
		/// Parses the whole stream, then fills this instance in this order: version, display
		/// resolution, style, boards, thumbnail. Fields are set as parsing goes, so an exception
		/// part-way through leaves the fields and boards already set in place. Load into a fresh
		/// instance when all-or-nothing behaviour is needed. The stream is not closed here.
		/// </summary>
		public void Load(Stream stream)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				// With no resolver, external entities and DTD references in the file are not
				// fetched, so loading reads nothing beyond the given stream.
				doc.XmlResolver = null;
				doc.Load(stream);

				XmlElement projElm = doc.DocumentElement;
				// If the root element has any other name, the load stops here, before any field of
				// this instance has changed.
				if (!IsEquals(projElm.Name, ElementNames.Project))
				{
					throw new WhiteBoardProjectException("<Project> tag not found.");
				}

				try
				{
					float CurrentVersion = 1.5F;
					// The en-US number format makes "1.5" parse the same way on machines whose
					// culture uses a comma as the decimal separator. Any version above 1.5, such
					// as "1.6" or "2.0", is refused rather than read with unknown content.
					float v = float.Parse(projElm.GetAttributeValue(AttributeNames.Version), System.Globalization.CultureInfo.GetCultureInfo("en-US").NumberFormat);
					if (v > CurrentVersion)
					{
						throw new WhiteBoardProjectNewerVersionException(string.Format("Project is newer version. >> {0:F1}", v));
					}
					// The fraction is recovered by rounding because float subtraction is inexact.
					// For "1.2", v - 1 is about 0.2000000048, times 10 is about 2.00000005, and
					// Math.Round gives MinorVersion 2 with MajorVersion 1.
					this.MajorVersion = (int)v;
					this.MinorVersion = (int)Math.Round((v - this.MajorVersion) * 10);
				}
				catch (WhiteBoardProjectException we)
				{
					// Project exceptions raised in the block above leave as they are. Only other
					// failures, such as a missing attribute or text that float.Parse rejects,
					// reach the next catch and get the version-specific message.
					throw we;
				}
				catch (Exception ex)
				{
					throw new WhiteBoardProjectException("'Version' attribute is invalid.", ex);
				}

				try
				{
					string dispReso = projElm.GetAttributeValue(AttributeNames.DisplayResolution);
					this.DisplayResolution = XmlValueConverter.ToDrawingSize(dispReso);
				}
				catch (Exception)
				{
					// Any failure here, including a missing attribute, is tolerated: the
					// resolution just becomes 0 by 0.
					this.DisplayResolution = new System.Drawing.Size(0, 0);
				}

				try
				{
					string projStyle = projElm.GetAttributeValue(AttributeNames.Style);
					// Enum.Parse matches the member name that Save writes. An unknown or missing
					// name goes to the catch, and the style reverts to Standard.
					this.Style = (ProjectStyle)Enum.Parse(typeof(ProjectStyle), projStyle);
				}
				catch (Exception)
				{
					this.Style = ProjectStyle.Standard;
				}

				// Boards from an earlier load are dropped first, so loading twice into one
				// instance does not pile up boards.
				this.DrawingBoards.Clear();

				XmlElement bsElm = projElm.GetChildElement(ElementNames.DrawingBoards);
				List<XmlElement> boardElms = bsElm.GetChildElements(ElementNames.DrawingBoard);
				foreach (XmlElement be in boardElms)
				{
					// A board whose type is missing or unknown comes back null and is skipped
					// without an error. The loaded list can therefore be shorter than the number
					// of board elements in the file.
					IDrawingBoard board = DeserializeDrawingBoard(be);
					if (board != null)
					{
						this.DrawingBoards.Add(board);
					}
				}

				// The thumbnail is optional: the false argument is paired with a null check. When
				// the element is absent, the existing Thumbnail value is kept rather than cleared.
				XmlElement thumbElm = projElm.GetChildElement(ElementNames.Thumbnail, false);
				if (thumbElm != null)
				{
					this.Thumbnail = DeserializeThumbnail(thumbElm);
				}
			}
			catch (WhiteBoardProjectException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(ex.ToString(), MethodBase.GetCurrentMethod(), ex);
			}
		}

		/// <summary>
		/// Reads the flat layout written by SaveDrawingObjects, where DrawingObjects sits directly
		/// under the root instead of inside boards and pages. It makes the same root-name and
		/// version checks as Load. The results go only to the returned list and the out parameter;
		/// no instance state outlives the call. Objects that deserialize to null are left out of
		/// the list.
		/// </summary>
		public static IList<IDrawingObject> LoadDrawingObjects(Stream stream, out System.Drawing.Size displayResolution)
		{
			try
			{
				List<IDrawingObject> drawObjs = new List<IDrawingObject>();
				WhiteBoardProject proj = new WhiteBoardProject();

				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(stream);

				XmlElement projElm = doc.DocumentElement;
				if (!IsEquals(projElm.Name, ElementNames.Project))
				{
					throw new WhiteBoardProjectException("<Project> tag not found.");
				}

				try
				{
					float CurrentVersion = 1.5F;
					float v = float.Parse(projElm.GetAttributeValue(AttributeNames.Version), System.Globalization.CultureInfo.GetCultureInfo("en-US").NumberFormat);
					if (v > CurrentVersion)
					{
						// Here a newer version is reported with the general project exception
						// type, so a caller cannot tell it apart from other load failures by type.
						throw new WhiteBoardProjectException(string.Format("Project is newer version. >> {0:F1}", v));
					}
				}
				catch (WhiteBoardProjectException we)
				{
					throw we;
				}
				catch (Exception ex)
				{
					throw new WhiteBoardProjectException("'Version' attribute is invalid.", ex);
				}

				try
				{
					string dispReso = projElm.GetAttributeValue(AttributeNames.DisplayResolution);
					// The out parameter is assigned on both paths, so every normal return supplies
					// a resolution, which is 0 by 0 when the attribute is missing or invalid.
					displayResolution = XmlValueConverter.ToDrawingSize(dispReso);
				}
				catch (Exception)
				{
					displayResolution = new System.Drawing.Size(0, 0);
				}

				XmlElement objsElm = projElm.GetChildElement(ElementNames.DrawingObjects);
				List<XmlElement> objElms = objsElm.GetChildElements(ElementNames.DrawingObject);
				foreach (XmlElement oe in objElms)
				{
					IDrawingObject drawObj = DeserializeDrawingObject(oe);
					if (drawObj != null)
					{
						drawObjs.Add(drawObj);
					}
				}

				return drawObjs;
			}
			catch (WhiteBoardProjectException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(ex.ToString(), MethodBase.GetCurrentMethod(), ex);
			}
		}

		#region Deserialize

		/// <summary>
		/// Returns null, so the caller skips the board, when the Type attribute is empty or
		/// missing, when the text matches no known board type, or when the factory throws for it.
		/// Failures deeper down, in pages or objects, are not caught here and abort the whole load.
		/// </summary>
		static IDrawingBoard DeserializeDrawingBoard(XmlElement boardElement)
		{
			IDrawingBoard board = null;

			string typeString = boardElement.GetAttributeValue(AttributeNames.Type);
			if (string.IsNullOrEmpty(typeString)) return null;

			try
			{
				// ConvertFromDrawingBoardTypeString throws ArgumentException for unknown text.
				// That exception, and any from the factory, both end in the catch below.
				board = DrawingObjectFactory.CreateDrawingBoard(ConvertFromDrawingBoardTypeString(typeString));
			}
			catch (Exception)
			{
				return null;
			}

			XmlElement pagesElm = boardElement.GetChildElement(ElementNames.DrawingPages);
			List<XmlElement> pageElms = pagesElm.GetChildElements(ElementNames.DrawingPage);
			foreach (XmlElement pe in pageElms)
			{
				IDrawingPage page = DeserializeDrawingPage(pe);
				if (page != null)
				{
					board.DrawingPages.Add(page);
				}
			}

			return board;
		}

		/// <summary>
		/// Builds a page in four steps: background type, the background detail that type needs,
		/// drawing objects, and an optional thumbnail. Only the detail that matches the chosen type
		/// is read; a CustomColor page, for example, ignores any template number attribute. A
		/// missing or invalid background type falls back to White, but a detail value that is
		/// present and invalid aborts the load.
		/// </summary>
		static IDrawingPage DeserializeDrawingPage(XmlElement pageElement)
		{
			DrawingPage page = new DrawingPage();

			try
			{
				string backgroundTypeString = pageElement.GetAttributeValue(AttributeNames.BackgroundType);
				page.BackgroundType = ConvertFromBackgroundTypeString(backgroundTypeString);
			}
			catch (Exception)
			{
				// Missing or unknown background text gives White, which also means none of the
				// three detail branches below run.
				page.BackgroundType = BackgroundType.White;
			}

			if (page.BackgroundType == BackgroundType.Template)
			{
				try
				{
					string templteNumberString = pageElement.GetAttributeValue(AttributeNames.BackgroundTemplateNumber);
					// An empty or missing template number keeps the page's default. Only text that
					// Convert.ToInt32 rejects, such as "abc" or a number beyond the int range,
					// raises an error.
					if (!string.IsNullOrEmpty(templteNumberString))
					{
						page.BackgroundTemplateNumber = Convert.ToInt32(templteNumberString);
					}
				}
				catch (Exception ex)
				{
					throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", pageElement.Name, AttributeNames.BackgroundTemplateNumber),
						MethodBase.GetCurrentMethod(), ex);
				}
			}

			if (page.BackgroundType == BackgroundType.CustomPicture)
			{
				try
				{
					// The file stores only a bare name, which is resolved here under the project
					// temporary directory. "bgd_sky.png" becomes that directory plus
					// "bgd_sky.png".
					string fileName = DeserializeBackgroundImage(pageElement);
					if (!string.IsNullOrEmpty(fileName))
					{
						string tempDir = WhiteBoard.Model.Application.ApplicationModel.ProjectTemporaryDirectoryPath;
						string backgroundPath = Path.Combine(tempDir, fileName);
						// Rejects names that would resolve outside the temporary directory, such
						// as "..\other.png". It also catches an absolute path, which Path.Combine
						// returns unchanged when its second argument is rooted.
						if (!IsInsideDirectory(tempDir, backgroundPath))
						{
							throw new InvalidDataException(string.Format("Background file name is invalid. >> {0}", fileName));
						}
						page.BackgroundFileName = backgroundPath;
					}
				}
				catch (Exception ex)
				{
					throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", pageElement.Name, AttributeNames.BackgroundFileName),
						MethodBase.GetCurrentMethod(), ex);
				}
			}

			if (page.BackgroundType == BackgroundType.CustomColor)
			{
				try
				{
					string backgroundColorString = pageElement.GetAttributeValue(AttributeNames.BackgroundColor);
					// A missing color keeps the page's default background color; only text that
					// cannot be parsed raises an error.
					if (!string.IsNullOrEmpty(backgroundColorString))
					{
						page.BackgroundColor = XmlValueConverter.ToMediaColor(backgroundColorString);
					}
				}
				catch (Exception ex)
				{
					throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", pageElement.Name, AttributeNames.BackgroundColor),
						MethodBase.GetCurrentMethod(), ex);
				}
			}

			// Objects are read in document order and kept in that order in the page's list. An
			// object whose typed child element is missing comes back null and is dropped.
			XmlElement objsElm = pageElement.GetChildElement(ElementNames.DrawingObjects);
			List<XmlElement> objElms = objsElm.GetChildElements(ElementNames.DrawingObject);
			foreach (XmlElement oe in objElms)
			{
				IDrawingObject drawObj = DeserializeDrawingObject(oe);
				if (drawObj != null)
				{
					page.DrawingObjects.Add(drawObj);
				}
			}

			XmlElement thumbElm = pageElement.GetChildElement(ElementNames.Thumbnail, false);
			if (thumbElm != null)
			{
				// Optional, like the project thumbnail. Text that fails base64 decoding quietly
				// becomes a null thumbnail rather than an error.
				page.Thumbnail = DeserializeThumbnail(thumbElm);
			}

			return page;
		}

		/// <summary>
		/// Reads one DrawingObject element in two phases. First, the Type attribute, plus ShapeType
		/// for shapes, picks which child element to look for and which helper parses it. Then, only
		/// if a concrete object came back, the common attributes are applied: state, original
		/// bounds, bounds, rotation and properties. An unknown type or shape string aborts the
		/// load; a known type whose child element is missing returns null, and the caller drops it.
		/// </summary>
		static IDrawingObject DeserializeDrawingObject(XmlElement objElement)
		{
			DrawingObjectType drawType;
			ShapeType shapeType = ShapeType.None;
			try
			{
				string typeString = objElement.GetAttributeValue(AttributeNames.Type);
				drawType = ConvertFromDrawingObjectTypeString(typeString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.Type),
					MethodBase.GetCurrentMethod(), ex);
			}
			// ShapeType is read only for shapes. For every other type it stays None, and the inner
			// shape switch below is never reached.
			if (drawType == DrawingObjectType.Shape)
			{
				try
				{
					string shapeTypeString = objElement.GetAttributeValue(AttributeNames.ShapeType);
					shapeType = ConvertFromShapeTypeString(shapeTypeString);
				}
				catch (Exception ex)
				{
					throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.ShapeType),
						MethodBase.GetCurrentMethod(), ex);
				}
			}

			IDrawingObject drawObj = null;
			switch (drawType)
			{
				case DrawingObjectType.Stroke:
					{
						XmlElement strokeElm = objElement.GetChildElement(ElementNames.StrokeDrawingObject, false);
						if (strokeElm != null)
						{
							drawObj = DeserializeStrokeDrawingObject(strokeElm);
						}
					}
					break;
				case DrawingObjectType.Shape:
					// Each shape case looks for its own child element name. A ShapeType of None,
					// or any value without a case here, leaves drawObj null.
					switch (shapeType)
					{
						case ShapeType.Line:
							{
								XmlElement lineElm = objElement.GetChildElement(ElementNames.LineDrawingObject, false);
								if (lineElm != null)
								{
									drawObj = DeserializeLineDrawingObject(lineElm);
								}
							}
							break;
						case ShapeType.Rectangle:
							{
								XmlElement rectElm = objElement.GetChildElement(ElementNames.RectangleDrawingObject, false);
								if (rectElm != null)
								{
									drawObj = DeserializeRectangleDrawingObject(rectElm);
								}
							}
							break;
						case ShapeType.Ellipse:
							{
								XmlElement ellipseElm = objElement.GetChildElement(ElementNames.EllipseDrawingObject, false);
								if (ellipseElm != null)
								{
									drawObj = DeserializeEllipseDrawingObject(ellipseElm);
								}
							}
							break;
						case ShapeType.Triangle:
							{
								XmlElement triElm = objElement.GetChildElement(ElementNames.TriangleDrawingObject, false);
								if (triElm != null)
								{
									drawObj = DeserializeTriangleDrawingObject(triElm);
								}
								// Some cases put break inside their braces and others after them;
								// both end the case the same way.
								break;
							}
						case ShapeType.OvalCallout:
							{
								XmlElement calloutElm = objElement.GetChildElement(ElementNames.OvalCalloutDrawingObject, false);
								if (calloutElm != null)
								{
									drawObj = DeserializeOvalCalloutDrawingObject(calloutElm);
								}
								break;
							}
						case ShapeType.RightTriangle:
							{
								XmlElement triElm = objElement.GetChildElement(ElementNames.RightTriangleDrawingObject, false);
								if (triElm != null)
								{
									drawObj = DeserializeRightTriangleDrawingObject(triElm);
								}
							}
							break;
						case ShapeType.Polyline:
							{
								XmlElement shapeElm = objElement.GetChildElement(ElementNames.PolylineDrawingObject, false);
								if (shapeElm != null)
								{
									drawObj = DeserializePolylineDrawingObject(shapeElm);
								}
								break;
							}
						case ShapeType.Polygon:
							{
								XmlElement shapeElm = objElement.GetChildElement(ElementNames.PolygonDrawingObject, false);
								if (shapeElm != null)
								{
									drawObj = DeserializePolygonDrawingObject(shapeElm);
								}
								break;
							}
						case ShapeType.Path:
							{
								XmlElement shapeElm = objElement.GetChildElement(ElementNames.PathDrawingObject, false);
								if (shapeElm != null)
								{
									drawObj = DeserializePathDrawingObject(shapeElm);
								}
								break;
							}
					}
					break;
				case DrawingObjectType.Text:
					{
						XmlElement textElm = objElement.GetChildElement(ElementNames.TextDrawingObject, false);
						if (textElm != null)
						{
							drawObj = DeserializeTextDrawingObject(textElm);
						}
					}
					break;
				case DrawingObjectType.Image:
					{
						XmlElement imageElm = objElement.GetChildElement(ElementNames.ImageDrawingObject, false);
						if (imageElm != null)
						{
							drawObj = DeserializeImageDrawingObject(imageElm);
						}
					}
					break;
				case DrawingObjectType.Group:
					{
						XmlElement groupElm = objElement.GetChildElement(ElementNames.DrawingObjectGroup, false);
						if (groupElm != null)
						{
							// A group calls back into DeserializeDrawingObject for each member, so
							// groups nest as deeply as the file does.
							drawObj = DeserializeDrawingObjectGroup(groupElm);
						}
					}
					break;
			}

			if (drawObj != null)
			{
				try
				{
					string stateString = objElement.GetAttributeValue(AttributeNames.State);
					// The state is stored as an unsigned number, written by Save with ToHexString,
					// and is cast back to the enum here.
					drawObj.State = (DrawingObjectState)XmlValueConverter.ToUInt32(stateString);
				}
				catch (Exception ex)
				{
					throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.State),
						MethodBase.GetCurrentMethod(), ex);
				}

				try
				{
					string originalBoundsString = objElement.GetAttributeValue(AttributeNames.OriginalBounds);
					double[] originalBounds = XmlValueConverter.ToRectValue(originalBoundsString);
					// Negative width or height is clamped to 0 first, because the WPF Rect
					// constructor throws on negative sizes.
					originalBounds[2] = Math.Max(originalBounds[2], 0);
					originalBounds[3] = Math.Max(originalBounds[3], 0);

					Rect originalBoundsRect = new Rect(originalBounds[0], originalBounds[1], originalBounds[2], originalBounds[3]);

					// Lines are exempt, because a horizontal or vertical line has zero height or
					// width, as in bounds "10,20,50,0".
					if (drawObj.Type == DrawingObjectType.Shape && ((IShapeDrawingObject)drawObj).ShapeType == ShapeType.Line)
					{
						// do nothing
					}
					else
					{
						// For every other object, a zero-sized original box counts as bad data and
						// fails the load. Files written by Save never hit this, because Save
						// widens both sizes to at least 1.
						if (originalBoundsRect.Width == 0 || originalBoundsRect.Height == 0)
						{
							throw new InvalidDataException("Width or Height is zero.");
						}
					}

					drawObj.OriginalBounds = originalBoundsRect;
				}
				catch (Exception ex)
				{
					throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.OriginalBounds),
						MethodBase.GetCurrentMethod(), ex);
				}

				try
				{
					string boundsString = objElement.GetAttributeValue(AttributeNames.Bounds);
					double[] bounds = XmlValueConverter.ToRectValue(boundsString);
					bounds[2] = Math.Max(bounds[2], 0);
					bounds[3] = Math.Max(bounds[3], 0);

					Rect boundsRect = new Rect(bounds[0], bounds[1], bounds[2], bounds[3]);

					if (drawObj.Type == DrawingObjectType.Shape && ((IShapeDrawingObject)drawObj).ShapeType == ShapeType.Line)
					{
						// do nothing
					}
					else
					{
						// Unlike original bounds, a zero-sized current box is not an error:
						// non-line objects are widened to 1. So "10,20,-5,0" becomes a 1 by 1 box
						// at 10,20.
						boundsRect.Width = Math.Max(boundsRect.Width, 1);
						boundsRect.Height = Math.Max(boundsRect.Height, 1);
					}

					drawObj.Bounds = boundsRect;
				}
				catch (Exception ex)
				{
					throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.Bounds),
						MethodBase.GetCurrentMethod(), ex);
				}

				try
				{
					string angleString = objElement.GetAttributeValue(AttributeNames.RotationAngle);
					// A missing or unreadable angle aborts the load; unlike the bounds, the angle
					// is neither clamped nor normalised.
					drawObj.RotaionAngle = XmlValueConverter.ToDouble(angleString);
				}
				catch (Exception ex)
				{
					throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.RotationAngle),
						MethodBase.GetCurrentMethod(), ex);
				}

				// Properties are read last, after the typed fields and common attributes, and they
				// replace the object's existing property collection.
				DeserializeDrawingObjectProperties(objElement, drawObj.Properties);
			}

			return drawObj;
		}

		/// <summary>
		/// Returns without touching the collection when the properties element is absent; otherwise
		/// it clears and refills it. Each property needs a non-empty ID and a ValueType name that
		/// the type generator resolves. The value text is then converted according to that type.
		/// </summary>
		static void DeserializeDrawingObjectProperties(XmlElement objElement, DrawingObjectPropertyCollection props)
		{
			XmlElement propsElm = objElement.GetChildElement(ElementNames.DrawingObjectProperties, false);
			if (propsElm == null) return;

			List<XmlElement> propElms = propsElm.GetChildElements(ElementNames.DrawingObjectProperty);
			// The collection is cleared only after the properties element is found, so an object
			// stored without one keeps the properties the factory gave it.
			TypeGenerator typeGen = new TypeGenerator(); props.Clear();
			foreach (XmlElement pe in propElms)
			{
				DrawingObjectProperty prop;
				try
				{
					string propId = pe.GetAttributeValue(AttributeNames.ID);
					if (string.IsNullOrEmpty(propId)) throw new InvalidDataException();
					prop = new DrawingObjectProperty(propId);
				}
				catch (Exception ex)
				{
					throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", pe.Name, AttributeNames.ID),
						MethodBase.GetCurrentMethod(), ex);
				}

				Type valueType = null;
				try
				{
					string valueTypeString = pe.GetAttributeValue(AttributeNames.ValueType);
					if (string.IsNullOrEmpty(valueTypeString)) throw new InvalidDataException(string.Format("<{0}> attribute value is invalid.", AttributeNames.ValueType));
					// The name comes from Type.ToString() at save time, for example "System.Int32"
					// or "System.Windows.Point", and TypeGenerator turns it back into a Type. A
					// null result counts as invalid.
					valueType = typeGen.GetType(valueTypeString);
					if (valueType == null) throw new InvalidDataException(string.Format("<{0}> attribute value is invalid. >> {1}", AttributeNames.ValueType, valueTypeString));
				}
				catch (Exception ex)
				{
					throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", pe.Name, AttributeNames.ValueType),
						MethodBase.GetCurrentMethod(), ex);
				}

				try
				{
					XmlElement valElm = pe.GetChildElement(ElementNames.Value, false);
					// A property with no Value element, or with a type that none of the branches
					// below handles, is still added. Its Value stays as the DrawingObjectProperty
					// constructor left it.
					if (valElm != null)
					{
						if (valueType == typeof(bool))
						{
							prop.Value = XmlValueConverter.ToBoolean(valElm.InnerText);
						}
						else if (valueType == typeof(char))
						{
							// char, sbyte, byte, short and ushort are all stored as plain integers
							// and narrowed back here. A char saved as 'A' appears in the file as
							// 65 and comes back as 'A'.
							prop.Value = (char)XmlValueConverter.ToInt32(valElm.InnerText);
						}
						else if (valueType == typeof(sbyte))
						{
							prop.Value = (sbyte)XmlValueConverter.ToInt32(valElm.InnerText);
						}
						else if (valueType == typeof(byte))
						{
							prop.Value = (byte)XmlValueConverter.ToInt32(valElm.InnerText);
						}
						else if (valueType == typeof(short))
						{
							prop.Value = (short)XmlValueConverter.ToInt32(valElm.InnerText);
						}
						else if (valueType == typeof(int))
						{
							prop.Value = XmlValueConverter.ToInt32(valElm.InnerText);
						}
						else if (valueType == typeof(long))
						{
							prop.Value = XmlValueConverter.ToInt64(valElm.InnerText);
						}
						else if (valueType == typeof(ushort))
						{
							prop.Value = (ushort)XmlValueConverter.ToInt32(valElm.InnerText);
						}
						else if (valueType == typeof(uint))
						{
							prop.Value = (uint)XmlValueConverter.ToInt32(valElm.InnerText);
						}
						else if (valueType == typeof(ulong))
						{
							prop.Value = (ulong)XmlValueConverter.ToInt64(valElm.InnerText);
						}
						else if (valueType == typeof(float))
						{
							prop.Value = (double)XmlValueConverter.ToDouble(valElm.InnerText);
						}
						else if (valueType == typeof(double))
						{
							prop.Value = XmlValueConverter.ToDouble(valElm.InnerText);
						}
						else if (valueType == typeof(string))
						{
							prop.Value = valElm.InnerText;
						}
						else if (valueType == typeof(Point))
						{
							prop.Value = XmlValueConverter.ToPoint(valElm.InnerText);
						}
						else if (valueType == typeof(System.Windows.Size))
						{
							prop.Value = XmlValueConverter.ToSize(valElm.InnerText);
						}
						else if (valueType == typeof(Rect))
						{
							prop.Value = XmlValueConverter.ToRect(valElm.InnerText);
						}
						else if (valueType == typeof(Vector))
						{
							prop.Value = XmlValueConverter.ToVector(valElm.InnerText);
						}
						else if (valueType == typeof(Int32Rect))
						{
							prop.Value = XmlValueConverter.ToInt32Rect(valElm.InnerText);
						}
					}
				}
				catch (Exception ex)
				{
					throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", pe.Name, AttributeNames.ID),
						MethodBase.GetCurrentMethod(), ex);
				}

				// Properties are added in file order, and this method does not filter duplicate
				// IDs.
				props.Add(prop);
			}
		}

		/// <summary>
		/// Builds a stroke object from its Strokes list, then reads the pen attributes. Returns
		/// null when the file has no Stroke elements at all, which the caller treats as nothing to
		/// add; individual strokes with zero stylus points are skipped. Pen pressure and the start
		/// and end times are optional, with defaults false and 0; every other attribute is
		/// required.
		/// </summary>
		static IStrokeDrawingObject DeserializeStrokeDrawingObject(XmlElement objElement)
		{
			IStrokeDrawingObject drawObj = DrawingObjectFactory.CreateStrokeDrawingObject();

			XmlElement strsElm = objElement.GetChildElement(ElementNames.Strokes);
			List<XmlElement> strElms = strsElm.GetChildElements(ElementNames.Stroke);

			if (strElms.Count == 0) return null;

			foreach (XmlElement se in strElms)
			{
				StylusPointCollection stylusPoints = new StylusPointCollection();
				XmlElement stPtsElm = se.GetChildElement(ElementNames.StylusPoints);
				List<XmlElement> stPtElms = stPtsElm.GetChildElements(ElementNames.StylusPoint);
				foreach (XmlElement spe in stPtElms)
				{
					try
					{
						// Pressure defaults to 1 when the attribute is absent. An exception from
						// the StylusPoint constructor, such as for a pressure value it does not
						// accept, is raised inside this try and wrapped like a parse error.
						float pf = 1;
						string pointString = spe.GetAttributeValue(AttributeNames.Point);
						Point pt = XmlValueConverter.ToPoint(pointString);

						pointString = spe.GetAttributeValue(AttributeNames.PressureFactor);
						if (!string.IsNullOrEmpty(pointString))
						{
							pf = (float)XmlValueConverter.ToDouble(pointString);
						}

						stylusPoints.Add(new StylusPoint(pt.X, pt.Y, pf));
					}
					catch (Exception ex)
					{
						throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.StartTipStyle),
							MethodBase.GetCurrentMethod(), ex);
					}
				}
				// A stroke is created only when it has at least one point, so no stroke is ever
				// built from an empty collection.
				if (stylusPoints.Count > 0)
				{
					CustomStroke stroke = new CustomStroke(stylusPoints);
					drawObj.Strokes.Add(stroke);
				}
			}

			try
			{
				// The pen attributes are read from the StrokeDrawingObject element itself; the
				// points above came from its children.
				string colorString = objElement.GetAttributeValue(AttributeNames.Color);
				drawObj.Color = XmlValueConverter.ToMediaColor(colorString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.Color),
					MethodBase.GetCurrentMethod(), ex);
			}

			try
			{
				string thicknessString = objElement.GetAttributeValue(AttributeNames.Thickness);
				drawObj.Thickness = XmlValueConverter.ToDouble(thicknessString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.Thickness),
					MethodBase.GetCurrentMethod(), ex);
			}

			try
			{
				string styleString = objElement.GetAttributeValue(AttributeNames.PenStyle);
				drawObj.Style = ConvertFromPenStyleString(styleString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.PenStyle),
					MethodBase.GetCurrentMethod(), ex);
			}

			try
			{
				string isHighlighterString = objElement.GetAttributeValue(AttributeNames.IsHighlighter);
				drawObj.IsHighlighter = XmlValueConverter.ToBoolean(isHighlighterString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.IsHighlighter),
					MethodBase.GetCurrentMethod(), ex);
			}

			try
			{
				string tipStyleString = objElement.GetAttributeValue(AttributeNames.StartTipStyle);
				drawObj.StartTipStyle = ConvertFromTipStyleString(tipStyleString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.StartTipStyle),
					MethodBase.GetCurrentMethod(), ex);
			}

			try
			{
				string tipStyleString = objElement.GetAttributeValue(AttributeNames.EndTipStyle);
				drawObj.EndTipStyle = ConvertFromTipStyleString(tipStyleString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.EndTipStyle),
					MethodBase.GetCurrentMethod(), ex);
			}

			try
			{
				string isSmoothingString = objElement.GetAttributeValue(AttributeNames.IsSmoothing);
				drawObj.IsSmoothing = XmlValueConverter.ToBoolean(isSmoothingString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.IsSmoothing),
					MethodBase.GetCurrentMethod(), ex);
			}

			try
			{
				// Reset to false before reading, so a missing attribute gives false rather than
				// whatever value the factory set.
				drawObj.UsePenPressure = false;
				string usePressureFactorString = objElement.GetAttributeValue(AttributeNames.UsePressureFactor);
				if (!string.IsNullOrEmpty(usePressureFactorString))
				{
					drawObj.UsePenPressure = XmlValueConverter.ToBoolean(usePressureFactorString);
				}
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.UsePressureFactor),
					MethodBase.GetCurrentMethod(), ex);
			}

			try
			{
				// StartTime and EndTime use the same reset-then-read pattern and default to 0 when
				// absent.
				drawObj.StartTime = 0;
				string startTimeString = objElement.GetAttributeValue(AttributeNames.StartTime);
				if (!string.IsNullOrEmpty(startTimeString))
				{
					drawObj.StartTime = (int)XmlValueConverter.ToInt32(startTimeString);
				}
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.StartTime),
					MethodBase.GetCurrentMethod(), ex);
			}

			try
			{
				drawObj.EndTime = 0;
				string endTimeString = objElement.GetAttributeValue(AttributeNames.EndTime);
				if (!string.IsNullOrEmpty(endTimeString))
				{
					drawObj.EndTime = (int)XmlValueConverter.ToInt32(endTimeString);
				}
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.EndTime),
					MethodBase.GetCurrentMethod(), ex);
			}

			return drawObj;
		}

		/// <summary>
		/// Reads the four attributes that every outline shape shares. Color, thickness and pen
		/// style are required. IsHighlighter is optional here and becomes false on any failure,
		/// whereas for strokes and text a bad highlighter flag aborts the load.
		/// </summary>
		static void DeserializeShapeAttribute(XmlElement objElement, IShapeDrawingObject obj)
		{
			try
			{
				string colorString = objElement.GetAttributeValue(AttributeNames.Color);
				obj.Color = XmlValueConverter.ToMediaColor(colorString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.Color),
					MethodBase.GetCurrentMethod(), ex);
			}

			try
			{
				string thicknessString = objElement.GetAttributeValue(AttributeNames.Thickness);
				obj.Thickness = XmlValueConverter.ToDouble(thicknessString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.Thickness),
					MethodBase.GetCurrentMethod(), ex);
			}

			try
			{
				string styleString = objElement.GetAttributeValue(AttributeNames.PenStyle);
				obj.Style = ConvertFromPenStyleString(styleString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.PenStyle),
					MethodBase.GetCurrentMethod(), ex);
			}

			try
			{
				string isHighlighterString = objElement.GetAttributeValue(AttributeNames.IsHighlighter);
				obj.IsHighlighter = XmlValueConverter.ToBoolean(isHighlighterString);
			}
			catch (Exception)
			{
				obj.IsHighlighter = false;
			}
		}

		/// <summary>
		/// Lines take the shared shape attributes plus two end points and two tip styles, all
		/// required. The highlighter flag is read a second time at the end, with the same false
		/// fallback, so the result matches a single read.
		/// </summary>
		static ILineDrawingObject DeserializeLineDrawingObject(XmlElement objElement)
		{
			ILineDrawingObject drawObj = DrawingObjectFactory.CreateShapeDrawingObject<ILineDrawingObject>(ShapeType.Line);

			DeserializeShapeAttribute(objElement, drawObj);

			try
			{
				string startPositionString = objElement.GetAttributeValue(AttributeNames.StartPosition);
				drawObj.StartPosition = XmlValueConverter.ToPoint(startPositionString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.StartPosition),
					MethodBase.GetCurrentMethod(), ex);
			}

			try
			{
				string endPositionString = objElement.GetAttributeValue(AttributeNames.EndPosition);
				drawObj.EndPosition = XmlValueConverter.ToPoint(endPositionString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.EndPosition),
					MethodBase.GetCurrentMethod(), ex);
			}

			try
			{
				string tipStyleString = objElement.GetAttributeValue(AttributeNames.StartTipStyle);
				drawObj.StartTipStyle = ConvertFromTipStyleString(tipStyleString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.StartTipStyle),
					MethodBase.GetCurrentMethod(), ex);
			}

			try
			{
				string tipStyleString = objElement.GetAttributeValue(AttributeNames.EndTipStyle);
				drawObj.EndTipStyle = ConvertFromTipStyleString(tipStyleString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.EndTipStyle),
					MethodBase.GetCurrentMethod(), ex);
			}
			try
			{
				string isHighlighterString = objElement.GetAttributeValue(AttributeNames.IsHighlighter);
				drawObj.IsHighlighter = XmlValueConverter.ToBoolean(isHighlighterString);
			}
			catch (Exception)
			{
				drawObj.IsHighlighter = false;
			}
			return drawObj;
		}

		/// <summary>
		/// Rectangles add a fill color and a corner radius to the shared shape attributes, and both
		/// are required.
		/// </summary>
		static IRectangleDrawingObject DeserializeRectangleDrawingObject(XmlElement objElement)
		{
			IRectangleDrawingObject drawObj = DrawingObjectFactory.CreateShapeDrawingObject<IRectangleDrawingObject>(ShapeType.Rectangle);

			DeserializeShapeAttribute(objElement, drawObj);

			try
			{
				string colorString = objElement.GetAttributeValue(AttributeNames.FillColor);
				drawObj.FillColor = XmlValueConverter.ToMediaColor(colorString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.FillColor),
					MethodBase.GetCurrentMethod(), ex);
			}

			try
			{
				string radiusString = objElement.GetAttributeValue(AttributeNames.CornerRadius);
				drawObj.CornerRadius = XmlValueConverter.ToDouble(radiusString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.CornerRadius),
					MethodBase.GetCurrentMethod(), ex);
			}

			return drawObj;
		}

		/// <summary>
		/// Ellipses, triangles, oval callouts and right triangles all follow one pattern: the
		/// shared shape attributes plus a required FillColor.
		/// </summary>
		static IEllipseDrawingObject DeserializeEllipseDrawingObject(XmlElement objElement)
		{
			IEllipseDrawingObject drawObj = DrawingObjectFactory.CreateShapeDrawingObject<IEllipseDrawingObject>(ShapeType.Ellipse);

			DeserializeShapeAttribute(objElement, drawObj);

			try
			{
				string colorString = objElement.GetAttributeValue(AttributeNames.FillColor);
				drawObj.FillColor = XmlValueConverter.ToMediaColor(colorString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.FillColor),
					MethodBase.GetCurrentMethod(), ex);
			}

			return drawObj;
		}

		static ITriangleDrawingObject DeserializeTriangleDrawingObject(XmlElement objElement)
		{
			ITriangleDrawingObject drawObj = DrawingObjectFactory.CreateShapeDrawingObject<ITriangleDrawingObject>(ShapeType.Triangle);

			DeserializeShapeAttribute(objElement, drawObj);

			try
			{
				string colorString = objElement.GetAttributeValue(AttributeNames.FillColor);
				drawObj.FillColor = XmlValueConverter.ToMediaColor(colorString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.FillColor),
					MethodBase.GetCurrentMethod(), ex);
			}

			return drawObj;
		}

		static ITriangleDrawingObject DeserializeOvalCalloutDrawingObject(XmlElement objElement)
		{
			ITriangleDrawingObject drawObj = DrawingObjectFactory.CreateShapeDrawingObject<ITriangleDrawingObject>(ShapeType.OvalCallout);

			DeserializeShapeAttribute(objElement, drawObj);

			try
			{
				string colorString = objElement.GetAttributeValue(AttributeNames.FillColor);
				drawObj.FillColor = XmlValueConverter.ToMediaColor(colorString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.FillColor),
					MethodBase.GetCurrentMethod(), ex);
			}

			return drawObj;
		}

		static IRightTriangleDrawingObject DeserializeRightTriangleDrawingObject(XmlElement objElement)
		{
			IRightTriangleDrawingObject drawObj = DrawingObjectFactory.CreateShapeDrawingObject<IRightTriangleDrawingObject>(ShapeType.RightTriangle);

			DeserializeShapeAttribute(objElement, drawObj);

			try
			{
				string colorString = objElement.GetAttributeValue(AttributeNames.FillColor);
				drawObj.FillColor = XmlValueConverter.ToMediaColor(colorString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", objElement.Name, AttributeNames.FillColor),
					MethodBase.GetCurrentMethod(), ex);
			}

			return drawObj;
		}

		/// <summary>
		/// Text objects carry font color, family, size, style and the highlighter flag as
		/// attributes, all required. The text itself is an optional child element; if it is absent,
		/// the factory's default text stays.
		/// </summary>
		static ITextDrawingObject DeserializeTextDrawingObject(XmlElement textObjElement)
		{
			ITextDrawingObject drawObj = DrawingObjectFactory.CreateTextDrawingObject();

			try
			{
				string colorString = textObjElement.GetAttributeValue(AttributeNames.FontColor);
				drawObj.Color = XmlValueConverter.ToMediaColor(colorString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", textObjElement.Name, AttributeNames.FontFamily),
					MethodBase.GetCurrentMethod(), ex);
			}

			try
			{
				string fontFamilyString = textObjElement.GetAttributeValue(AttributeNames.FontFamily);
				drawObj.FontFamilyName = fontFamilyString;
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", textObjElement.Name, AttributeNames.FontFamily),
					MethodBase.GetCurrentMethod(), ex);
			}

			try
			{
				string sizeString = textObjElement.GetAttributeValue(AttributeNames.FontSize);
				drawObj.FontSize = XmlValueConverter.ToDouble(sizeString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", textObjElement.Name, AttributeNames.FontSize),
					MethodBase.GetCurrentMethod(), ex);
			}

			try
			{
				string fontStyleString = textObjElement.GetAttributeValue(AttributeNames.FontStyle);
				// The number is cast straight to System.Drawing.FontStyle, whose flags combine:
				// Bold 1 plus Italic 2 gives 3, which Save writes as "0x00000003".
				drawObj.FontStyle = (System.Drawing.FontStyle)XmlValueConverter.ToInt32(fontStyleString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", textObjElement.Name, AttributeNames.FontStyle),
					MethodBase.GetCurrentMethod(), ex);
			}

			try
			{
				string isHighlighterString = textObjElement.GetAttributeValue(AttributeNames.IsHighlighter);
				drawObj.IsHighlighter = XmlValueConverter.ToBoolean(isHighlighterString);
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", textObjElement.Name, AttributeNames.IsHighlighter),
					MethodBase.GetCurrentMethod(), ex);
			}

			try
			{
				XmlElement textElm = textObjElement.GetChildElement(ElementNames.Text, false);
				if (textElm != null)
				{
					drawObj.Text = textElm.InnerText;
				}
			}
			catch (Exception)
			{
				// Any failure reading the text child sets Text to null instead of failing the
				// load.
				drawObj.Text = null;
			}

			return drawObj;
		}

		/// <summary>
		/// An image is restored from embedded base64 data or, when none is usable, from a FileName
		/// attribute. Decoding problems in the embedded data are swallowed so that the file name
		/// fallback can still apply; only running out of memory stops the load.
		/// </summary>
		static IImageDrawingObject DeserializeImageDrawingObject(XmlElement imageObjElement)
		{
			IImageDrawingObject drawObj = DrawingObjectFactory.CreateImageDrawingObject();

			try
			{
				XmlElement imageElm = imageObjElement.GetChildElement(ElementNames.ImageData, false);
				if (imageElm != null)
				{
					// An empty ImageData element decodes to a zero-length array, which skips this
					// branch and leads to the file name lookup below.
					byte[] imageData = Convert.FromBase64String(imageElm.InnerText);
					if (imageData != null && imageData.Length > 0)
					{
						drawObj.ImageData = new MemoryStream();
						drawObj.ImageData.SetLength(imageData.Length);
						drawObj.ImageData.Write(imageData, 0, imageData.Length);
						// Rewound so that anything reading ImageData starts at the first byte
						// rather than at the end of what was just written.
						drawObj.ImageData.Seek(0, SeekOrigin.Begin);
					}
				}
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception)
			{
			}

			// The file name is consulted only when no embedded data was loaded, so an element
			// carrying both is restored from the data.
			if (drawObj.ImageData == null)
			{
				try
				{
					string fileNameString = imageObjElement.GetAttributeValue(AttributeNames.FileName);
					if (!string.IsNullOrEmpty(fileNameString))
					{
						drawObj.ImageFileName = fileNameString;
					}
				}
				catch (Exception ex)
				{
					throw new WhiteBoardProjectException(string.Format("<{0}> / <{1}> attribute is invalid.", imageObjElement.Name, AttributeNames.FileName),
						MethodBase.GetCurrentMethod(), ex);
				}
			}
			return drawObj;
		}

		/// <summary>
		/// A group without its DrawingObjects element yields null, and the caller drops it. A group
		/// whose members all come back null is still returned, empty.
		/// </summary>
		static IDrawingObjectGroup DeserializeDrawingObjectGroup(XmlElement objGroupElement)
		{
			XmlElement objsElm = objGroupElement.GetChildElement(ElementNames.DrawingObjects, false);
			if (objsElm == null) return null;

			IDrawingObjectGroup drawObjGroup = DrawingObjectFactory.CreateDrawingObjectGroup();

			List<XmlElement> objElms = objsElm.GetChildElements(ElementNames.DrawingObject);
			foreach (XmlElement oe in objElms)
			{
				IDrawingObject drawObj = DeserializeDrawingObject(oe);
				if (drawObj != null)
				{
					drawObjGroup.DrawingObjects.Add(drawObj);
				}
			}

			return drawObjGroup;
		}

		/// <summary>
		/// Returns the text of the page's BackgroundFileName child, or null when that child is
		/// absent. The name is checked by the caller, not here.
		/// </summary>
		static string DeserializeBackgroundImage(XmlElement imageElement)
		{
			string imageFileName = null;

			XmlElement imageElm = imageElement.GetChildElement(ElementNames.BackgroundFileName, false);
			try
			{
				if (imageElm != null)
				{
					imageFileName = Convert.ToString(imageElm.InnerText);
				}
			}
			catch (Exception)
			{
			}

			return imageFileName;
		}

		/// <summary>
		/// Decodes base64 text from the element's first child node. Returns null when that node is
		/// missing or empty or its text is not valid base64. The returned stream is left positioned
		/// at its end after the write, so readers must seek to 0 first.
		/// </summary>
		static MemoryStream DeserializeThumbnail(XmlElement element)
		{
			MemoryStream thumb = null;
			try
			{
				if (element.FirstChild != null && element.FirstChild.Value != null && element.FirstChild.Value.Length > 0)
				{
					byte[] thumbData = Convert.FromBase64String(element.FirstChild.Value);
					thumb = new MemoryStream();
					thumb.Write(thumbData, 0, thumbData.Length);
				}
			}
			catch (Exception)
			{
			}
			return thumb;
		}

		/// <summary>
		/// Each ConvertFrom method maps a fixed text name to its enum member through IsEquals and
		/// throws ArgumentException for any other text. The caller decides whether that becomes a
		/// default value, a skipped item or a failed load.
		/// </summary>
		static DrawingBoardType ConvertFromDrawingBoardTypeString(string typeString)
		{
			if (IsEquals(typeString, ValueNames.DrawingBoardType.None))
			{
				return DrawingBoardType.None;
			}
			else if (IsEquals(typeString, ValueNames.DrawingBoardType.Color))
			{
				return DrawingBoardType.Color;
			}
			else if (IsEquals(typeString, ValueNames.DrawingBoardType.Desktop))
			{
				return DrawingBoardType.Desktop;
			}
			else if (IsEquals(typeString, ValueNames.DrawingBoardType.PowerPoint))
			{
				return DrawingBoardType.PowerPoint;
			}
			else
			{
				throw new ArgumentException(string.Format("Invalid drawing board type string. >> {0}", typeString));
			}
		}

		static DrawingObjectType ConvertFromDrawingObjectTypeString(string typeString)
		{
			if (IsEquals(typeString, ValueNames.DrawingObjectType.None))
			{
				return DrawingObjectType.None;
			}
			else if (IsEquals(typeString, ValueNames.DrawingObjectType.Stroke))
			{
				return DrawingObjectType.Stroke;
			}
			else if (IsEquals(typeString, ValueNames.DrawingObjectType.Shape))
			{
				return DrawingObjectType.Shape;
			}
			else if (IsEquals(typeString, ValueNames.DrawingObjectType.Text))
			{
				return DrawingObjectType.Text;
			}
			else if (IsEquals(typeString, ValueNames.DrawingObjectType.Image))
			{
				return DrawingObjectType.Image;
			}
			else if (IsEquals(typeString, ValueNames.DrawingObjectType.Group))
			{
				return DrawingObjectType.Group;
			}
			else
			{
				throw new ArgumentException(string.Format("Invalid drawing object type string. >> {0}", typeString));
			}
		}

		static ShapeType ConvertFromShapeTypeString(string typeString)
		{
			if (IsEquals(typeString, ValueNames.ShapeType.None))
			{
				return ShapeType.None;
			}
			else if (IsEquals(typeString, ValueNames.ShapeType.Line))
			{
				return ShapeType.Line;
			}
			else if (IsEquals(typeString, ValueNames.ShapeType.Rectangle))
			{
				return ShapeType.Rectangle;
			}
			else if (IsEquals(typeString, ValueNames.ShapeType.Ellipse))
			{
				return ShapeType.Ellipse;
			}
			else if (IsEquals(typeString, ValueNames.ShapeType.Polyline))
			{
				return ShapeType.Polyline;
			}
			else if (IsEquals(typeString, ValueNames.ShapeType.Polygon))
			{
				return ShapeType.Polygon;
			}
			else if (IsEquals(typeString, ValueNames.ShapeType.Path))
			{
				return ShapeType.Path;
			}
			else if (IsEquals(typeString, ValueNames.ShapeType.Triangle))
			{
				return ShapeType.Triangle;
			}
			else if (IsEquals(typeString, ValueNames.ShapeType.OvalCallout))
			{
				return ShapeType.OvalCallout;
			}
			else if (IsEquals(typeString, ValueNames.ShapeType.RightTriangle))
			{
				return ShapeType.RightTriangle;
			}
			else
			{
				throw new ArgumentException(string.Format("Invalid shape type string. >> {0}", typeString));
			}
		}

		/// <summary>
		/// Pen style has no default on this side: unknown text throws, and both callers turn that
		/// into a failed load.
		/// </summary>
		static PenStyle ConvertFromPenStyleString(string styleString)
		{
			if (IsEquals(styleString, ValueNames.PenStyle.Solid))
			{
				return PenStyle.Solid;
			}
			else if (IsEquals(styleString, ValueNames.PenStyle.Dot))
			{
				return PenStyle.Dot;
			}
			else if (IsEquals(styleString, ValueNames.PenStyle.Dash))
			{
				return PenStyle.Dash;
			}
			else if (IsEquals(styleString, ValueNames.PenStyle.DashDot))
			{
				return PenStyle.DashDot;
			}
			else if (IsEquals(styleString, ValueNames.PenStyle.DashDotDot))
			{
				return PenStyle.DashDotDot;
			}
			else
			{
				throw new ArgumentException(string.Format("Invalid pen style string. >> {0}", styleString));
			}
		}

		static TipStyle ConvertFromTipStyleString(string styleString)
		{
			if (IsEquals(styleString, ValueNames.TipStyle.None))
			{
				return TipStyle.None;
			}
			else if (IsEquals(styleString, ValueNames.TipStyle.Circle))
			{
				return TipStyle.Circle;
			}
			else if (IsEquals(styleString, ValueNames.TipStyle.Diamond))
			{
				return TipStyle.Diamond;
			}
			else if (IsEquals(styleString, ValueNames.TipStyle.Triangle))
			{
				return TipStyle.Triangle;
			}
			else if (IsEquals(styleString, ValueNames.TipStyle.SharpTriangle))
			{
				return TipStyle.SharpTriangle;
			}
			else
			{
				throw new ArgumentException(string.Format("Invalid tip style string. >> {0}", styleString));
			}
		}

		/// <summary>
		/// Its only caller, DeserializeDrawingPage, turns the exception for unknown text into the
		/// White background.
		/// </summary>
		static BackgroundType ConvertFromBackgroundTypeString(string typeString)
		{
			if (IsEquals(typeString, ValueNames.BackgroundType.None))
			{
				return BackgroundType.None;
			}
			else if (IsEquals(typeString, ValueNames.BackgroundType.White))
			{
				return BackgroundType.White;
			}
			else if (IsEquals(typeString, ValueNames.BackgroundType.Green))
			{
				return BackgroundType.Green;
			}
			else if (IsEquals(typeString, ValueNames.BackgroundType.Black))
			{
				return BackgroundType.Black;
			}
			else if (IsEquals(typeString, ValueNames.BackgroundType.Transparent))
			{
				return BackgroundType.Transparent;
			}
			else if (IsEquals(typeString, ValueNames.BackgroundType.Template))
			{
				return BackgroundType.Template;
			}
			else if (IsEquals(typeString, ValueNames.BackgroundType.CustomColor))
			{
				return BackgroundType.CustomColor;
			}
			else if (IsEquals(typeString, ValueNames.BackgroundType.CustomPicture))
			{
				return BackgroundType.CustomPicture;
			}
			else
			{
				throw new ArgumentException(string.Format("Invalid background type string. >> {0}", typeString));
			}
		}

		/// <summary>
		/// All name and value matching in this file goes through this one wrapper around
		/// XmlValueConverter.IsEquals.
		/// </summary>
		static bool IsEquals(string s1, string s2)
		{
			return XmlValueConverter.IsEquals(s1, s2);
		}

		/// <summary>
		/// Checks that path resolves strictly below baseDirectory. Both are made absolute with
		/// GetFullPath, which also resolves ".." segments. The root gets exactly one trailing
		/// separator, so "C:\Temp\proj2\a.png" does not count as inside "C:\Temp\proj". The length
		/// test rejects the directory itself, and the comparison ignores case. An empty base
		/// directory means the current directory.
		/// </summary>
		private static bool IsInsideDirectory(string baseDirectory, string path)
		{
			string root = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
			root = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(path);
			return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase) && fullPath.Length > root.Length;
		}

		#endregion

		#region Serialize

		/// <summary>
		/// FileMode.Create replaces any existing file. If writing fails for any reason, the finally
		/// block deletes the partly written file, so a failed save leaves no file at that name,
		/// even if an older project was there before.
		/// </summary>
		public void Save(string fileName)
		{
			bool isSucceed = false;
			try
			{
				using (FileStream s = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
				{
					this.SaveFile(s);
				}
				// Set only after the using block has closed the stream, so a failure while
				// flushing on close still counts as a failed save.
				isSucceed = true;
			}
			catch (WhiteBoardProjectException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(ex.Message, MethodBase.GetCurrentMethod(), ex);
			}
			finally
			{
				if (!isSucceed)
				{
					try
					{
						if (File.Exists(fileName))
						{
							// Cleanup errors are ignored so that the caller sees the original
							// exception.
							File.Delete(fileName);
						}
					}
					catch (Exception)
					{
						// do nothing
					}
				}
			}
		}

		/// <summary>
		/// Writes the project into the file that <see cref="Save(string)"/> opened.
		/// </summary>
		protected virtual void SaveFile(FileStream stream)
		{
			this.Save(stream);
		}

		/// <summary>
		/// Builds the whole document in memory and writes it in one call at the end, so nothing
		/// reaches the stream if building fails. The root gets the version from the constants
		/// rather than from MajorVersion and MinorVersion, then the resolution and style, then the
		/// boards, then the thumbnail if one is set. The stream is left open.
		/// </summary>
		public void Save(Stream stream)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				XmlDeclaration decl = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
				doc.AppendChild(decl);

				XmlElement projElm = doc.CreateElement(ElementNames.Project);
				doc.AppendChild(projElm);

				// Joining the constants with a period gives "1.5", which is the form the en-US
				// float parse in Load expects.
				projElm.AddAttribute(doc, AttributeNames.Version, string.Format("{0}.{1}", PROJECT_MAJOR_VERSION, PROJECT_MINOR_VERSION));
				projElm.AddAttribute(doc, AttributeNames.DisplayResolution, XmlValueConverter.ToString(this.DisplayResolution));
				projElm.AddAttribute(doc, AttributeNames.Style, this.Style.ToString());

				XmlElement bsElm = projElm.AddChildElement(doc, ElementNames.DrawingBoards);
				foreach (IDrawingBoard db in this.DrawingBoards)
				{
					SerializeDrawingBoard(doc, bsElm, db);
				}

				// No Thumbnail element is written when the property is null; Load then leaves its
				// own Thumbnail unchanged.
				if (this.Thumbnail != null)
				{
					SerializeThumbnail(doc, projElm, this.Thumbnail);
				}

				doc.Save(stream);
			}
			catch (WhiteBoardProjectException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(ex.Message, MethodBase.GetCurrentMethod(), ex);
			}
		}

		/// <summary>
		/// Writes the flat layout that LoadDrawingObjects reads: version and resolution on the
		/// root, no Style, and every object directly under one DrawingObjects element.
		/// SerializeDrawingObject is called without the image flag, so it defaults to false and
		/// images are stored by file name only, never as embedded data.
		/// </summary>
		public static void SaveDrawingObjects(IEnumerable<IDrawingObject> drawObjs, Stream stream, System.Drawing.Size resolution)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				XmlDeclaration decl = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
				doc.AppendChild(decl);

				XmlElement projElm = doc.CreateElement(ElementNames.Project);
				doc.AppendChild(projElm);

				projElm.AddAttribute(doc, AttributeNames.Version, string.Format("{0}.{1}", PROJECT_MAJOR_VERSION, PROJECT_MINOR_VERSION));
				projElm.AddAttribute(doc, AttributeNames.DisplayResolution, XmlValueConverter.ToString(resolution));

				XmlElement objsElm = projElm.AddChildElement(doc, ElementNames.DrawingObjects);
				foreach (IDrawingObject drawObj in drawObjs)
				{
					// Empty stroke drawing object is not serialized.
					if (drawObj.Type == DrawingObjectType.Stroke && ((IStrokeDrawingObject)drawObj).Strokes.Count == 0) continue;

					SerializeDrawingObject(doc, objsElm, drawObj);
				}
				doc.Save(stream);
			}
			catch (WhiteBoardProjectException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new WhiteBoardProjectException(ex.Message, MethodBase.GetCurrentMethod(), ex);
			}
		}

		/// <summary>
		/// The board type is written as text, and pages are written in list order, which Load
		/// keeps.
		/// </summary>
		void SerializeDrawingBoard(XmlDocument document, XmlElement parentElement, IDrawingBoard board)
		{
			XmlElement boardElm = parentElement.AddChildElement(document, ElementNames.DrawingBoard);
			boardElm.AddAttribute(document, AttributeNames.Type, ConvertToDrawingBoardTypeString(board.Type));

			XmlElement pagesElm = boardElm.AddChildElement(document, ElementNames.DrawingPages);
			foreach (IDrawingPage page in board.DrawingPages)
			{
				SerializeDrawingPage(document, pagesElm, page);
			}
		}

		/// <summary>
		/// Only the detail that matches the background type is written, mirroring what
		/// DeserializeDrawingPage reads. For a custom picture, only a name is stored: "bgd_" plus
		/// the file name without its folder, so a background at "C:\pics\sky.png" is recorded as
		/// "bgd_sky.png".
		/// </summary>
		void SerializeDrawingPage(XmlDocument document, XmlElement parentElement, IDrawingPage page)
		{
			XmlElement pageElm = parentElement.AddChildElement(document, ElementNames.DrawingPage);

			pageElm.AddAttribute(document, AttributeNames.BackgroundType, ConvertToBackgroundTypeString(page.BackgroundType));

			if (page.BackgroundType == BackgroundType.Template)
				pageElm.AddAttribute(document, AttributeNames.BackgroundTemplateNumber, page.BackgroundTemplateNumber.ToString());

			if (page.BackgroundType == BackgroundType.CustomPicture)
			{
				string fileName = string.Format("bgd_{0}", Path.GetFileName(page.BackgroundFileName));
				pageElm.AddChildElement(document, AttributeNames.BackgroundFileName, fileName);
			}

			if (page.BackgroundType == BackgroundType.CustomColor)
				pageElm.AddAttribute(document, AttributeNames.BackgroundColor, XmlValueConverter.ToString(page.BackgroundColor));

			XmlElement objsElm = pageElm.AddChildElement(document, ElementNames.DrawingObjects);
			foreach (IDrawingObject drawObj in page.DrawingObjects)
			{
				// Faded objects are left out entirely, so they do not come back after a save and a
				// load.
				if (drawObj.IsFade) continue;   // Faded drawing object is not serialized.

				// Empty stroke drawing object is not serialized.
				if (drawObj.Type == DrawingObjectType.Stroke && ((IStrokeDrawingObject)drawObj).Strokes.Count == 0) continue;

				// Only page objects follow IsWriteImageData, and the flag is passed down into
				// groups as well.
				SerializeDrawingObject(document, objsElm, drawObj, IsWriteImageData);
			}

			if (page.Thumbnail != null)
			{
				SerializeThumbnail(document, pageElm, page.Thumbnail);
			}
		}

		/// <summary>
		/// Writes the common attributes, then one typed child chosen by Type, then the property
		/// list. Both boxes are widened to at least 1 in width and height before writing, which
		/// keeps saved files clear of the zero-size check in DeserializeDrawingObject. The object's
		/// own bounds are not changed, because Rect is a value type copied into locals.
		/// </summary>
		static void SerializeDrawingObject(XmlDocument document, XmlElement parentElement, IDrawingObject obj, bool isWriteImageData = false)
		{
			XmlElement objElm = parentElement.AddChildElement(document, ElementNames.DrawingObject);

			objElm.AddAttribute(document, AttributeNames.Type, ConvertToDrawingObjectTypeString(obj.Type));
			objElm.AddAttribute(document, AttributeNames.State, XmlValueConverter.ToHexString((uint)obj.State));
			Rect ob = obj.OriginalBounds;
			ob.Width = Math.Max(ob.Width, 1.0);
			ob.Height = Math.Max(ob.Height, 1.0);
			objElm.AddAttribute(document, AttributeNames.OriginalBounds, XmlValueConverter.ToString(ob));
			Rect b = obj.Bounds;
			b.Width = Math.Max(b.Width, 1.0);
			b.Height = Math.Max(b.Height, 1.0);
			objElm.AddAttribute(document, AttributeNames.Bounds, XmlValueConverter.ToString(b));
			objElm.AddAttribute(document, AttributeNames.RotationAngle, XmlValueConverter.ToString(obj.RotaionAngle, 1));

			switch (obj.Type)
			{
				case DrawingObjectType.Stroke:
					SerializeStrokeDrawingObject(document, objElm, (IStrokeDrawingObject)obj);
					break;
				case DrawingObjectType.Shape:
					SerializeShapeDrawingObject(document, objElm, (IShapeDrawingObject)obj);
					break;
				case DrawingObjectType.Text:
					SerializeTextDrawingObject(document, objElm, (ITextDrawingObject)obj);
					break;
				case DrawingObjectType.Image:
					SerializeImageDrawingObject(document, objElm, (IImageDrawingObject)obj, isWriteImageData);
					break;
				case DrawingObjectType.Group:
					SerializeDrawingObjectGroup(document, objElm, (IDrawingObjectGroup)obj, isWriteImageData);
					break;
			}

			// Written for every object, even one with no properties, so each saved object has a
			// DrawingObjectProperties element.
			SerializeDrawingObjectProperties(document, objElm, obj.Properties);
		}

		/// <summary>
		/// A property whose value is null is written with its ID only, with no ValueType or Value.
		/// Any other value gets its runtime type name and text from a type-specific conversion. A
		/// type not listed below still gets a Value element, holding an empty string.
		/// </summary>
		static void SerializeDrawingObjectProperties(XmlDocument document, XmlElement parentElement, DrawingObjectPropertyCollection props)
		{
			XmlElement propsElm = parentElement.AddChildElement(document, ElementNames.DrawingObjectProperties);
			foreach (DrawingObjectProperty prop in props)
			{
				XmlElement propElm = propsElm.AddChildElement(document, ElementNames.DrawingObjectProperty);

				propElm.AddAttribute(document, AttributeNames.ID, prop.ID);
				if (prop.Value != null)
				{
					propElm.AddAttribute(document, AttributeNames.ValueType, prop.Value.GetType().ToString());

					XmlElement subElm = propElm.AddChildElement(document, ElementNames.Value);

					Type t = prop.Value.GetType();
					string s = string.Empty;

					// Small integer types and char are widened to int before formatting, matching
					// the narrowing casts in DeserializeDrawingObjectProperties. float and double
					// are written with 2 as the second argument to ToString.
					if (t == typeof(bool)) s = XmlValueConverter.ToString((bool)prop.Value);
					else if (t == typeof(char)) s = XmlValueConverter.ToString((int)(char)prop.Value);
					else if (t == typeof(sbyte)) s = XmlValueConverter.ToString((int)(sbyte)prop.Value);
					else if (t == typeof(byte)) s = XmlValueConverter.ToString((int)(byte)prop.Value);
					else if (t == typeof(short)) s = XmlValueConverter.ToString((int)(short)prop.Value);
					else if (t == typeof(int)) s = XmlValueConverter.ToString((int)prop.Value);
					else if (t == typeof(long)) s = XmlValueConverter.ToString((long)prop.Value);
					else if (t == typeof(ushort)) s = XmlValueConverter.ToString((int)(ushort)prop.Value);
					else if (t == typeof(uint)) s = XmlValueConverter.ToString((uint)prop.Value);
					else if (t == typeof(ulong)) s = XmlValueConverter.ToString((float)(ulong)prop.Value);
					else if (t == typeof(float)) s = XmlValueConverter.ToString((float)prop.Value, 2);
					else if (t == typeof(double)) s = XmlValueConverter.ToString((double)prop.Value, 2);
					else if (t == typeof(string)) s = (string)prop.Value;
					else if (t == typeof(Point)) s = XmlValueConverter.ToString((Point)prop.Value, 2);
					else if (t == typeof(System.Windows.Size)) s = XmlValueConverter.ToString((System.Windows.Size)prop.Value, 2);
					else if (t == typeof(Rect)) s = XmlValueConverter.ToString((Rect)prop.Value, 2);
					else if (t == typeof(Vector)) s = XmlValueConverter.ToString((Vector)prop.Value, 2);
					else if (t == typeof(Int32Rect)) s = XmlValueConverter.ToString((Int32Rect)prop.Value);

					subElm.InnerText = s;
				}
			}
		}

		/// <summary>
		/// The pen attributes go on the StrokeDrawingObject element, then each stroke becomes a
		/// Stroke element listing its points with position and pressure. The timing and pressure
		/// flags are always written, even though Load treats them as optional.
		/// </summary>
		static void SerializeStrokeDrawingObject(XmlDocument document, XmlElement parentElement, IStrokeDrawingObject obj)
		{
			XmlElement objElm = parentElement.AddChildElement(document, ElementNames.StrokeDrawingObject);

			objElm.AddAttribute(document, AttributeNames.Color, XmlValueConverter.ToString(obj.Color));
			objElm.AddAttribute(document, AttributeNames.Thickness, XmlValueConverter.ToString(obj.Thickness));
			objElm.AddAttribute(document, AttributeNames.PenStyle, ConvertToPenStyleString(obj.Style));
			objElm.AddAttribute(document, AttributeNames.IsHighlighter, XmlValueConverter.ToString(obj.IsHighlighter));
			objElm.AddAttribute(document, AttributeNames.StartTipStyle, ConvertToTipStyleString(obj.StartTipStyle));
			objElm.AddAttribute(document, AttributeNames.EndTipStyle, ConvertToTipStyleString(obj.EndTipStyle));
			objElm.AddAttribute(document, AttributeNames.IsSmoothing, XmlValueConverter.ToString(obj.IsSmoothing));
			objElm.AddAttribute(document, AttributeNames.UsePressureFactor, XmlValueConverter.ToString(obj.UsePenPressure));
			objElm.AddAttribute(document, AttributeNames.StartTime, XmlValueConverter.ToString(obj.StartTime));
			objElm.AddAttribute(document, AttributeNames.EndTime, XmlValueConverter.ToString(obj.EndTime));

			XmlElement strsElm = objElm.AddChildElement(document, ElementNames.Strokes);

			foreach (Stroke stroke in obj.Strokes)
			{
				XmlElement strElm = strsElm.AddChildElement(document, ElementNames.Stroke);
				XmlElement stPtsElm = strElm.AddChildElement(document, ElementNames.StylusPoints);
				foreach (StylusPoint stylusPoint in stroke.StylusPoints)
				{
					XmlElement spElm = stPtsElm.AddChildElement(document, ElementNames.StylusPoint);
					spElm.AddAttribute(document, AttributeNames.Point, XmlValueConverter.ToString(stylusPoint.ToPoint()));
					spElm.AddAttribute(document, AttributeNames.PressureFactor, XmlValueConverter.ToString(stylusPoint.PressureFactor, 2));
				}
			}
		}

		/// <summary>
		/// The ShapeType attribute goes on the outer DrawingObject element, where
		/// DeserializeDrawingObject looks for it. The shape's own attributes go on the typed child
		/// element that each helper creates.
		/// </summary>
		static void SerializeShapeDrawingObject(XmlDocument document, XmlElement parentElement, IShapeDrawingObject obj)
		{
			parentElement.AddAttribute(document, AttributeNames.ShapeType, ConvertToShapeTypeString(obj.ShapeType));

			switch (obj.ShapeType)
			{
				case ShapeType.Line:
					SerializeLineDrawingObject(document, parentElement, (ILineDrawingObject)obj);
					break;
				case ShapeType.Rectangle:
					SerializeRectangleDrawingObject(document, parentElement, (IRectangleDrawingObject)obj);
					break;
				case ShapeType.Ellipse:
					SerializeEllipseDrawingObject(document, parentElement, (IEllipseDrawingObject)obj);
					break;
				case ShapeType.Triangle:
					SerializeTriangleDrawingObject(document, parentElement, (ITriangleDrawingObject)obj);
					break;
				case ShapeType.OvalCallout:
					SerializeOvalCalloutDrawingObject(document, parentElement, (IOvalCalloutDrawingObject)obj);
					break;
				case ShapeType.RightTriangle:
					SerializeRightTriangleDrawingObject(document, parentElement, (IRightTriangleDrawingObject)obj);
					break;
				case ShapeType.Polyline:
					SerializePolylineDrawingObject(document, parentElement, obj);
					break;
				case ShapeType.Polygon:
					SerializePolygonDrawingObject(document, parentElement, obj);
					break;
				case ShapeType.Path:
					SerializePathDrawingObject(document, parentElement, obj);
					break;
			}
		}

		/// <summary>
		/// These are the same four attributes that DeserializeShapeAttribute reads, so the two
		/// methods must change together.
		/// </summary>
		static void SerializeShapeAttribute(XmlDocument document, XmlElement objElement, IShapeDrawingObject obj)
		{
			objElement.AddAttribute(document, AttributeNames.Color, XmlValueConverter.ToString(obj.Color));
			objElement.AddAttribute(document, AttributeNames.Thickness, XmlValueConverter.ToString(obj.Thickness));
			objElement.AddAttribute(document, AttributeNames.PenStyle, ConvertToPenStyleString(obj.Style));
			objElement.AddAttribute(document, AttributeNames.IsHighlighter, XmlValueConverter.ToString(obj.IsHighlighter));
		}

		static void SerializeLineDrawingObject(XmlDocument document, XmlElement parentElement, ILineDrawingObject obj)
		{
			XmlElement objElm = parentElement.AddChildElement(document, ElementNames.LineDrawingObject);

			SerializeShapeAttribute(document, objElm, obj);

			objElm.AddAttribute(document, AttributeNames.StartPosition, XmlValueConverter.ToString(obj.StartPosition));
			objElm.AddAttribute(document, AttributeNames.EndPosition, XmlValueConverter.ToString(obj.EndPosition));
			objElm.AddAttribute(document, AttributeNames.StartTipStyle, ConvertToTipStyleString(obj.StartTipStyle));
			objElm.AddAttribute(document, AttributeNames.EndTipStyle, ConvertToTipStyleString(obj.EndTipStyle));
		}

		static void SerializeRectangleDrawingObject(XmlDocument document, XmlElement parentElement, IRectangleDrawingObject obj)
		{
			XmlElement objElm = parentElement.AddChildElement(document, ElementNames.RectangleDrawingObject);

			SerializeShapeAttribute(document, objElm, obj);

			objElm.AddAttribute(document, AttributeNames.FillColor, XmlValueConverter.ToString(obj.FillColor));
			objElm.AddAttribute(document, AttributeNames.CornerRadius, XmlValueConverter.ToString(obj.CornerRadius, 0));
		}

		static void SerializeEllipseDrawingObject(XmlDocument document, XmlElement parentElement, IEllipseDrawingObject obj)
		{
			XmlElement objElm = parentElement.AddChildElement(document, ElementNames.EllipseDrawingObject);

			SerializeShapeAttribute(document, objElm, obj);

			objElm.AddAttribute(document, AttributeNames.FillColor, XmlValueConverter.ToString(obj.FillColor));
		}

		static void SerializeTriangleDrawingObject(XmlDocument document, XmlElement parentElement, ITriangleDrawingObject obj)
		{
			XmlElement objElm = parentElement.AddChildElement(document, ElementNames.TriangleDrawingObject);

			SerializeShapeAttribute(document, objElm, obj);

			objElm.AddAttribute(document, AttributeNames.FillColor, XmlValueConverter.ToString(obj.FillColor));
		}

		static void SerializeOvalCalloutDrawingObject(XmlDocument document, XmlElement parentElement, IOvalCalloutDrawingObject obj)
		{
			XmlElement objElm = parentElement.AddChildElement(document, ElementNames.OvalCalloutDrawingObject);

			SerializeShapeAttribute(document, objElm, obj);

			objElm.AddAttribute(document, AttributeNames.FillColor, XmlValueConverter.ToString(obj.FillColor));
		}

		static void SerializeRightTriangleDrawingObject(XmlDocument document, XmlElement parentElement, IRightTriangleDrawingObject obj)
		{
			XmlElement objElm = parentElement.AddChildElement(document, ElementNames.RightTriangleDrawingObject);

			SerializeShapeAttribute(document, objElm, obj);

			objElm.AddAttribute(document, AttributeNames.FillColor, XmlValueConverter.ToString(obj.FillColor));
		}

		static void SerializeTextDrawingObject(XmlDocument document, XmlElement parentElement, ITextDrawingObject obj)
		{
			XmlElement objElm = parentElement.AddChildElement(document, ElementNames.TextDrawingObject);

			objElm.AddAttribute(document, AttributeNames.FontColor, XmlValueConverter.ToString(obj.Color));
			objElm.AddAttribute(document, AttributeNames.FontFamily, obj.FontFamilyName);
			objElm.AddAttribute(document, AttributeNames.FontSize, XmlValueConverter.ToString(obj.FontSize));
			// Formats the style flags as eight hex digits with a 0x prefix, so Bold alone becomes
			// "0x00000001".
			objElm.AddAttribute(document, AttributeNames.FontStyle, string.Format("0x{0:X8}", (int)obj.FontStyle));
			objElm.AddAttribute(document, AttributeNames.IsHighlighter, XmlValueConverter.ToString(obj.IsHighlighter));

			XmlElement textElm = objElm.AddChildElement(document, ElementNames.Text);
			textElm.InnerText = obj.Text;
		}

		/// <summary>
		/// Always writes an ImageData element. It fills that element with base64 image bytes, or,
		/// when image data is turned off or missing, adds a FileName attribute if one is set.
		/// Bitmap data is converted to PNG first; other formats are stored as their raw bytes.
		/// </summary>
		static void SerializeImageDrawingObject(XmlDocument document, XmlElement parentElement, IImageDrawingObject obj, bool isWriteImageData)
		{
			XmlElement objElm = parentElement.AddChildElement(document, ElementNames.ImageDrawingObject);

			XmlElement imageElm = objElm.AddChildElement(document, ElementNames.ImageData);

			if (isWriteImageData && obj.ImageData != null)
			{
				obj.ImageData.Seek(0, SeekOrigin.Begin);
				byte[] temp = new byte[2];
				obj.ImageData.Read(temp, 0, 2);
				obj.ImageData.Seek(0, SeekOrigin.Begin);
				// "BM" in the first two bytes is the BMP file signature. The stream is rewound
				// after this peek so the decoder reads from the start.
				bool isBmp = temp[0] == 'B' && temp[1] == 'M';

				if (isBmp)
				{
					// PreservePixelFormat keeps the bitmap's pixel format through the PNG
					// re-encode, and only the first frame is carried over.
					BmpBitmapDecoder bmpDecoder = new BmpBitmapDecoder(obj.ImageData, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
					PngBitmapEncoder encoder = new PngBitmapEncoder();
					encoder.Frames.Add(bmpDecoder.Frames[0]);
					using (MemoryStream pngStream = new MemoryStream())
					{
						encoder.Save(pngStream);
						imageElm.InnerText = Convert.ToBase64String(pngStream.GetBuffer());
					}
				}
				else
				{
					imageElm.InnerText = Convert.ToBase64String(obj.ImageData.GetBuffer());
				}
			}
			else if (obj.ImageFileName != null)
			{
				objElm.AddAttribute(document, AttributeNames.FileName, obj.ImageFileName);
			}
		}

		/// <summary>
		/// Follows the same steps as SerializeImageDrawingObject, but writes under the
		/// MobileImageDrawingObject element name.
		/// </summary>
		static void SerializeMobileImageDrawingObject(XmlDocument document, XmlElement parentElement, IImageDrawingObject obj, bool isWriteImageData)
		{
			XmlElement objElm = parentElement.AddChildElement(document, ElementNames.MobileImageDrawingObject);

			XmlElement imageElm = objElm.AddChildElement(document, ElementNames.ImageData);

			if (isWriteImageData && obj.ImageData != null)
			{
				obj.ImageData.Seek(0, SeekOrigin.Begin);
				byte[] temp = new byte[2];
				obj.ImageData.Read(temp, 0, 2);
				obj.ImageData.Seek(0, SeekOrigin.Begin);
				bool isBmp = temp[0] == 'B' && temp[1] == 'M';

				if (isBmp)
				{
					BmpBitmapDecoder bmpDecoder = new BmpBitmapDecoder(obj.ImageData, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
					PngBitmapEncoder encoder = new PngBitmapEncoder();
					encoder.Frames.Add(bmpDecoder.Frames[0]);
					using (MemoryStream pngStream = new MemoryStream())
					{
						encoder.Save(pngStream);
						imageElm.InnerText = Convert.ToBase64String(pngStream.GetBuffer());
					}
				}
				else
				{
					imageElm.InnerText = Convert.ToBase64String(obj.ImageData.GetBuffer());
				}
			}
			else if (obj.ImageFileName != null)
			{
				objElm.AddAttribute(document, AttributeNames.FileName, obj.ImageFileName);
			}
		}

		/// <summary>
		/// Members are written through SerializeDrawingObject, so nested groups recurse and the
		/// image flag reaches every level. The faded-object and empty-stroke filters in
		/// SerializeDrawingPage do not apply to members inside a group.
		/// </summary>
		static void SerializeDrawingObjectGroup(XmlDocument document, XmlElement parentElement, IDrawingObjectGroup obj, bool isWriteImageData)
		{
			XmlElement groupElm = parentElement.AddChildElement(document, ElementNames.DrawingObjectGroup);

			XmlElement objsElm = groupElm.AddChildElement(document, ElementNames.DrawingObjects);

			foreach (IDrawingObject drawObj in obj.DrawingObjects)
			{
				SerializeDrawingObject(document, objsElm, drawObj, isWriteImageData);
			}
		}

		static void SerializeThumbnail(XmlDocument document, XmlElement parentElement, MemoryStream thumb)
		{
			XmlElement thumbElm = parentElement.AddChildElement(document, ElementNames.Thumbnail);
			// The thumbnail is encoded from the stream's internal buffer regardless of the
			// stream's current position.
			thumbElm.InnerText = Convert.ToBase64String(thumb.GetBuffer());
		}

		/// <summary>
		/// Each ConvertTo method maps an enum member to its text name, with a fallback for members
		/// that have no case: "None" for most, "Solid" for pen style. The text must match what the
		/// corresponding ConvertFrom method accepts.
		/// </summary>
		static string ConvertToDrawingBoardTypeString(DrawingBoardType type)
		{
			switch (type)
			{
				case DrawingBoardType.Color: return ValueNames.DrawingBoardType.Color;
				case DrawingBoardType.Desktop: return ValueNames.DrawingBoardType.Desktop;
				case DrawingBoardType.PowerPoint: return ValueNames.DrawingBoardType.PowerPoint;
			}
			// Board types without a case, including None, produce the text "None", which
			// ConvertFromDrawingBoardTypeString maps back to DrawingBoardType.None.
			return ValueNames.DrawingObjectType.None;
		}

		static string ConvertToDrawingObjectTypeString(DrawingObjectType type)
		{
			switch (type)
			{
				case DrawingObjectType.Stroke: return ValueNames.DrawingObjectType.Stroke;
				case DrawingObjectType.Shape: return ValueNames.DrawingObjectType.Shape;
				case DrawingObjectType.Text: return ValueNames.DrawingObjectType.Text;
				case DrawingObjectType.Image: return ValueNames.DrawingObjectType.Image;
				case DrawingObjectType.Group: return ValueNames.DrawingObjectType.Group;
			}
			return ValueNames.DrawingObjectType.None;
		}

		static string ConvertToShapeTypeString(ShapeType type)
		{
			switch (type)
			{
				case ShapeType.None: return ValueNames.ShapeType.None;
				case ShapeType.Line: return ValueNames.ShapeType.Line;
				case ShapeType.Rectangle: return ValueNames.ShapeType.Rectangle;
				case ShapeType.Ellipse: return ValueNames.ShapeType.Ellipse;
				case ShapeType.Polyline: return ValueNames.ShapeType.Polyline;
				case ShapeType.Polygon: return ValueNames.ShapeType.Polygon;
				case ShapeType.Path: return ValueNames.ShapeType.Path;
				case ShapeType.Triangle: return ValueNames.ShapeType.Triangle;
				case ShapeType.OvalCallout: return ValueNames.ShapeType.OvalCallout;
				case ShapeType.RightTriangle: return ValueNames.ShapeType.RightTriangle;
			}
			return ValueNames.ShapeType.None;
		}

		static string ConvertToPenStyleString(PenStyle style)
		{
			switch (style)
			{
				case PenStyle.Dot: return ValueNames.PenStyle.Dot;
				case PenStyle.Dash: return ValueNames.PenStyle.Dash;
				case PenStyle.DashDot: return ValueNames.PenStyle.DashDot;
				case PenStyle.DashDotDot: return ValueNames.PenStyle.DashDotDot;
			}
			// PenStyle.Solid and any style not listed above both come out as "Solid".
			return ValueNames.PenStyle.Solid;
		}

		static string ConvertToTipStyleString(TipStyle style)
		{
			switch (style)
			{
				case TipStyle.Circle: return ValueNames.TipStyle.Circle;
				case TipStyle.Diamond: return ValueNames.TipStyle.Diamond;
				case TipStyle.Triangle: return ValueNames.TipStyle.Triangle;
				case TipStyle.SharpTriangle: return ValueNames.TipStyle.SharpTriangle;
			}
			return ValueNames.TipStyle.None;
		}

		static string ConvertToBackgroundTypeString(BackgroundType type)
		{
			switch (type)
			{
				case BackgroundType.White: return ValueNames.BackgroundType.White;
				case BackgroundType.Green: return ValueNames.BackgroundType.Green;
				case BackgroundType.Black: return ValueNames.BackgroundType.Black;
				case BackgroundType.Transparent: return ValueNames.BackgroundType.Transparent;
				case BackgroundType.Template: return ValueNames.BackgroundType.Template;
				case BackgroundType.CustomColor: return ValueNames.BackgroundType.CustomColor;
				case BackgroundType.CustomPicture: return ValueNames.BackgroundType.CustomPicture;
			}
			return ValueNames.BackgroundType.None;
		}

		#endregion

		#region IO Control

		/// <summary>
		/// Only SerializeDrawingPage reads this flag. When it is false, page images are saved by
		/// file name instead of as embedded data.
		/// </summary>
		public bool IsWriteImageData { get; set; }

		#endregion

		#region Element names / attribute names / value names

		/// <summary>
		/// These strings are the element names in saved files, so renaming one breaks reading files
		/// written before the change.
		/// </summary>
		class ElementNames
		{
			public static string Project { get { return "WhiteBoardProject"; } }
			public static string DrawingBoards { get { return "DrawingBoards"; } }
			public static string DrawingBoard { get { return "DrawingBoard"; } }
			public static string DrawingPages { get { return "DrawingPages"; } }
			public static string DrawingPage { get { return "DrawingPage"; } }
			public static string DrawingObjects { get { return "DrawingObjects"; } }
			public static string DrawingObject { get { return "DrawingObject"; } }
			public static string DrawingObjectProperties { get { return "DrawingObjectProperties"; } }
			public static string DrawingObjectProperty { get { return "DrawingObjectProperty"; } }
			public static string Value { get { return "Value"; } }
			public static string StrokeDrawingObject { get { return "StrokeDrawingObject"; } }
			public static string Strokes { get { return "Strokes"; } }
			public static string Stroke { get { return "Stroke"; } }
			public static string StylusPoints { get { return "StylusPoints"; } }
			public static string StylusPoint { get { return "StylusPoint"; } }
			public static string ShapeDrawingObject { get { return "ShapeDrawingObject"; } }
			public static string LineDrawingObject { get { return "LineDrawingObject"; } }
			public static string RectangleDrawingObject { get { return "RectangleDrawingObject"; } }
			public static string EllipseDrawingObject { get { return "EllipseDrawingObject"; } }
			public static string PolylineDrawingObject { get { return "PolylineDrawingObject"; } }
			public static string PolygonDrawingObject { get { return "PolygonDrawingObject"; } }
			public static string PathDrawingObject { get { return "PathDrawingObject"; } }
			public static string TextDrawingObject { get { return "TextDrawingObject"; } }
			public static string ImageDrawingObject { get { return "ImageDrawingObject"; } }
			public static string MobileImageDrawingObject { get { return "MobileImageDrawingObject"; } }
			public static string ImageData { get { return "ImageData"; } }
			public static string DrawingObjectGroup { get { return "DrawingObjectGroup"; } }
			public static string Thumbnail { get { return "Thumbnail"; } }
			public static string Text { get { return "Text"; } }
			public static string TriangleDrawingObject { get { return "TriangleDrawingObject"; } }
			public static string OvalCalloutDrawingObject { get { return "OvalCalloutDrawingObject"; } }
			public static string RightTriangleDrawingObject { get { return "RightTriangleDrawingObject"; } }
			public static string BackgroundImage { get { return "BackgroundImage"; } }
			public static string BackgroundFileName { get { return "BackgroundFileName"; } }
		}

		/// <summary>
		/// Attribute names in the saved XML follow the same rule. Some names, such as
		/// BackgroundFileName, appear both here and in ElementNames with the same text.
		/// </summary>
		class AttributeNames
		{
			public static string Version { get { return "Version"; } }
			public static string DisplayResolution { get { return "DisplayResolution"; } }
			public static string Style { get { return "Style"; } }
			public static string Type { get { return "Type"; } }
			public static string State { get { return "State"; } }
			public static string ShapeType { get { return "ShapeType"; } }
			public static string ID { get { return "ID"; } }
			public static string ValueType { get { return "ValueType"; } }
			public static string Value { get { return "Value"; } }
			public static string Point { get { return "Point"; } }
			public static string Color { get { return "Color"; } }
			public static string Thickness { get { return "Thickness"; } }
			public static string PenStyle { get { return "PenStyle"; } }
			public static string IsHighlighter { get { return "IsHighlighter"; } }
			public static string StartTipStyle { get { return "StartTipStyle"; } }
			public static string EndTipStyle { get { return "EndTipStyle"; } }
			public static string IsSmoothing { get { return "IsSmoothing"; } }
			public static string UsePressureFactor { get { return "UsePressureFactor"; } }
			public static string StartTime { get { return "StartTime"; } }
			public static string EndTime { get { return "EndTime"; } }
			public static string StartPosition { get { return "StartPosition"; } }
			public static string EndPosition { get { return "EndPosition"; } }
			public static string FileName { get { return "FileName"; } }
			public static string OriginalBounds { get { return "OriginalBounds"; } }
			public static string Bounds { get { return "Bounds"; } }
			public static string BackgroundType { get { return "BackgroundType"; } }
			public static string BackgroundTemplateNumber { get { return "BackgroundTemplateNumber"; } }
			public static string BackgroundColor { get { return "BackgroundColor"; } }
			public static string RotationAngle { get { return "RotationAngle"; } }
			public static string FillColor { get { return "FillColor"; } }
			public static string CornerRadius { get { return "CornerRadius"; } }
			public static string PressureFactor { get { return "PressureFactor"; } }
			public static string Text { get { return "Text"; } }
			public static string FontColor { get { return "FontColor"; } }
			public static string FontSize { get { return "FontSize"; } }
			public static string FontFamily { get { return "FontFamily"; } }
			public static string FontStyle { get { return "FontStyle"; } }
			public static string BackgroundImage { get { return "BackgroundImage"; } }
			public static string BackgroundFileName { get { return "BackgroundFileName"; } }
		}

		/// <summary>
		/// Text forms of enum members as stored in attribute values. Each nested class pairs with
		/// one ConvertFrom and one ConvertTo method above.
		/// </summary>
		class ValueNames
		{
			public class DrawingBoardType
			{
				public static string None { get { return "None"; } }
				public static string Color { get { return "Color"; } }
				public static string Desktop { get { return "Desktop"; } }
				public static string PowerPoint { get { return "PowerPoint"; } }
			}

			public class DrawingObjectType
			{
				public static string None { get { return "None"; } }
				public static string Stroke { get { return "Stroke"; } }
				public static string Shape { get { return "Shape"; } }
				public static string Text { get { return "Text"; } }
				public static string Image { get { return "Image"; } }
				public static string Group { get { return "Group"; } }
			}

			public class ShapeType
			{
				public static string None { get { return "None"; } }
				public static string Line { get { return "Line"; } }
				public static string Rectangle { get { return "Rectangle"; } }
				public static string Ellipse { get { return "Ellipse"; } }
				public static string Polyline { get { return "Polyline"; } }
				public static string Polygon { get { return "Polygon"; } }
				public static string Path { get { return "Path"; } }
				public static string Triangle { get { return "Triangle"; } }
				public static string OvalCallout { get { return "OvalCallout"; } }
				public static string RightTriangle { get { return "RightTriangle"; } }
			}

			public class PenStyle
			{
				public static string Solid { get { return "Solid"; } }
				public static string Dot { get { return "Dot"; } }
				public static string Dash { get { return "Dash"; } }
				public static string DashDot { get { return "DashDot"; } }
				public static string DashDotDot { get { return "DashDotDot"; } }
			}

			public class TipStyle
			{
				public static string None { get { return "None"; } }
				public static string Square { get { return "Square"; } }
				public static string Circle { get { return "Circle"; } }
				public static string Diamond { get { return "Diamond"; } }
				public static string Triangle { get { return "Triangle"; } }
				public static string SharpTriangle { get { return "SharpTriangle"; } }
			}

			public class BackgroundType
			{
				public static string None { get { return "None"; } }
				public static string White { get { return "White"; } }
				public static string Green { get { return "Green"; } }
				public static string Black { get { return "Black"; } }
				public static string Transparent { get { return "Transparent"; } }
				public static string Template { get { return "Template"; } }
				public static string CustomColor { get { return "CustomColor"; } }
				public static string CustomPicture { get { return "CustomPicture"; } }
			}
		}

		#endregion
	}
}
