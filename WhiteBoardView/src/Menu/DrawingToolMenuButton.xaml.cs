/*
 * Defines a menu button that carries a drawing configuration as dependency properties: tool, shape
 * type, fixed-shape flag, pen-pressure and tip-style flags, icons and button size. Each instance
 * can therefore be configured from XAML, styles or bindings. When asked for a command parameter,
 * it packs the pen ID, menu position and several of these values into a positional collection for
 * the command to read. The icon images and button size are not part of that collection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WpfApplicationFramework.View;

namespace WhiteBoard.View.Menu
{
    /// <summary>
    /// DrawingToolMenuButton.xaml の相互作用ロジック
    /// </summary>
    internal partial class DrawingToolMenuButton : MenuButtonBase
    {
        #region DrawingToolプロパティの定義
        /// <summary>
        /// DrawingToolプロパティの定義
        /// </summary>
        public static readonly DependencyProperty DrawingToolProperty =
            DependencyProperty.Register("DrawingTool", typeof(View.DrawingTool), typeof(DrawingToolMenuButton),
            new UIPropertyMetadata(DrawingTool.None));

        /// <summary>
        /// DrawingToolプロパティの取得・設定
        /// </summary>
        public DrawingTool DrawingTool
        {
            // Reads the effective value from the property system, so values from XAML, styles or
            // bindings apply here; when nothing is set it yields DrawingTool.None from the
            // registered metadata.
            get { return (DrawingTool)GetValue(DrawingToolProperty); }
            // The name string passed to Register must stay equal to this CLR property name for
            // XAML and bindings to resolve the property.
            set { SetValue(DrawingToolProperty, value); }
        }
        #endregion

        #region ShapeTypeプロパティの定義
        /// <summary>
        /// ShapeTypeプロパティの定義
        /// </summary>
        public static readonly DependencyProperty ShapeTypeProperty =
            DependencyProperty.Register("ShapeType", typeof(ShapeType), typeof(DrawingToolMenuButton),
            new UIPropertyMetadata(ShapeType.None));

        /// <summary>
        /// ShapeTypeプロパティの取得・設定
        /// </summary>
        public ShapeType ShapeType
        {
            // Returns ShapeType.None when unset; together with DrawingTool it fills the third and
            // fourth entries of the command parameter collection.
            get { return (ShapeType)GetValue(ShapeTypeProperty); }
            set { SetValue(ShapeTypeProperty, value); }
        }
        #endregion

        #region IsFixedShapeプロパティの定義
        /// <summary>
        /// IsFixedShapeプロパティの定義
        /// </summary>
        public static readonly DependencyProperty IsFixedShapeProperty =
            DependencyProperty.Register("IsFixedShape", typeof(bool), typeof(DrawingToolMenuButton),
            new UIPropertyMetadata(false));

        /// <summary>
        /// IsFixedShapeプロパティの取得・設定
        /// </summary>
        public bool IsFixedShape
        {
            // Defaults to false and is sent as the fifth command parameter entry.
            get { return (bool)GetValue(IsFixedShapeProperty); }
            set { SetValue(IsFixedShapeProperty, value); }
        }
        #endregion

        #region IconImageプロパティの定義
        /// <summary>
        /// IconImageプロパティの定義
        /// </summary>
        public static readonly DependencyProperty IconImageProperty =
            DependencyProperty.Register("IconImage", typeof(ImageSource), typeof(DrawingToolMenuButton),
            new UIPropertyMetadata(null));

        /// <summary>
        /// IconImageプロパティの取得・設定
        /// </summary>
        public ImageSource IconImage
        {
            // Null unless assigned; this image and DisableIconImage are not included in the
            // command parameters built below.
            get { return (ImageSource)GetValue(IconImageProperty); }
            set { SetValue(IconImageProperty, value); }
        }
        #endregion

        #region DisableIconImageプロパティの定義
        /// <summary>
        /// DisableIconImageプロパティの定義
        /// </summary>
        public static readonly DependencyProperty DisableIconImageProperty =
            DependencyProperty.Register("DisableIconImage", typeof(ImageSource), typeof(DrawingToolMenuButton),
            new UIPropertyMetadata(null));

        /// <summary>
        /// DisableIconImageプロパティの取得・設定
        /// </summary>
        public ImageSource DisableIconImage
        {
            get { return (ImageSource)GetValue(DisableIconImageProperty); }
            set { SetValue(DisableIconImageProperty, value); }
        }
        #endregion

        #region UsePenPressureプロパティの定義
        /// <summary>
        /// UsePenPressureプロパティの定義
        /// </summary>
        public static readonly DependencyProperty UsePenPressureProperty =
            DependencyProperty.Register("UsePenPressure", typeof(bool), typeof(DrawingToolMenuButton),
            new UIPropertyMetadata(false));

        /// <summary>
        /// UsePenPressureプロパティの取得・設定
        /// </summary>
        public bool UsePenPressure
        {
            // Defaults to false and is sent as the seventh command parameter entry.
            get { return (bool)GetValue(UsePenPressureProperty); }
            set { SetValue(UsePenPressureProperty, value); }
        }
        #endregion

        #region MenuButtonSizeプロパティの定義
        /// <summary>
        /// MenuButtonSizeプロパティの定義
        /// </summary>
        public static readonly DependencyProperty MenuButtonSizeProperty =
            DependencyProperty.Register("MenuButtonSize", typeof(MenuButtonSizeType), typeof(DrawingToolMenuButton),
            new UIPropertyMetadata(MenuButtonSizeType.None));

        /// <summary>
        /// MenuButtonSizeプロパティの取得・設定
        /// </summary>
        public MenuButtonSizeType MenuButtonSize
        {
            // Defaults to MenuButtonSizeType.None and is not included in the command parameters.
            get { return (MenuButtonSizeType)GetValue(MenuButtonSizeProperty); }
            set { SetValue(MenuButtonSizeProperty, value); }
        }
        #endregion

        #region UseTipStyleプロパティの定義
        /// <summary>
        /// UseTipStyleプロパティの定義
        /// </summary>
        public static readonly DependencyProperty UseTipStyleProperty =
            DependencyProperty.Register("UseTipStyle", typeof(bool), typeof(DrawingToolMenuButton),
            new UIPropertyMetadata(false));

        /// <summary>
        /// UseTipStyleプロパティの取得・設定
        /// </summary>
        public bool UseTipStyle
        {
            // Defaults to false and is sent as the eighth and last command parameter entry.
            get { return (bool)GetValue(UseTipStyleProperty); }
            set { SetValue(UseTipStyleProperty, value); }
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DrawingToolMenuButton()
        {
            // Loads the associated XAML, which must happen before any named parts of the control
            // are used.
            InitializeComponent();
        }
        #endregion

        #region 他のメニューボタンで利用するコマンドパラメータの生成
        /// <summary>
        /// 他のメニューボタンで利用するコマンドパラメータの生成
        /// </summary>
        /// <param name="penId">ペンID</param>
        /// <param name="position">描画メニューの位置</param>
        /// <returns>生成されたコマンドパラメータ</returns>
        protected override object CreateCommandParameter(PenID penId, Model.Settings.DrawingMenuPosition position)
        {
            // A fresh collection is built on each call. Entries are positional, so their order is
            // the contract with whatever reads them: pen ID, position, tool, shape type, fixed
            // flag, literal false, pressure, tip style. Inserting or reordering an entry shifts
            // every later index.
            var parameters = new CommandParameterCollection();
            parameters.Add(penId);
            parameters.Add(position);
            parameters.Add(DrawingTool);
            parameters.Add(ShapeType);
            parameters.Add(IsFixedShape);
            // A constant false fills the sixth slot regardless of this button's properties, which
            // keeps UsePenPressure and UseTipStyle at the seventh and eighth positions.
            parameters.Add(false);
            parameters.Add(UsePenPressure);
            parameters.Add(UseTipStyle);
            return parameters;
        }
        #endregion
    }
}
