/*
 * Defines a menu button that carries a chosen color, plus converters that size its border from the
 * menu button size. The button's command parameter bundles the pen, the menu position and the
 * button's Color, so the handler receives all three together. The converters map DrawingMenuType
 * to MenuButtonSizeType, and map that size to border thickness and margin. A value of the wrong
 * type falls into their catch blocks and yields a fixed default.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;

using WpfApplicationFramework.View;


namespace WhiteBoard.View.Menu
{
	/// <summary>
	/// 色設定メニュー ボタンのクラスです。
	/// </summary>
	internal partial class ColorMenuButton : MenuButtonBase
	{
		#region Properties

		/// <summary>
		/// 依存関係プロパティの色の情報を取得、設定します。
		/// </summary>
		public System.Windows.Media.Color Color
		{
			get { return (System.Windows.Media.Color)GetValue(ColorProperty); }
			set { SetValue(ColorProperty, value); }
		}
		/// <summary>
		/// 依存関係プロパティの色の情報
		/// </summary>
		public static readonly DependencyProperty ColorProperty =
			DependencyProperty.Register("Color", typeof(System.Windows.Media.Color), typeof(ColorMenuButton),
			                            new UIPropertyMetadata(System.Windows.Media.Colors.Black));

		/// <summary>
		/// 依存関係プロパティのボタンサイズを取得、設定します。
		/// </summary>
		public MenuButtonSizeType MenuButtonSize
		{
			get { return (MenuButtonSizeType)GetValue(MenuButtonSizeProperty); }
			set { SetValue(MenuButtonSizeProperty, value); }
		}
		/// <summary>
		/// 依存関係プロパティのメニューボタンのサイズ
		/// </summary>
		public static readonly DependencyProperty MenuButtonSizeProperty =
			DependencyProperty.Register("MenuButtonSize", typeof(MenuButtonSizeType), typeof(ColorMenuButton),
			                            new UIPropertyMetadata(MenuButtonSizeType.Medium));

		#endregion


		#region Initialization and Termination

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ColorMenuButton()
		{
			this.InitializeComponent();
			
			// The tooltip interval is read from the application settings once, at construction.
			ToolTipInterval = Properties.Settings.Default.ColorButtonTooltipInterval;
		}

		#endregion


		#region Methods

		protected override object CreateCommandParameter(PenID penId, DrawingMenuPosition position)
		{
			// The handler receives the values in this order: pen ID, then position, then color.
			CommandParameterCollection parameters = new CommandParameterCollection();
			parameters.Add(penId);
			parameters.Add(position);
			parameters.Add(this.Color);
			return parameters;
		}

		#endregion
	}

	[ValueConversion(typeof(double), typeof(MenuButtonSizeType))]
	internal class ColorBorderThicknessValueConverter : ValueConverterBase
	{
		protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				MenuButtonSizeType size = (MenuButtonSizeType)value;
				
				// ExtraLarge buttons get a border of 2.0 and every other size gets 1.0. A value
				// that is not a MenuButtonSizeType also gives 1.0 through the catch block.
				return (size == MenuButtonSizeType.ExtraLarge) ? 2.0D : 1.0D;
			}
			catch (Exception)
			{
				return 1.0D;
			}
		}
	}

	[ValueConversion(typeof(Thickness), typeof(MenuButtonSizeType))]
	internal class ColorBorderMarginValueConverter : ValueConverterBase
	{
		protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				MenuButtonSizeType size = (MenuButtonSizeType)value;
				
				// The margin widens with button size: 10 for ExtraLarge, 9 for Large, and 5 for
				// any other size or for a value of the wrong type.
				if (size == MenuButtonSizeType.ExtraLarge)
				{
					return new Thickness(10.0D);
				}
				else if (size == MenuButtonSizeType.Large)
				{
					return new Thickness(9.0D);
				}
				else
				{
					return new Thickness(5.0);
				}
			}
			catch (Exception)
			{
				return new Thickness(5.0);
			}
		}
	}

	[ValueConversion(typeof(MenuButtonSizeType), typeof(DrawingMenuType))]
	internal class ColorMenuButtonSizeTypeValueConverter : ValueConverterBase
	{
		protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				// Simple menus use ExtraLarge buttons, SimpleS uses Large, and Detail and Legacy
				// use Medium. An unlisted menu type throws here and is caught, returning None, and
				// so does a value of another type.
				switch ((DrawingMenuType)value)
				{
					case DrawingMenuType.Simple:
						return MenuButtonSizeType.ExtraLarge;
						
					case DrawingMenuType.SimpleS:
						return MenuButtonSizeType.Large;
						
					case DrawingMenuType.Detail:
					case DrawingMenuType.Legacy:
						return MenuButtonSizeType.Medium;
						
					default:
						throw new ArgumentException();
				}
			}
			catch (Exception)
			{
				return MenuButtonSizeType.None;
			}
		}
	}
}
