/*
 * Picks the tooltip for a forward or back arrow button: the converter parameter chooses the
 * direction, and the bound DrawingBoardType chooses the Next/Back strings for PowerPoint boards or
 * the PageNext/PageBack strings for any other type.
 */
namespace WhiteBoard.View.Menu
{
	using System;
	using System.Globalization;
	using System.Windows.Data;
	using WhiteBoard.Model.DrawingObject;
	using WpfApplicationFramework.View;

	[ValueConversion(typeof(DrawingBoardType), typeof(string))]
	class MenuTabArrowButtonToolTipValueConverter : ValueConverterBase
	{
		protected override object OnConvert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				DrawingBoardType t = (DrawingBoardType)value;
				string type = parameter as string;
				// The parameter match ignores case. A null or unknown parameter returns null, and
				// so does a value that fails to unbox.
				if (string.Compare(type, "next", true) == 0)
				{
					if (t == DrawingBoardType.PowerPoint)
					{
						return WhiteBoard.View.Resource.String.Menu.ToolTip.Next;
					}
					else
					{
						return WhiteBoard.View.Resource.String.Menu.ToolTip.PageNext;
					}
				}
				else if (string.Compare(type, "back", true) == 0)
				{
					if (t == DrawingBoardType.PowerPoint)
					{
						return WhiteBoard.View.Resource.String.Menu.ToolTip.Back;
					}
					else
					{
						return WhiteBoard.View.Resource.String.Menu.ToolTip.PageBack;
					}
				}
				return null;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
