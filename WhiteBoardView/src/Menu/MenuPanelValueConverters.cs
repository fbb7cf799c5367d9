/*
 * These value converters turn drawing menu settings into layout values for the main menu:
 * close-button visibility, close-button size and drag-handle width. Each one casts the bound value
 * inside a try block. If the cast or comparison fails, it returns its default (Collapsed, Small or
 * 30 pixels), so a bad binding value produces the default layout instead of an error.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// メニューパネルを閉じるボタンのVisibiliteyを左/右で切替
    /// </summary>
    /// <remarks>
    /// ConverterParameter に 左の場合は、'left'を指定し、
    /// 右の場合は　'right'を指定します。
    /// left　=> 左
    /// right => 右
    /// targetType:　閉じるボタンのVisibility型
    /// </remarks>
    [ValueConversion( typeof( DrawingMenuPosition ), typeof( Visibility ) )]
    internal class MenuCloseButtonVisibilityValueConverter : ValueConverterBase
    {
        /// <summary>
        /// The bound position is compared with the side named in the parameter. For example, Left
        /// with the parameter "LEFT" gives Visible, and Right with the parameter "left" gives
        /// Collapsed.
        /// </summary>
        protected override object OnConvert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            try 
            {
                // A value that is not a DrawingMenuPosition, such as null, throws on this cast,
                // and the catch turns it into Collapsed.
                var pos = (DrawingMenuPosition)value;
                var isLeft = (string)parameter;
                
                // The comparison ignores case. A parameter other than left or right, including
                // null, falls through to Collapsed.
                if ( String.Compare( isLeft, "left", ignoreCase: true ) == 0 )
                {
                    return ( pos == DrawingMenuPosition.Left ) ? Visibility.Visible : Visibility.Collapsed;
                }
                else if ( String.Compare( isLeft, "right", ignoreCase: true ) == 0 )
                {
                    return ( pos == DrawingMenuPosition.Right ) ? Visibility.Visible : Visibility.Collapsed;
                }
                else 
                {
                    return Visibility.Collapsed;
                }
            }
            catch ( Exception )
            {
                return Visibility.Collapsed;
            }
        }
    }


    /// <summary>
    /// メニューの種類からメニューパネルを閉じるボタンのサイズ種別を選択します。
    /// </summary>
    /// <remarks>
    /// シンプルメニュー:MenuButtonSizeType.Medium
    /// その他:MenuButtonSizeType.Small
    /// targetType:　閉じるボタンのサイズ種別
    /// </remarks>
    [ValueConversion( typeof( MenuButtonSizeType ), typeof( DrawingMenuType ) )]
    internal class MenuCloseButtonSizeTypeValueConverter : ValueConverterBase
    {
        protected override object OnConvert( 
            object value, Type targetType, object parameter, CultureInfo culture )
        {
            try 
            {
                var panelType = (DrawingMenuType)value;
                // Only Simple gives Medium. SimpleS and every other type give Small, although the
                // drag-area converter below treats SimpleS like Simple.
                if( panelType == DrawingMenuType.Simple )
                {
                    return MenuButtonSizeType.Medium;
                }
                else
                {
                    return MenuButtonSizeType.Small;
                }
            }
            catch ( Exception )
            {
                return MenuButtonSizeType.Small;
            }
        }
    }


    /// <summary>
    /// メインメニューのメニュー引出し取っ手部分のサイズを指定する
    /// SimpleMenu：50px
    /// その他･･････30px
    /// </summary>
    [ValueConversion( typeof( GridLength ), typeof( DrawingMenuType ) )]
    internal class MainMenuDragAreaSizeValueConverter : ValueConverterBase
    {
        protected override object OnConvert( 
            object value, Type targetType, object parameter, CultureInfo culture )
        {
            try 
            {
                var panelType = (DrawingMenuType)value;
                // Simple and SimpleS give a 50-pixel handle. Any other type, and any failed cast,
                // gives 30 pixels.
                if ( panelType == DrawingMenuType.Simple
                  || panelType == DrawingMenuType.SimpleS   )
                {
                    return new GridLength( 50, GridUnitType.Pixel );  // シンプルメニューの場合
                } 
                else
                {
                    return new GridLength( 30, GridUnitType.Pixel );  //詳細設定の場合
                }
            }
            catch ( Exception )
            {
                return new GridLength( 30, GridUnitType.Pixel );
            }
        }
    }
}
