/*
 * Code-behind for a menu button that exposes a thickness level, the marker, highlighter and eraser
 * thicknesses, and the button size as dependency properties so XAML can bind them. ThicknessNumber
 * and MenuButtonSize have the input types of the converters in this namespace. When the base class
 * asks for a command parameter, the button packs the pen ID, the menu position, the three
 * thicknesses and the eraser-switch flag into one collection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WpfApplicationFramework.View;


namespace WhiteBoard.View.Menu
{
	/// <summary>
	/// ThicknessMenuButton.xaml の相互作用ロジック
	/// </summary>
	partial class ThicknessMenuButton : MenuButtonBase
	{
		#region コンストラクタ

		/// <summary>
		/// デフォルトのコンストラクタです。
		/// </summary>
		public ThicknessMenuButton()
		{
			// Loads the XAML part of the control, so the elements declared there exist only after
			// this call.
			InitializeComponent();
		}

		#endregion


		#region プロパティ

		/// <summary>
		/// 依存関係プロパティのインスタンス
		/// 	ThicknessNumber
		/// </summary>
		public static readonly DependencyProperty ThicknessNumberProperty
			= DependencyProperty.Register("ThicknessNumber", typeof(int), typeof(ThicknessMenuButton),
				new UIPropertyMetadata(0));

		/// <summary>
		/// 依存関係プロパティのインスタンス
		/// 	MarkerThickness
		/// </summary>
		public static readonly DependencyProperty MarkerThicknessProperty
			= DependencyProperty.Register("MarkerThickness", typeof(double), typeof(ThicknessMenuButton),
				new UIPropertyMetadata((double)1));

		/// <summary>
		/// 依存関係プロパティのインスタンス
		/// 	HLMarkerThickness
		/// </summary>
		public static readonly DependencyProperty HLMarkerThicknessProperty
			= DependencyProperty.Register("HLMarkerThickness", typeof(double), typeof(ThicknessMenuButton),
				new UIPropertyMetadata((double)1));


		/// <summary>
		/// 依存関係プロパティのインスタンス
		/// 	EraserThickness
		/// </summary>
		public static readonly DependencyProperty EraserThicknessProperty
			= DependencyProperty.Register("EraserThickness", typeof(double), typeof(ThicknessMenuButton),
				new UIPropertyMetadata((double)1));


		/// <summary>
		/// 依存関係プロパティのインスタンス
		/// 	MenuButtonSize
		/// </summary>
		public static readonly DependencyProperty MenuButtonSizeProperty
			= DependencyProperty.Register("MenuButtonSize", typeof(MenuButtonSizeType), typeof(ThicknessMenuButton),
				new UIPropertyMetadata(MenuButtonSizeType.Medium));



		/// <summary>
		/// 線の太さを設定、取得します。
		/// </summary>
		public int ThicknessNumber
		{
			get
			{
				// The cast is safe because the property is registered as int, with a default of 0.
				return (int)GetValue(ThicknessNumberProperty);
			}
			set
			{
				// SetValue goes through the dependency property system, so bindings and styles see
				// the new value.
				SetValue(ThicknessNumberProperty, value);
			}
		}

		/// <summary>
		/// マーカー線の太さを設定、取得します。
		/// </summary>
		public double MarkerThickness
		{
			get
			{
				// Reads 1.0 until a value is set or bound, as do the highlighter and eraser
				// thicknesses.
				return (double)GetValue(MarkerThicknessProperty);
			}
			set
			{
				SetValue(MarkerThicknessProperty, value);
			}
		}

		/// <summary>
		/// ハイライター線の太さを設定、取得します。
		/// </summary>
		public double HLMarkerThickness
		{
			get
			{
				return (double)GetValue(HLMarkerThicknessProperty);
			}
			set
			{
				SetValue(HLMarkerThicknessProperty, value);
			}
		}

		/// <summary>
		/// 消しゴム線の太さを設定、取得します。
		/// </summary>
		public double EraserThickness
		{
			get
			{
				return (double)GetValue(EraserThicknessProperty);
			}
			set
			{
				SetValue(EraserThicknessProperty, value);
			}
		}

		/// <summary>
		/// メニューボタンのサイズを設定、取得します。
		/// </summary>
		public MenuButtonSizeType MenuButtonSize
		{
			get
			{
				// Reads Medium until a value is set or bound.
				return (MenuButtonSizeType)GetValue(MenuButtonSizeProperty);
			}
			set
			{
				SetValue(MenuButtonSizeProperty, value);
			}
		}

		/// <summary>
		/// 消しゴムボタンが押されているかどうかを設定、取得します。
		/// </summary>
		public bool IsPressedByEraserSwitch
		{
			// This is a plain auto-property, not a dependency property, so it cannot be a binding
			// target and starts as false.
			get;
			set;
		}

		#endregion

		#region Protectedメソッド

		/// <summary>
		/// パラメータを作成します。
		/// </summary>
		/// <param name="penId">ペンID</param>
		/// <param name="position">メニュー位置</param>
		/// <returns>パラメータ</returns>
		protected override object CreateCommandParameter(PenID penId, DrawingMenuPosition position)
		{
			// A new collection is built on each call, so each command gets its own snapshot of the
			// values as they are now.
			CommandParameterCollection parameterList = new CommandParameterCollection();
			parameterList.Add(penId);
			parameterList.Add(position);
			// The thicknesses are read when the parameter is created, not when the command runs.
			parameterList.Add(this.MarkerThickness);
			parameterList.Add(this.HLMarkerThickness);
			parameterList.Add(this.EraserThickness);
			// The entries go in a fixed order: pen ID, position, marker, highlighter, eraser, then
			// the flag. Inserting or reordering entries shifts the positions of everything after
			// them.
			parameterList.Add(this.IsPressedByEraserSwitch);
			return parameterList;
		}

		#endregion
	}
}
