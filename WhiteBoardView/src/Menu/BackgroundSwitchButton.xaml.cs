/*
 * A menu button that picks a page background, either a palette color or a numbered background
 * template, and reports that choice as a command parameter. Color and TemplateID are dependency
 * properties. When either one changes, its callback recomputes InnerBorderThickness from the pair,
 * so the frame disappears only for a transparent color with template 0. MasterBgColor and
 * MasterBgTemplateNumber carry the top-menu state. CreateCommandParameter compares that state with
 * the button's own pair to decide whether the color slot is sent as null or as the button's color.
 */
namespace WhiteBoard.View.Menu
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using View = WpfApplicationFramework.View;
    using WhiteBoard.Model.Settings;
    using WhiteBoard.Model.Service.Input;

    /// <summary>
    /// BackgroundSwitchButton.xaml の相互作用ロジック
    /// </summary>
    internal partial class BackgroundSwitchButton : MenuButtonBase
    {
        #region 依存関係プロパティ

        /// <summary>
        /// Defaults to black, so a new button keeps the 2.0 border that InnerBorderThickness
        /// defaults to until a change callback runs.
        /// </summary>
        public static readonly DependencyProperty ColorProperty
            = DependencyProperty.Register("Color", typeof(Color), typeof(BackgroundSwitchButton),
            new UIPropertyMetadata(Colors.Black, new PropertyChangedCallback(ColorPropertyChanged)));

        public static readonly DependencyProperty TemplateIDProperty
            = DependencyProperty.Register("TemplateID", typeof(int), typeof(BackgroundSwitchButton), 
            new UIPropertyMetadata(0, new PropertyChangedCallback(TemplateIDPropertyChanged))); 

        public static readonly DependencyProperty InnerBorderThicknessProperty
            = DependencyProperty.Register("InnerBorderThickness", typeof(Double), typeof(BackgroundSwitchButton),
            new UIPropertyMetadata(2.0, null));

        /// <summary>
        /// Defaults to transparent, which differs from the ARGB (1,0,0,0) value tested in
        /// CreateCommandParameter, so by default the else branch there applies.
        /// </summary>
        public static readonly DependencyProperty MasterBgColorProperty
            = DependencyProperty.Register("MasterBgColor", typeof(Color), typeof(BackgroundSwitchButton),
            new UIPropertyMetadata(Colors.Transparent));

        public static readonly DependencyProperty MasterBgTemplateNumberProperty
            = DependencyProperty.Register("MasterBgTemplateNumber", typeof(Int32), typeof(BackgroundSwitchButton),
            new UIPropertyMetadata(0));

        #endregion 依存関係プロパティ


        #region コンストラクタ

        public BackgroundSwitchButton()
            : base()
        {
            InitializeComponent();
            // The tooltip delay is read from the application settings once, at construction, so
            // later settings changes do not reach an existing button.
            ToolTipInterval = Properties.Settings.Default.ColorButtonTooltipInterval;
        }

        #endregion コンストラクタ


        #region パブリック プロパティ

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// PMCのパレットカラーを指定する場合は、TemplateIDの値を0にしてください。
        /// </summary>
        public int TemplateID
        {
            get { return (int)GetValue(TemplateIDProperty); }
            set { SetValue(TemplateIDProperty, value); }
        }

        /// <summary>
        /// このボタンを囲む枠線の太さを指定します。
        /// </summary>
        public double InnerBorderThickness
        {
            get { return (double)GetValue(InnerBorderThicknessProperty); }
            set { SetValue(InnerBorderThicknessProperty, value); }
        }
   
        /// <summary>
        /// 背景切り替えのトップメニュー(背景色/背景テンプレート)になっているカラーパレットの色を取得します。
        /// </summary>
        public Color MasterBgColor
        {
            get { return (Color)GetValue(MasterBgColorProperty); }
            set { SetValue(MasterBgColorProperty, value); }
        }

        /// <summary>
        /// 背景切り替えのトップメニュー(背景色/背景テンプレート)になっている背景テンプレート番号を取得します。
        /// </summary>
        public int MasterBgTemplateNumber
        {
            get { return (int)GetValue(MasterBgTemplateNumberProperty); }
            set { SetValue(MasterBgTemplateNumberProperty, value); }
        }

        #endregion パブリック プロパティ


        #region オーバーライド

        /// <summary>
        /// Builds four elements: pen, menu position, color slot and template ID. When the top menu
        /// holds ARGB (1,0,0,0) with template 0, only a transparent button with template 0 sets the
        /// flag. In any other top-menu state, a non-transparent color or a non-zero template sets
        /// it. Example: top menu transparent/0 with a red button at template 0 takes the else
        /// branch, so the flag is true, the color slot is null and 0 is sent.
        /// </summary>
        protected override object CreateCommandParameter(PenID penId, DrawingMenuPosition position)
        {
            // ボタンのクリック以外では共通で使用する為に、メインメニューの背景色と背景テンプレートの設定状態をチェック
            bool bIsMainMenuOnBg = false;
            if ((MasterBgColor == Color.FromArgb(1, 0, 0, 0)) && (MasterBgTemplateNumber == 0))
            {
                if ((Color == Colors.Transparent) && (TemplateID == 0))
                {
                    bIsMainMenuOnBg = true;
                }
            }
            else
            {
                if ((Color != Colors.Transparent) || (TemplateID != 0))
                {
                    bIsMainMenuOnBg = true;
                }
            }

            if (bIsMainMenuOnBg)
            {
                // 背景品色または背景テンプレートが指定されている場合はテンプレートNo.を送信
                View.CommandParameterCollection commandParameter = new View.CommandParameterCollection();
                commandParameter.Add(penId);
                commandParameter.Add(position);
                commandParameter.Add(null); // 背景色 は 指定したくない
                commandParameter.Add(TemplateID); // 背景テンプレートは指定したい
                return commandParameter;
            }
            else
            {
                // 背景品色およびテンプレートが未指定の場合は、背景色情報を送信する（一つ前の表示に戻す）
                View.CommandParameterCollection commandParameter = new View.CommandParameterCollection();
                commandParameter.Add(penId);
                commandParameter.Add(position);
                // With the flag false the actual color is sent, so receivers tell the two cases
                // apart by whether the third element is null.
                commandParameter.Add(Color);
                commandParameter.Add(TemplateID);
                return commandParameter;
            }
        }

        #endregion オーバーライド


        #region プライベート メソッド

        private static void ColorPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            BackgroundSwitchButton button = sender as BackgroundSwitchButton;
            int templateId = button.TemplateID;
            // New color plus current TemplateID: setting Transparent while TemplateID is 2 keeps
            // 2.0.
            Double bThickness = (templateId == 0) &&
                ((Color)e.NewValue == Colors.Transparent) ? 0.0 : 2.0;
            button.InnerBorderThickness = bThickness;
        }

        private static void TemplateIDPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            BackgroundSwitchButton button = sender as BackgroundSwitchButton;
            Color paletteColor = button.Color;

            // Mirrors the color callback: TemplateID going from 3 to 0 gives 0.0 with a
            // transparent color and 2.0 with black.
            Double bThickness = (paletteColor == Colors.Transparent) &&
                ((int)e.NewValue == 0) ? 0.0 : 2.0;
            button.InnerBorderThickness = bThickness;
        }

        #endregion プライベート メソッド
    }
}
