/*
 * A WPF multi-value converter that picks the pointer image for a menu button. It reads a pen ID
 * and a button size from the bound values, using positions given by the PointerImageValue enum. It
 * then returns the image resource for that pen and size. Any failure, such as a missing or wrongly
 * typed value, an unknown pen ID or an unknown size, makes it return null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using WpfApplicationFramework.View;
using static WhiteBoard.View.Resource.Image.Menu;

namespace	WhiteBoard.View.Menu
{
	#region	クラス	PointerImageValueConverter
	/// <summary>
	/// Declares an array of bound values as input and an image source as output.
	/// </summary>
	[ValueConversion(typeof(object[]), typeof(ImageSource))]
	internal class	PointerImageValueConverter : MultiValueConverterBase
	{
		protected override object	OnConvert(object[] values,
											Type targetType,
											object parameter,
											CultureInfo culture)
		{
			int	penID;
			MenuButtonSizeType	buttonType;

			object	rtn;
			try
			{
				// The positions come from PointerImageValue; a missing element or a wrong type
				// throws here and ends in the catch below.
				penID = (int)values[(int)PointerImageValue.PenID];
				buttonType = (MenuButtonSizeType)values[(int)PointerImageValue.ButtonType];
				bool	IsHighContrastMode = (bool)values[(int)PointerImageValue.IsHighContrastMode];

				switch (buttonType)
				{
				case MenuButtonSizeType.Medium:
					// Each size recognizes the same nine pen IDs, and each maps to the resource
					// with the matching size suffix.
					switch (penID)
					{
					case 0x0000:	rtn = Pointer.PointerNone_M;		break;
					case 0x0101:	rtn = Pointer.Pointer0101_M;		break;
					case 0x0102:	rtn = Pointer.Pointer0102_M;		break;
					case 0x0201:	rtn = Pointer.Pointer0201_M;		break;
					case 0x0202:	rtn = Pointer.Pointer0202_M;		break;
					case 0x0301:	rtn = Pointer.Pointer0301_M;		break;
					case 0x0302:	rtn = Pointer.Pointer0302_M;		break;
					case 0x0401:	rtn = Pointer.Pointer0401_M;		break;
					case 0x0402:	rtn = Pointer.Pointer0402_M;		break;
					// An unrecognized pen ID throws so that the catch turns it into a null result.
					default:        throw new ArgumentException();
					}
					break;

				case MenuButtonSizeType.Large:
					switch (penID)
					{
					case 0x0000:	rtn = Pointer.PointerNone_L;		break;
					case 0x0101:	rtn = Pointer.Pointer0101_L;		break;
					case 0x0102:	rtn = Pointer.Pointer0102_L;		break;
					case 0x0201:	rtn = Pointer.Pointer0201_L;		break;
					case 0x0202:	rtn = Pointer.Pointer0202_L;		break;
					case 0x0301:	rtn = Pointer.Pointer0301_L;		break;
					case 0x0302:	rtn = Pointer.Pointer0302_L;		break;
					case 0x0401:	rtn = Pointer.Pointer0401_L;		break;
					case 0x0402:	rtn = Pointer.Pointer0402_L;		break;
					default:        throw new ArgumentException();
					}
					break;

				case MenuButtonSizeType.ExtraLarge:
					switch (penID)
					{
					case 0x0000:	rtn = Pointer.PointerNone_XL;		break;
					case 0x0101:	rtn = Pointer.Pointer0101_XL;		break;
					case 0x0102:	rtn = Pointer.Pointer0102_XL;		break;
					case 0x0201:	rtn = Pointer.Pointer0201_XL;		break;
					case 0x0202:	rtn = Pointer.Pointer0202_XL;		break;
					case 0x0301:	rtn = Pointer.Pointer0301_XL;		break;
					case 0x0302:	rtn = Pointer.Pointer0302_XL;		break;
					case 0x0401:	rtn = Pointer.Pointer0401_XL;		break;
					case 0x0402:	rtn = Pointer.Pointer0402_XL;		break;
					default:        throw new ArgumentException();
					}
					break;

				default:
					// A size other than Medium, Large or ExtraLarge is handled the same way as an
					// unknown pen ID.
					throw new ArgumentException();
				}
			}
			catch
			{
				// Null means no image for any failure; no exception escapes the converter.
				rtn = null;
			}

			return rtn;
		}
	}
	#endregion
}
