/*
 * Multi-value converter that yields true only when the first bound value is true and the second is
 * DrawingBoardType.Desktop.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

using WhiteBoard.Model.DrawingObject;

namespace WhiteBoard.View.Dialog
{
    [ValueConversion(typeof(Object[]), typeof(Boolean))]
    class BoardTypeEnabledValueConverter : WpfApplicationFramework.View.MultiValueConverterBase
    {
        protected override Object OnConvert( Object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture )
        {
            // Fewer than two values, or values of the wrong type, throw here and fall through to
            // false.
            try
            {
                Boolean isRecord = (Boolean)values[0];
                DrawingBoardType boardType = (DrawingBoardType)values[1];

                if( !isRecord ) return false; // ノーマル時は無効

                if( boardType != DrawingBoardType.Desktop ) return false; // デスクトップ時以外は無効

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
