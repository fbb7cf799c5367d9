/*
 * Backs a text property dialog: the constructor builds the font family, font size and font color
 * lists, and the dialog then tracks one selected index per list plus three style flags. Each list
 * has an index property and a value property; the value setters search for the value and write the
 * index. Each index or flag setter that changes state raises notifications for itself and for the
 * value derived from it, then calls UpdateDisplayText. That method sends a TextBoxUpdateMessage
 * with the current font so a preview can be redrawn, with the size scaled by Magnification. A
 * command copies the current choices into the user's character-recognition default font settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Service.Application;
using WpfApplicationFramework.View;
using WhiteBoard.Model.Application;
using WhiteBoard.Model.Settings;

using Color		= System.Windows.Media.Color;
using FontFamily	= System.Drawing.FontFamily;
using FontStyle	= System.Drawing.FontStyle;
using Resources = WhiteBoard.View.Resource.String.Menu.ToolTip.BgdSelect;

namespace	WhiteBoard.View.Dialog
{
	//======================================================================
	#region	ViewModel
	[ViewModel( "WhiteBoard.View.Dialog.TextEditDialogViewModel" )]
	internal class TextPropertyDialogViewModel : ViewModelBase
	{
		//==================================================================
		#region	定数
		public	const	string				NAME = "WhiteBoard.View.Dialog.TextEditDialogViewModel";
		#endregion

		//==================================================================
		#region	変数
		private readonly ObservableCollection<FontFamily>		_fontFamilies = new ObservableCollection<FontFamily>();
		/// <summary>
		/// Pairs of color and display name, assigned once in the constructor from one of two
		/// palettes chosen by the CUD setting; the position of each pair is what
		/// SelectedFontColorIndex refers to.
		/// </summary>
		private readonly ObservableCollection<KeyValuePair<Color, string>>	_fontColors;

		/// <summary>
		/// -1 means nothing is selected; the constructor moves it to 0 whenever at least one font
		/// was found.
		/// </summary>
		private int				_selectedFontFamilyIndex = -1;
		/// <summary>
		/// Kept in ascending order: the constructor adds sorted values, and the SelectedFontSize
		/// setter inserts new values at their sorted position.
		/// </summary>
		private readonly ObservableCollection<double>			_fontSizes = new ObservableCollection<double>();
		private int				_selectedFontSizeIndex = -1;
		/// <summary>
		/// Starts at 0, the first entry of whichever palette is built, which is black in both
		/// palettes.
		/// </summary>
		private int				_selectedFontColorIndex;
		private bool			_isBoldFont;
		private bool			_isItalicFont;
		private bool			_isUnderlineFont;
		/// <summary>
		/// Multiplier applied only to the size sent in the preview message; the stored size and the
		/// saved default are never scaled.
		/// </summary>
		private double			_magnification = 1.0D;
		#endregion

		//==================================================================
		#region	メンバ
		//==================================================================
		public TextPropertyDialogViewModel()
		{
			//フォントファミリー
			ApplicationModel				appModel = AppService.GetModel<ApplicationModel>( "WhiteBoard.Model.ApplicationModel" );
			// Null stands for a failed read and keeps the loop below running.
			IList<System.Drawing.FontFamily>	fontFamilies = null;

			//コンストラクタはUIスレッドで呼び出される
			//UIスレッドでフォント一覧を取得しようとすると稀に失敗することがあるので
			//成功するまでリトライする
			do
			{
				// The loop has no delay and no attempt limit, so the constructor does not return
				// until InstalledFonts yields a non-null list.
				fontFamilies = appModel.InstalledFonts;
			}
			while( fontFamilies == null );

			// Replaces the empty collection from the field initializer with one holding the
			// fetched fonts in their original order.
			_fontFamilies = new ObservableCollection<FontFamily>( fontFamilies );

			//フォントリストが空でないなら先頭を選択状態に
			if( _fontFamilies.Count > 0 )
			{
				_selectedFontFamilyIndex = 0;
			}

			//選択可能なフォントサイズのリストに値を設定
			List<int> fontSizes = new List<int>( WhiteBoard.Model.Settings.SettingModel.AppProperties.CharRecognition.FontSizeList );
			// Sorting the copy leaves the configured list untouched and makes index 0 the smallest
			// size, e.g. configured {20, 10, 12} becomes {10, 12, 20}.
			fontSizes.Sort();

			foreach( int	fs in fontSizes )
			{
				// Each int size is widened to double so later values with one decimal place, such
				// as 10.5, can sit in the same list.
				_fontSizes.Add( fs );
			}

			if( _fontSizes.Count > 0 )
			{
				_selectedFontSizeIndex = 0;
			}

			//フォント色
			if( SettingModel.UserProperties.Current.IsCudEnabled )
			{
				// Eight colors given as explicit ARGB values, each paired with its localized name.
				_fontColors = new System.Collections.ObjectModel.ObservableCollection<KeyValuePair<Color, string>>
				(
					new KeyValuePair<Color, string>[]
					{
						  new KeyValuePair<Color, string>( Color.FromArgb( 0xff, 0x00, 0x00, 0x00 ), Resources.Black     )
						, new KeyValuePair<Color, string>( Color.FromArgb( 0xff, 0xff, 0xff, 0xff ), Resources.White     )
						, new KeyValuePair<Color, string>( Color.FromArgb( 0xff, 0xff, 0x50, 0x00 ), Resources.Red       )
						, new KeyValuePair<Color, string>( Color.FromArgb( 0xff, 0xff, 0xeb, 0x00 ), Resources.Yellow    )
						, new KeyValuePair<Color, string>( Color.FromArgb( 0xff, 0x00, 0xa2, 0x83 ), Resources.Green     )
						, new KeyValuePair<Color, string>( Color.FromArgb( 0xff, 0x00, 0x00, 0xff ), Resources.Blue      )
						, new KeyValuePair<Color, string>( Color.FromArgb( 0xff, 0x00, 0xad, 0xff ), Resources.SkyBlue   )
						, new KeyValuePair<Color, string>( Color.FromArgb( 0xff, 0x73, 0x00, 0xb0 ), Resources.Purple    )
					}
				);
			}
			else
			{
				// Seventeen WPF named colors, each paired with its localized name.
				_fontColors = new System.Collections.ObjectModel.ObservableCollection<KeyValuePair<Color, string>>
				(
					new KeyValuePair<Color, string>[]
					{
						 new KeyValuePair<Color, string>( Colors.Black            , Resources.Black      )
						,new KeyValuePair<Color, string>( Colors.Yellow           , Resources.Yellow     )
						,new KeyValuePair<Color, string>( Colors.Lime             , Resources.Lime       )
						,new KeyValuePair<Color, string>( Colors.Aqua             , Resources.Aqua       )
						,new KeyValuePair<Color, string>( Colors.Fuchsia          , Resources.Fuchsia    )
						,new KeyValuePair<Color, string>( Colors.Maroon           , Resources.Maroon     )
						,new KeyValuePair<Color, string>( Colors.Olive            , Resources.Olive      )
						,new KeyValuePair<Color, string>( Colors.Green            , Resources.Green      )
						,new KeyValuePair<Color, string>( Colors.Red              , Resources.Red        )
						,new KeyValuePair<Color, string>( Colors.Blue             , Resources.Blue       )
						,new KeyValuePair<Color, string>( Colors.White            , Resources.White      )
						,new KeyValuePair<Color, string>( Colors.Teal             , Resources.Teal       )
						,new KeyValuePair<Color, string>( Colors.Navy             , Resources.Navy       )
						,new KeyValuePair<Color, string>( Colors.Purple           , Resources.Purple     )
						,new KeyValuePair<Color, string>( Colors.Gray             , Resources.Gray       )
						,new KeyValuePair<Color, string>( Colors.Silver           , Resources.Silver     )
						,new KeyValuePair<Color, string>( Colors.Orange           , Resources.Orange     )
					}
				);
			}
		}
		#endregion
		//==================================================================
		#region	プロパティ

		//フォントファミリー＆フォントファミリーサイズ
		//==================================================================
		[ViewModelProperty( "FontFamilies" )]
		public IList<System.Drawing.FontFamily>	FontFamilies
		{
			// Returns the live collection, so the font list and the selected index always refer to
			// the same items.
			get{ return _fontFamilies; }
		}

		//==================================================================
		[ViewModelProperty( "SelectedFontFamilyIndex" )]
		public int	SelectedFontFamilyIndex
		{
			get{ return _selectedFontFamilyIndex; }
			set
			{
				// The equality guard stops repeated notifications and preview messages when a
				// binding writes back the same index.
				if( _selectedFontFamilyIndex != value )
				{
					_selectedFontFamilyIndex = value;
					RaisePropertyChanged( () => this.SelectedFontFamilyIndex );
					// The name is derived from the index, so bindings to it must be told to
					// refresh as well.
					RaisePropertyChanged( () => this.SelectedFontFamilyName );
					UpdateDisplayText();
				}
			}
		}

		//==================================================================
		[ViewModelProperty( "SelectedFontFamilyName" )]
		public string	SelectedFontFamilyName
		{
			get
			{
				// Keeps the low 10 bits of the configured locale ID, e.g. 0x0411 becomes 0x011,
				// and passes the result as the language for the localized family name.
				int locale = SettingModel.AppProperties.General.AppLocaleID & 0x3FF;
				// Needs a valid index; with an empty font list the index stays -1 and the indexer
				// throws.
				return _fontFamilies[_selectedFontFamilyIndex].GetName( locale );
			}
			set
			{
				int	locale = SettingModel.AppProperties.General.AppLocaleID & 0x3FF;
				int	newIndex = -1;

				// Case-insensitive linear search over localized names; the first match wins if two
				// families share a name.
				for( int i = 0; i < _fontFamilies.Count; i++ )
				{
					if( string.Compare( _fontFamilies[i].GetName(locale), value, true ) == 0 )
					{
						newIndex = i;
						break;
					}
				}

				// An unknown name selects the first font instead of keeping the current selection.
				if( newIndex < 0 )
				{
					newIndex = 0;
				}

				// Routes through the index setter, so notifications and the preview update happen
				// only if the index actually changes.
				SelectedFontFamilyIndex = newIndex;
			}
		}

		//==================================================================
		[ViewModelProperty( "FontSizes" )]
		public IList<double>	FontSizes
		{
			// Returns the live collection, which the SelectedFontSize setter may extend with new
			// values.
			get{ return _fontSizes; }
		}

		//==================================================================
		[ViewModelProperty( "SelectedFontSizeIndex" )]
		public int	SelectedFontSizeIndex
		{
			get{ return _selectedFontSizeIndex; }
			set
			{
				if( _selectedFontSizeIndex != value )
				{
					_selectedFontSizeIndex = value;
					RaisePropertyChanged( () => this.SelectedFontSizeIndex );
					RaisePropertyChanged( () => this.SelectedFontSize );
					UpdateDisplayText();
				}
			}
		}

		//==================================================================
		[ViewModelProperty( "SelectedFontSize" )]
		public double	SelectedFontSize
		{
			// Needs a valid index; with an empty size list the index stays -1 and the indexer
			// throws.
			get{ return _fontSizes[_selectedFontSizeIndex]; }
			set
			{
				// Floors to one decimal place, e.g. 12.37 becomes 12.3.
				double	dispValue = Math.Floor( value * 10.0D ) / 10.0D;
				int	minSize = 8;

				// The lower bound is the smallest configured size, or 8 if none are configured;
				// e.g. configured {10, 12, 20} and input 7.5 gives 10.
				List<int>	cfgSizeList = new List<int>( SettingModel.AppProperties.CharRecognition.FontSizeList );
				if( cfgSizeList.Count > 0 )
				{
					cfgSizeList.Sort();
					minSize = cfgSizeList[0];
				}
				dispValue = Math.Max( dispValue, minSize );

				// Walks the ascending list: an equal entry is selected as is, and the first larger
				// entry marks the insertion point that keeps the order; e.g. {10, 12, 20} with
				// 14.5 becomes {10, 12, 14.5, 20} with index 2 selected.
				for( int i = 0; i < _fontSizes.Count; i++ )
				{
					if( dispValue == _fontSizes[i] )
					{
						SelectedFontSizeIndex = i;
						return;
					}
					else if( dispValue < _fontSizes[i] )
					{
						_fontSizes.Insert( i, dispValue );
						SelectedFontSizeIndex = i;
						return;
					}
				}

				// Reached when the value exceeds every entry or the list is empty, so it is
				// appended and becomes the selection.
				_fontSizes.Add( dispValue );
				SelectedFontSizeIndex = _fontSizes.Count - 1;
			}
		}
		//==================================================================
		[ViewModelProperty( "FontColors" )]
		public IList<KeyValuePair<Color, string>>	FontColors
		{
			// Returns the palette chosen in the constructor, whose order matches
			// SelectedFontColorIndex.
			get{ return _fontColors; }
		}

		//==================================================================
		[ViewModelProperty( "SelectedFontColorIndex" )]
		public int	SelectedFontColorIndex
		{
			get{ return _selectedFontColorIndex; }
			set
			{
				if( _selectedFontColorIndex != value )
				{
					_selectedFontColorIndex = value;
					RaisePropertyChanged( () => this.SelectedFontColorIndex );
					RaisePropertyChanged( () => this.SelectedFontColor );
					UpdateDisplayText();
				}
			}
		}

		//==================================================================
		[ViewModelProperty( "SelectedFontColor" )]
		public Color	SelectedFontColor
		{
			// Returns only the color half of the selected pair; the display name is for the list.
			get{ return _fontColors[_selectedFontColorIndex].Key; }
			set
			{
				// Defaults to 0, so a color missing from the palette selects the first entry.
				int	colorIndex = 0;

				for( int	i = 0; i < _fontColors.Count; i++ )
				{
					// Needs an exact color match, so a near shade of a palette color still falls
					// back to the first entry.
					if( _fontColors[i].Key == value )
					{
						colorIndex = i;
						break;
					}
				}

				// Routes through the index setter, so nothing is raised when the resolved index
				// equals the current one.
				SelectedFontColorIndex = colorIndex;
			}
		}

		//==================================================================
		[ViewModelProperty( "IsBoldFont" )]
		public bool	IsBoldFont
		{
			get{ return _isBoldFont; }
			set
			{
				if( _isBoldFont != value )
				{
					_isBoldFont = value;
					RaisePropertyChanged( () => this.IsBoldFont );
					// FontStyle is built from the three flags, so it is refreshed after any flag
					// changes.
					RaisePropertyChanged( () => this.FontStyle );
					UpdateDisplayText();
				}
			}
		}

		//==================================================================
		[ViewModelProperty( "IsItalicFont" )]
		public bool	IsItalicFont
		{
			get{ return _isItalicFont; }
			set
			{
				if( _isItalicFont != value )
				{
					_isItalicFont = value;
					RaisePropertyChanged( () => this.IsItalicFont );
					RaisePropertyChanged( () => this.FontStyle );
					UpdateDisplayText();
				}
			}
		}

		//==================================================================
		[ViewModelProperty( "IsUnderlineFont" )]
		public bool	IsUnderlineFont
		{
			get{ return _isUnderlineFont; }
			set
			{
				if( _isUnderlineFont != value )
				{
					_isUnderlineFont = value;
					RaisePropertyChanged( () => this.IsUnderlineFont );
					RaisePropertyChanged( () => this.FontStyle );
					UpdateDisplayText();
				}
			}
		}

		//==================================================================
		[ViewModelProperty( "FontStyle" )]
		public FontStyle	FontStyle
		{
			get
			{
				// Starts from Regular, which is zero, and ORs in one bit per set flag, e.g. bold
				// plus underline gives Bold | Underline.
				FontStyle	style = FontStyle.Regular;

				if( IsBoldFont )        style |= FontStyle.Bold;
				if( IsItalicFont )      style |= FontStyle.Italic;
				if( IsUnderlineFont )   style |= FontStyle.Underline;

				return style;
			}
			set
			{
				// Splits the value into the three flag setters, so each flag that changes raises
				// its own notifications and preview update; bits other than these three are
				// dropped.
				IsBoldFont      = ( value & FontStyle.Bold ) != 0;
				IsItalicFont    = ( value & FontStyle.Italic ) != 0;
				IsUnderlineFont = ( value & FontStyle.Underline ) != 0;
			}
		}

		//==================================================================
		[ViewModelProperty( "Magnification" )]
		public double	Magnification
		{
			get{ return _magnification; }
			set
			{
				// Changing magnification raises only its own notification; the preview picks up
				// the new factor on the next call to UpdateDisplayText.
				if( _magnification != value )
				{
					_magnification = value;
					RaisePropertyChanged( () => this.Magnification );
				}
			}
		}
		#endregion
		//==================================================================
		#region	コマンド
		//==================================================================
		//現在のフォント設定を既定値に反映
		//==================================================================
		[ViewModelProperty( "TextPropertyApplyToSettings" )]
		public ICommand		TextPropertyApplyToSettings
		{
			get
			{
				// The getter builds a new command each time it is read; running it writes the
				// selection as it is at that moment.
				return new DelegateCommand
				(
					() =>
					{
						//現在選択しているフォントの設定を反映
						SettingModel.UserProperties.CharRecognition.DefaultFontFamilyName	= SelectedFontFamilyName;
						// The cast drops the fraction, so a selected 12.5 is saved as 12.
						SettingModel.UserProperties.CharRecognition.DefaultFontSize			= (int)SelectedFontSize;
						// Reading the selected values needs valid indexes in all three lists.
						SettingModel.UserProperties.CharRecognition.DefaultFontColor		= SelectedFontColor;
						SettingModel.UserProperties.CharRecognition.DefaultFontStyle		= FontStyle;
					}
				);
			}
		}
		#endregion
		//==================================================================
		#region	メソッド
		//==================================================================
		//テキストボックスの更新
		//==================================================================
		private void	UpdateDisplayText()
		{
			// Any exception while building or sending the message is swallowed, e.g. an index of
			// -1 when a list is empty, so setters never fail because of the preview.
			try
			{
				// The preview size is scaled, e.g. size 12 at magnification 1.5 is sent as 18.
				Messenger.Raise( new TextBoxUpdateMessage() { FontFamilyName	= SelectedFontFamilyName,
															  FontSize			= SelectedFontSize * Magnification,
															  FontColor			= SelectedFontColor,
															  IsBoldFont		= IsBoldFont,
															  IsItalicFont		= IsItalicFont,
															  IsUnderlineFont	= IsUnderlineFont } );
			}
			catch
			{}
		}
		#endregion
	}
	#endregion
	//======================================================================
}
