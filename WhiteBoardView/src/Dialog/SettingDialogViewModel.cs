/*
 * Backs the settings dialog. It copies stored user and application settings into bindable fields,
 * lets the dialog edit them, and writes them back when the user applies or confirms. The
 * constructor first fills every choice list: pen button actions, languages, fonts, sizes, colours,
 * movie formats and qualities. Only then does it call UpdateData(false), because loading turns
 * stored values into indices within those lists. ApplyCommand runs UpdateData(true), saves the
 * SettingModel and raises SettingApplied; OKCommand may first ask for a restart confirmation and
 * then closes the window. Folder selection, the pairing tool and the gesture and palm eraser
 * device checks reach the user through Messenger messages and the system through process, drive
 * and HID queries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Utility;
using WpfApplicationFramework;
using WpfApplicationFramework.Messaging;
using WpfApplicationFramework.Messaging.Message.IO;
using WpfApplicationFramework.Service.Application;
using WpfApplicationFramework.View;
using WhiteBoard.Model;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Application;
using WhiteBoard.View.Messaging;
using FontStyle = System.Drawing.FontStyle;
using WhiteBoard.Model.Service;

namespace WhiteBoard.View.Dialog
{
    /// <summary>
    /// Registered under NAME. When the parent is a MainWindowViewModel, it supplies the recorder
    /// state used at construction and the pen, messenger and pairing tool members used by
    /// LaunchPairingToolCommand.
    /// </summary>
    [ViewModel(NAME)]
    class SettingDialogViewModel : ViewModelBase
    {
        public const string NAME = "WhiteBoard.View.Dialog.SettingDialogViewModel";

        /// <summary>
        /// Passes a null parent, so the recorder-panel flag keeps its default of false.
        /// </summary>
        public SettingDialogViewModel() : this(null)
        {
        }

        public SettingDialogViewModel(IViewModel parent) : base(parent)
        {
            // The cast yields null for a parent of any other type; only the recorder check below
            // uses this local.
            MainWindowViewModel mainWindowVM = parent as MainWindowViewModel;

            // None is always the first entry of both pen button lists, so index 0 means no
            // extension and is the fallback whenever a stored extension is not offered.
            PenButton2Extensions.Add(PenButtonExtensionType.None);
            PenButton3Extensions.Add(PenButtonExtensionType.None);

            // The page and zoom actions are offered only on Windows 7 or later without the PSN
            // driver. Otherwise each list holds just None, so a stored PageDown, for example,
            // loads as None and is saved back as None.
            if(OperatingSystemExtensions.IsWindows7orLater(Environment.OSVersion) && !SettingModel.AppProperties.General.IsPSNDriverInstalled) {
                PenButton2Extensions.Add(PenButtonExtensionType.PageDown);
                PenButton2Extensions.Add(PenButtonExtensionType.ZoomIn);
                PenButton3Extensions.Add(PenButtonExtensionType.PageUp);
                PenButton3Extensions.Add(PenButtonExtensionType.ZoomOut);
            }

            // Holds locale IDs from the application's recognition language list; the stored
            // language is later matched to one entry by the low 10 bits of its ID.
            _languages = new ObservableCollection<int>(SettingModel.AppProperties.CharRecognition.LanguageList);

            // Polls the application model until its font list is non-null, because the saved
            // default family is matched by name against this list during UpdateData(false).
            var appModel = AppService.GetModel<ApplicationModel>("WhiteBoard.Model.ApplicationModel");
            IList<System.Drawing.FontFamily> installedFonts = null;
            do {
                installedFonts = appModel.InstalledFonts;
            } while(installedFonts == null);

            _fontFamilies = new ObservableCollection<System.Drawing.FontFamily>(installedFonts);
            // Sizes come from the application properties; a stored default size missing from this
            // list falls back to DEFAULT_FONT_SIZE.
            _fontSizes = new ObservableCollection<int>(SettingModel.AppProperties.CharRecognition.FontSizeList);
            // The stored default text colour is matched against this fixed list by exact value; a
            // colour not listed loads as Black, the first entry.
            _fontColors = new ObservableCollection<Color>(new Color[] {
                Colors.Black,
                Colors.Yellow,
                Colors.Lime,
                Colors.Aqua,
                Colors.Fuchsia,
                Colors.Maroon,
                Colors.Olive,
                Colors.Green,
                Colors.Red,
                Colors.Blue,
                Colors.White,
                Colors.Teal,
                Colors.Navy,
                Colors.Purple,
                Colors.Gray,
                Colors.Silver,
                Colors.Orange
            });

            // AVI comes first, so a stored file type not in this list loads as AVI at index 0.
            _movRecFileTypes = new ObservableCollection<MovieFileType>(new MovieFileType[] {
                MovieFileType.AVI,
                MovieFileType.WMV
            });

            // The first entry is default(MovieQuality), which is also what a stored quality not in
            // the list loads as.
            _movRecQualities = new ObservableCollection<MovieQuality>(new MovieQuality[] {
                default(MovieQuality),
                MovieQuality.Standard,
                MovieQuality.Long
            });

            // Recording options can be edited only while the main window's recorder is not
            // running; without a main window parent the panel stays disabled.
            if(mainWindowVM != null) {
                IsEnabledRecPanel = !mainWindowVM.IsRecorderRun;
            }

            // Must run last: it resolves stored values to indices in the collections built above
            // and writes the backing fields directly, raising no change notifications apart from
            // the pen button selections.
            UpdateData(false);
        }

        /// <summary>
        /// Font size chosen when the stored default size is not in FontSizes.
        /// </summary>
        private const int DEFAULT_FONT_SIZE = 20;

        [ViewModelProperty("SelectedTabIndex")]
        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                if(_selectedTabIndex != value) {
                    _selectedTabIndex = value;
                    RaisePropertyChanged(() => SelectedTabIndex);
                }
            }
        }
        /// <summary>
        /// The dialog opens on the tab at index 2 unless a caller sets SelectedTabIndex.
        /// </summary>
        private int _selectedTabIndex = 2;

        [ViewModelProperty("InitialSelectedTabIndex")]
        public int InitialSelectedTabIndex
        {
            get { return _initialSelectedTabIndex; }
            set
            {
                if(_initialSelectedTabIndex != value) {
                    _initialSelectedTabIndex = value;
                    RaisePropertyChanged(() => InitialSelectedTabIndex);
                }
            }
        }
        private int _initialSelectedTabIndex;

        [ViewModelProperty("TabPanelHeight")]
        public double TabPanelHeight
        {
            get { return _tabPanelHeight; }
            set
            {
                if(_tabPanelHeight != value) {
                    _tabPanelHeight = value;
                    RaisePropertyChanged(() => TabPanelHeight);
                }
            }
        }
        private double _tabPanelHeight;

        [ViewModelProperty("IsHidePenTab")]
        public bool IsHidePenTab
        {
            get { return _isHidePenTab; }
            set
            {
                if(_isHidePenTab != value) {
                    _isHidePenTab = value;
                    RaisePropertyChanged(() => IsHidePenTab);
                }
            }
        }
        private bool _isHidePenTab;

        [ViewModelProperty("IsHideGestureTab")]
        public bool IsHideGestureTab
        {
            get { return _isHideGestureTab; }
            set
            {
                if(_isHideGestureTab != value) {
                    _isHideGestureTab = value;
                    RaisePropertyChanged(() => IsHideGestureTab);
                }
            }
        }
        private bool _isHideGestureTab;


        [ViewModelProperty("IsPenExtensionEnabled")]
        public bool IsPenExtensionEnabled
        {
            get { return _isPenExtensionEnabled; }
            set
            {
                if(_isPenExtensionEnabled != value) {
                    _isPenExtensionEnabled = value;
                    RaisePropertyChanged(() => IsPenExtensionEnabled);
                }
            }
        }
        private bool _isPenExtensionEnabled = true;

        [ViewModelProperty("IsMenuDisplayOneSideOnly")]
        public bool IsMenuDisplayOneSideOnly
        {
            get { return _isMenuDisplayOneSideOnly; }
            set
            {
                if(_isMenuDisplayOneSideOnly != value) {
                    _isMenuDisplayOneSideOnly = value;
                    RaisePropertyChanged(() => IsMenuDisplayOneSideOnly);
                }
            }
        }
        private bool _isMenuDisplayOneSideOnly = true;

        [ViewModelProperty("IsMenuDisplaySideChangeable")]
        public bool IsMenuDisplaySideChangeable
        {
            get { return _isMenuDisplaySideChangeable; }
            set
            {
                if(_isMenuDisplaySideChangeable != value) {
                    _isMenuDisplaySideChangeable = value;
                    RaisePropertyChanged(() => IsMenuDisplaySideChangeable);
                }
            }
        }
        private bool _isMenuDisplaySideChangeable = true;


        [ViewModelProperty("DocumentSaveDirectoryPath")]
        public string DocumentSaveDirectoryPath
        {
            get { return _docSaveDirPath; }
            set
            {
                if(_docSaveDirPath != value) {
                    _docSaveDirPath = value;
                    RaisePropertyChanged(() => DocumentSaveDirectoryPath);
                }
            }
        }
        private string _docSaveDirPath;


        [ViewModelProperty("StartupMode")]
        public AppStartupMode StartupMode
        {
            get { return _startupMode; }
            set
            {
                if(_startupMode != value) {
                    _startupMode = value;
                    RaisePropertyChanged(() => StartupMode);
                }
            }
        }
        private AppStartupMode _startupMode;

        [ViewModelProperty("IsStartupModeChangeable")]
        public bool IsStartupModeChangeable
        {
            get { return _isStartupModeChangeable; }
            set
            {
                if(_isStartupModeChangeable != value) {
                    _isStartupModeChangeable = value;
                    RaisePropertyChanged(() => IsStartupModeChangeable);
                }
            }
        }
        /// <summary>
        /// Cleared by UpdateData(false) when the application properties fix the startup mode, which
        /// locks that option in the dialog.
        /// </summary>
        private bool _isStartupModeChangeable = true;


        [ViewModelProperty("MasterBackgroundColor")]
        public Color MasterBackgroundColor
        {
            get { return _masterBgdColor; }
            set
            {
                if(_masterBgdColor != value) {
                    _masterBgdColor = value;
                    RaisePropertyChanged(() => MasterBackgroundColor);
                }
            }
        }
        private Color _masterBgdColor;

        [ViewModelProperty("MasterBackgroundTemplateNumber")]
        public int MasterBackgroundTemplateNumber
        {
            get { return _masterBgdTemplateNum; }
            set
            {
                if(_masterBgdTemplateNum != value) {
                    _masterBgdTemplateNum = value;
                    RaisePropertyChanged(() => MasterBackgroundTemplateNumber);
                }
            }
        }
        private int _masterBgdTemplateNum;

        private readonly ObservableCollection<PenButtonExtensionType> _penBtn2Exts = new ObservableCollection<PenButtonExtensionType>();
        [ViewModelProperty("PenButton2Extensions")]
        public IList<PenButtonExtensionType> PenButton2Extensions
        {
            get { return _penBtn2Exts; }
        }

        [ViewModelProperty("SelectedPenButton2ExtensionIndex")]
        public int SelectedPenButton2ExtensionIndex
        {
            get { return _selPenBtn2ExtIdx; }
            // Raises both the index and the derived SelectedPenButton2Extension, so bindings to
            // either one refresh.
            set
            {
                if(_selPenBtn2ExtIdx != value) {
                    _selPenBtn2ExtIdx = value;
                    RaisePropertyChanged(() => SelectedPenButton2ExtensionIndex);
                    RaisePropertyChanged(() => SelectedPenButton2Extension);
                }
            }
        }
        private int _selPenBtn2ExtIdx;

        [ViewModelProperty("SelectedPenButton2Extension")]
        public PenButtonExtensionType SelectedPenButton2Extension
        {
            get
            {
                // An index outside the list, such as -1 from a cleared selection, reads as None
                // instead of throwing.
                if(_selPenBtn2ExtIdx < 0 || _selPenBtn2ExtIdx >= _penBtn2Exts.Count) {
                    return PenButtonExtensionType.None;
                }
                else {
                    return _penBtn2Exts[_selPenBtn2ExtIdx];
                }
            }
            // Selects by value. The backing index is first reset to 0 (None), then the first
            // matching entry is chosen through the index setter, and a value not in the list
            // leaves None selected. For example, with the list None, PageDown, ZoomIn, setting
            // ZoomIn selects index 2.
            set
            {
                _selPenBtn2ExtIdx = 0;

                for(int i = 0; i < _penBtn2Exts.Count; ++i) {
                    if(_penBtn2Exts[i] == value) {
                        SelectedPenButton2ExtensionIndex = i;
                        break;
                    }
                }
            }
        }

        private readonly ObservableCollection<PenButtonExtensionType> _penBtn3Exts = new ObservableCollection<PenButtonExtensionType>();
        [ViewModelProperty("PenButton3Extensions")]
        public IList<PenButtonExtensionType> PenButton3Extensions
        {
            get { return _penBtn3Exts; }
        }

        [ViewModelProperty("SelectedPenButton3ExtensionIndex")]
        public int SelectedPenButton3ExtensionIndex
        {
            get { return _selPenBtn3ExtIdx; }
            set
            {
                if(_selPenBtn3ExtIdx != value) {
                    _selPenBtn3ExtIdx = value;
                    RaisePropertyChanged(() => SelectedPenButton3ExtensionIndex);
                    RaisePropertyChanged(() => SelectedPenButton3Extension);
                }
            }
        }
        private int _selPenBtn3ExtIdx;

        [ViewModelProperty("SelectedPenButton3Extension")]
        public PenButtonExtensionType SelectedPenButton3Extension
        {
            get
            {
                // Same bounds rule as button 2: an index outside the list reads as None.
                if(_selPenBtn3ExtIdx < 0 || _selPenBtn3ExtIdx >= _penBtn3Exts.Count) {
                    return PenButtonExtensionType.None;
                }
                else {
                    return _penBtn3Exts[_selPenBtn3ExtIdx];
                }
            }
            // Same lookup as button 2 against the button 3 list. With None, PageUp, ZoomOut,
            // setting PageUp selects index 1, and an unlisted value leaves index 0.
            set
            {
                _selPenBtn3ExtIdx = 0;

                for(int i = 0; i < _penBtn3Exts.Count; ++i) {
                    if(_penBtn3Exts[i] == value) {
                        SelectedPenButton3ExtensionIndex = i;
                        break;
                    }
                }
            }
        }


        [ViewModelProperty("IsPenColorSettingEnabled")]
        public bool IsPenColorSettingEnabled
        {
            get { return _isPenColorSettingEnabled; }
            set
            {
                if(_isPenColorSettingEnabled != value) {
                    _isPenColorSettingEnabled = value;
                    RaisePropertyChanged(() => IsPenColorSettingEnabled);
                }
            }
        }
        private bool _isPenColorSettingEnabled;

        [ViewModelProperty("IsSmoothingEnabled")]
        public bool IsSmoothingEnabled
        {
            get { return _isSmoothingEnabled; }
            set
            {
                if(_isSmoothingEnabled != value) {
                    _isSmoothingEnabled = value;
                    RaisePropertyChanged(() => IsSmoothingEnabled);
                }
            }
        }
        private bool _isSmoothingEnabled;

        [ViewModelProperty("IsHideCudMark")]
        public bool IsHideCudMark
        {
            get { return _isHideCudMark; }
            set
            {
                if(_isHideCudMark != value) {
                    _isHideCudMark = value;
                    RaisePropertyChanged(() => IsHideCudMark);
                }
            }
        }
        private bool _isHideCudMark;

        [ViewModelProperty("IsMousePenConnected")]
        public bool IsMousePenConnected
        {
            get { return _isMousePenConnected; }
            set
            {
                if(_isMousePenConnected != value) {
                    _isMousePenConnected = value;
                    RaisePropertyChanged(() => IsMousePenConnected);
                }
            }
        }
        private bool _isMousePenConnected;

        [ViewModelProperty("IsPenPressureEnabled")]
        public bool IsPenPressureEnabled
        {
            get { return _isPenPressureEnabled; }
            set
            {
                if(_isPenPressureEnabled != value) {
                    _isPenPressureEnabled = value;
                    RaisePropertyChanged(() => IsPenPressureEnabled);
                }
            }
        }
        /// <summary>
        /// While true, UpdateData(true) saves the pen pressure and pressure smoothing options;
        /// while false those stored values are left untouched.
        /// </summary>
        private bool _isPenPressureEnabled = true;

        [ViewModelProperty("IsUsingPenPressure")]
        public bool IsUsingPenPressure
        {
            get { return _isUsingPenPressure; }
            set
            {
                if(_isUsingPenPressure != value) {
                    _isUsingPenPressure = value;
                    RaisePropertyChanged(() => IsUsingPenPressure);
                }
            }
        }
        private bool _isUsingPenPressure;

        [ViewModelProperty("IsPressureFactorSmoothingEnabled")]
        public bool IsPressureFactorSmoothingEnabled
        {
            get { return _isPressureFactorSmoothingEnabled; }
            set
            {
                if(_isPressureFactorSmoothingEnabled != value) {
                    _isPressureFactorSmoothingEnabled = value;
                    RaisePropertyChanged(() => IsPressureFactorSmoothingEnabled);
                }
            }
        }
        private bool _isPressureFactorSmoothingEnabled;

        /// <summary>
        /// OKCommand compares this with the CUD setting currently in effect to decide whether a
        /// restart confirmation is needed.
        /// </summary>
        [ViewModelProperty("IsCudChecked")]
        public bool IsCudChecked
        {
            get { return _isCudChecked; }
            set
            {
                if(_isCudChecked != value) {
                    _isCudChecked = value;
                    RaisePropertyChanged(() => IsCudChecked);
                }
            }
        }
        private bool _isCudChecked;

        /// <summary>
        /// Gates saving: UpdateData(true) writes IsCudChecked to the general settings only while
        /// this is true.
        /// </summary>
        [ViewModelProperty("IsCudEnabled")]
        public bool IsCudEnabled
        {
            get { return _isCudEnabled; }
            set
            {
                if(_isCudEnabled != value) {
                    _isCudEnabled = value;
                    RaisePropertyChanged(() => IsCudEnabled);
                }
            }
        }
        private bool _isCudEnabled;

        [ViewModelProperty("IsUIAnimationEnabled")]
        public bool IsUIAnimationEnabled
        {
            get { return _isUIAnimationEnabled; }
            set
            {
                if(_isUIAnimationEnabled != value) {
                    _isUIAnimationEnabled = value;
                    RaisePropertyChanged(() => IsUIAnimationEnabled);
                }
            }
        }
        private bool _isUIAnimationEnabled;
        /// <summary>
        /// Depends only on the OS: false on Windows XP and true otherwise, matching the load step
        /// that forces animation off on XP.
        /// </summary>
        [ViewModelProperty("IsUIAnimationEnabled2")]
        public bool IsUIAnimationEnabled2
        {
            get { return !OperatingSystemExtensions.IsWindowsXP(Environment.OSVersion); }
        }

        [ViewModelProperty("ShowTabletPCInputPanel")]
        public bool ShowTabletPCInputPanel
        {
            get { return _showTabletPCInputPanel; }
            set
            {
                if(_showTabletPCInputPanel != value) {
                    _showTabletPCInputPanel = value;
                    RaisePropertyChanged(() => ShowTabletPCInputPanel);
                }
            }
        }
        private bool _showTabletPCInputPanel;

        /// <summary>
        /// Depends only on the OS: false on Windows XP and true otherwise, matching the load step
        /// that forces the input panel option off on XP.
        /// </summary>
        [ViewModelProperty("IsShowTabletPCInputPanelEnabled")]
        public bool IsShowTabletPCInputPanelEnabled
        {
            get { return !OperatingSystemExtensions.IsWindowsXP(Environment.OSVersion); }
        }

        [ViewModelProperty("IsObjectPartialEraseEnabled")]
        public bool IsObjectPartialEraseEnabled
        {
            get { return _isObjectPartialEraseEnabled; }
            set
            {
                if(_isObjectPartialEraseEnabled != value) {
                    _isObjectPartialEraseEnabled = value;
                    RaisePropertyChanged(() => IsObjectPartialEraseEnabled);
                }
            }
        }
        private bool _isObjectPartialEraseEnabled;


        [ViewModelProperty("IsMenuTabAutoHideEnabled")]
        public bool IsMenuTabAutoHideEnabled
        {
            get { return _isMenuTabAutoHideEnabled; }
            set
            {
                if(_isMenuTabAutoHideEnabled != value) {
                    _isMenuTabAutoHideEnabled = value;
                    RaisePropertyChanged(() => IsMenuTabAutoHideEnabled);
                }
            }
        }
        private bool _isMenuTabAutoHideEnabled;

        /// <summary>
        /// Acts as the availability switch for auto-hide. Turning it off also turns
        /// IsMenuTabAutoHideEnabled off, and while it is off UpdateData neither loads nor saves the
        /// auto-hide setting.
        /// </summary>
        [ViewModelProperty("IsMenuTabAutoHideEnabled2")]
        public bool IsMenuTabAutoHideEnabled2
        {
            get { return _isMenuTabAutoHideEnabled2; }
            set
            {
                if(_isMenuTabAutoHideEnabled2 != value) {
                    _isMenuTabAutoHideEnabled2 = value;
                    RaisePropertyChanged(() => IsMenuTabAutoHideEnabled2);
                    if(_isMenuTabAutoHideEnabled2 == false) {
                        IsMenuTabAutoHideEnabled = false;
                    }
                }
            }
        }
        private bool _isMenuTabAutoHideEnabled2 = true;

        /// <summary>
        /// Holds locale IDs; UpdateData compares them with the stored language by their low 10
        /// bits.
        /// </summary>
        private readonly ObservableCollection<int> _languages = new ObservableCollection<int>();
        [ViewModelProperty("Languages")]
        public IList<int> Languages
        {
            get { return _languages; }
        }

        /// <summary>
        /// -1 means no language is selected; UpdateData(true) then leaves the stored language
        /// unchanged.
        /// </summary>
        [ViewModelProperty("SelectedLanguageIndex")]
        public int SelectedLanguageIndex
        {
            get { return _selectedLanguageIndex; }
            set
            {
                if(_selectedLanguageIndex != value) {
                    _selectedLanguageIndex = value;
                    RaisePropertyChanged(() => SelectedLanguageIndex);
                }
            }
        }
        private int _selectedLanguageIndex;


        /// <summary>
        /// Installed families in the order the application model returned them; the selection index
        /// points into this list.
        /// </summary>
        private readonly ObservableCollection<System.Drawing.FontFamily> _fontFamilies;
        [ViewModelProperty("FontFamilies")]
        public IList<System.Drawing.FontFamily> FontFamilies
        {
            get { return _fontFamilies; }
        }

        /// <summary>
        /// Loading falls back to 0, and saving reads the family at this index, so the value has to
        /// stay within FontFamilies.
        /// </summary>
        [ViewModelProperty("SelectedFontFamilyIndex")]
        public int SelectedFontFamilyIndex
        {
            get { return _selectedFontFamilyIndex; }
            set
            {
                if(_selectedFontFamilyIndex != value) {
                    _selectedFontFamilyIndex = value;
                    RaisePropertyChanged(() => SelectedFontFamilyIndex);
                }
            }
        }
        private int _selectedFontFamilyIndex;


        private readonly ObservableCollection<int> _fontSizes;
        [ViewModelProperty("FontSizes")]
        public IList<int> FontSizes
        {
            get { return _fontSizes; }
        }

        /// <summary>
        /// Saving reads FontSizes at this index, so it has to point into the list; loading uses the
        /// stored size or DEFAULT_FONT_SIZE.
        /// </summary>
        [ViewModelProperty("SelectedFontSizeIndex")]
        public int SelectedFontSizeIndex
        {
            get { return _selectedFontSizeIndex; }
            set
            {
                if(_selectedFontSizeIndex != value) {
                    _selectedFontSizeIndex = value;
                    RaisePropertyChanged(() => SelectedFontSizeIndex);
                }
            }
        }
        private int _selectedFontSizeIndex;


        private readonly ObservableCollection<Color> _fontColors;
        [ViewModelProperty("FontColors")]
        public IList<Color> FontColors
        {
            get { return _fontColors; }
        }

        /// <summary>
        /// Saving reads FontColors at this index; loading falls back to Black's position when the
        /// stored colour is not listed.
        /// </summary>
        [ViewModelProperty("SelectedFontColorIndex")]
        public int SelectedFontColorIndex
        {
            get { return _selectedFontColorIndex; }
            set
            {
                if(_selectedFontColorIndex != value) {
                    _selectedFontColorIndex = value;
                    RaisePropertyChanged(() => SelectedFontColorIndex);
                }
            }
        }
        private int _selectedFontColorIndex;


        [ViewModelProperty("IsBoldFont")]
        public bool IsBoldFont
        {
            get { return _isBoldFont; }
            set
            {
                if(_isBoldFont != value) {
                    _isBoldFont = value;
                    RaisePropertyChanged(() => IsBoldFont);
                }
            }
        }
        private bool _isBoldFont;

        [ViewModelProperty("IsItalicFont")]
        public bool IsItalicFont
        {
            get { return _isItalicFont; }
            set
            {
                if(_isItalicFont != value) {
                    _isItalicFont = value;
                    RaisePropertyChanged(() => IsItalicFont);
                }
            }
        }
        private bool _isItalicFont;

        [ViewModelProperty("IsUnderlineFont")]
        public bool IsUnderlineFont
        {
            get { return _isUnderlineFont; }
            set
            {
                if(_isUnderlineFont != value) {
                    _isUnderlineFont = value;
                    RaisePropertyChanged(() => IsUnderlineFont);
                }
            }
        }
        private bool _isUnderlineFont;

        [ViewModelProperty("IsEnabledRecPanel")]
        public bool IsEnabledRecPanel
        {
            get { return _isEnabledRecPanel; }
            set
            {
                if(_isEnabledRecPanel != value) {
                    _isEnabledRecPanel = value;
                    RaisePropertyChanged(() => IsEnabledRecPanel);
                }
            }
        }
        private bool _isEnabledRecPanel;

        [ViewModelProperty("IsCollapsedRecordMenu")]
        public bool IsCollapsedRecordMenu
        {
            get { return _isCollapsedRecordMenu; }
            set
            {
                if(_isCollapsedRecordMenu != value) {
                    _isCollapsedRecordMenu = value;
                    RaisePropertyChanged(() => IsCollapsedRecordMenu);
                }
            }
        }
        private bool _isCollapsedRecordMenu;


        private readonly ObservableCollection<MovieFileType> _movRecFileTypes = new ObservableCollection<MovieFileType>();
        [ViewModelProperty("MovieFileTypes")]
        public IList<MovieFileType> MovieFileTypes
        {
            get { return _movRecFileTypes; }
        }

        [ViewModelProperty("SelectedMovieFileTypeIndex")]
        public int SelectedMovieFileTypeIndex
        {
            get { return _selectedMovieFileTypeIndex; }
            set
            {
                // Raises the derived SelectedMovieFileType as well, since it has no setter of its
                // own.
                if(_selectedMovieFileTypeIndex != value) {
                    _selectedMovieFileTypeIndex = value;
                    RaisePropertyChanged(() => SelectedMovieFileTypeIndex);
                    RaisePropertyChanged(() => SelectedMovieFileType);
                }
            }
        }
        private int _selectedMovieFileTypeIndex;

        /// <summary>
        /// Reads None for an index outside the list; the selection changes only through
        /// SelectedMovieFileTypeIndex.
        /// </summary>
        [ViewModelProperty("SelectedMovieFileType")]
        public MovieFileType SelectedMovieFileType
        {
            get
            {
                if(0 <= _selectedMovieFileTypeIndex && _selectedMovieFileTypeIndex < _movRecFileTypes.Count) {
                    return _movRecFileTypes[_selectedMovieFileTypeIndex];
                }
                else {
                    return MovieFileType.None;
                }
            }
        }


        private readonly ObservableCollection<MovieQuality> _movRecQualities = new ObservableCollection<MovieQuality>();
        [ViewModelProperty("MovieQualities")]
        public IList<MovieQuality> MovieQualities
        {
            get { return _movRecQualities; }
        }

        [ViewModelProperty("SelectedMovieQualityIndex")]
        public int SelectedMovieQualityIndex
        {
            get { return _selectedMovieQualityIndex; }
            set
            {
                if(_selectedMovieQualityIndex != value) {
                    _selectedMovieQualityIndex = value;
                    RaisePropertyChanged(() => SelectedMovieQualityIndex);
                    RaisePropertyChanged(() => SelectedMovieQuality);
                }
            }
        }
        private int _selectedMovieQualityIndex;

        /// <summary>
        /// Reads MovieQuality.Default for an index outside the list; the selection changes only
        /// through SelectedMovieQualityIndex.
        /// </summary>
        [ViewModelProperty("SelectedMovieQuality")]
        public MovieQuality SelectedMovieQuality
        {
            get
            {
                if(0 <= _selectedMovieQualityIndex && _selectedMovieQualityIndex < _movRecQualities.Count) {
                    return _movRecQualities[_selectedMovieQualityIndex];
                }
                else {
                    return MovieQuality.Default;
                }
            }
        }

        [ViewModelProperty("IsAudioRecording")]
        public bool IsAudioRecording
        {
            get { return _isAudioRecording; }
            set
            {
                if(_isAudioRecording != value) {
                    _isAudioRecording = value;
                    RaisePropertyChanged(() => IsAudioRecording);
                }
            }
        }
        private bool _isAudioRecording;


        [ViewModelProperty("MovieSaveDirectoryPath")]
        public string MovieSaveDirectoryPath
        {
            get { return _movSaveDirPath; }
            set
            {
                if(_movSaveDirPath != value) {
                    _movSaveDirPath = value;
                    RaisePropertyChanged(() => MovieSaveDirectoryPath);
                }
            }
        }
        private string _movSaveDirPath;


        [ViewModelProperty("IsProjectAutoSaveEnabled")]
        public bool IsProjectAutoSaveEnabled
        {
            get { return _isProjectAutoSaveEnabled; }
            set
            {
                if(_isProjectAutoSaveEnabled != value) {
                    _isProjectAutoSaveEnabled = value;
                    RaisePropertyChanged(() => IsProjectAutoSaveEnabled);
                }
            }
        }
        private bool _isProjectAutoSaveEnabled;

        /// <summary>
        /// Loaded from the user settings to derive IsProjectAutoSaveEnabled. On save only the
        /// checkbox counts, mapping to None or PageChange, so any other stored timing becomes
        /// PageChange once saved with auto-save on.
        /// </summary>
        [ViewModelProperty("ProjectAutoSaveTiming")]
        public ProjectAutoSaveTiming ProjectAutoSaveTiming
        {
            get { return _projectAutoSaveTiming; }
            set
            {
                if(_projectAutoSaveTiming != value) {
                    _projectAutoSaveTiming = value;
                    RaisePropertyChanged(() => ProjectAutoSaveTiming);
                }
            }
        }
        private ProjectAutoSaveTiming _projectAutoSaveTiming;

        private ProjectAutoSaveTiming _prevProjectAutoSaveTiming;


        [ViewModelProperty("IsStrokeAutoGroupingEnabled")]
        public bool IsStrokeAutoGroupingEnabled
        {
            get { return _isStrokeAutoGroupingEnabled; }
            set
            {
                if(_isStrokeAutoGroupingEnabled != value) {
                    _isStrokeAutoGroupingEnabled = value;
                    RaisePropertyChanged(() => IsStrokeAutoGroupingEnabled);
                }
            }
        }
        private bool _isStrokeAutoGroupingEnabled;


        [ViewModelProperty("IsRotateGestureEnabled")]
        public bool IsRotateGestureEnabled
        {
            get { return _isRotateGestureEnabled; }
            set
            {
                if(_isRotateGestureEnabled != value) {
                    _isRotateGestureEnabled = value;
                    RaisePropertyChanged(() => IsRotateGestureEnabled);
                }
            }
        }
        private bool _isRotateGestureEnabled;

        /// <summary>
        /// Set by UpdateCanUseGestureProperty. The setter acts only on a change, so the rotate
        /// option is reloaded or cleared only when detected support flips.
        /// </summary>
        [ViewModelProperty("CanUseGesture")]
        public bool CanUseGesture
        {
            get { return _canUseGesture; }
            set
            {
                if(_canUseGesture != value) {
                    _canUseGesture = value;
                    RaisePropertyChanged(() => CanUseGesture);

                    if(_canUseGesture == true) {
                        // true に設定される場合、ジェスチャーがサポートされる環境であることが検出されている。
                        // その際のジェスチャー設定値を反映する。
                        IsRotateGestureEnabled = SettingModel.UserProperties.Gesture.IsRotateEnabled;
                    }
                    else {
                        // false に設定される場合、ジェスチャーがサポートされない環境であることが検出されている。
                        // ジェスチャー処理は無効。
                        IsRotateGestureEnabled = false;
                    }
                }
            }
        }
        private bool _canUseGesture;


        [ViewModelProperty("IsPalmEraserEnabled")]
        public bool IsPalmEraserEnabled
        {
            get { return _isPalmEraserEnabled; }
            set
            {
                if(_isPalmEraserEnabled != value) {
                    _isPalmEraserEnabled = value;
                    RaisePropertyChanged(() => IsPalmEraserEnabled);
                }
            }
        }
        private bool _isPalmEraserEnabled;

        /// <summary>
        /// Set by UpdateCanUsePalmEraserProperty. The setter acts only on a change, so the palm
        /// eraser option is reloaded or cleared only when detected support flips.
        /// </summary>
        [ViewModelProperty("CanUsePalmEraser")]
        public bool CanUsePalmEraser
        {
            get { return _canUsePalmEraser; }
            set
            {
                if(_canUsePalmEraser != value) {
                    _canUsePalmEraser = value;
                    RaisePropertyChanged(() => CanUsePalmEraser);

                    if(_canUsePalmEraser == true) {
                        // true に設定される場合、パームイレーザーがサポートされる環境であることが検出されている。
                        // その際のパームイレーザー設定値を反映する。
                        IsPalmEraserEnabled = SettingModel.UserProperties.Gesture.IsPalmEraserEnabled;
                    }
                    else {
                        // false に設定される場合、パームイレーザーがサポートされない環境であることが検出されている。
                        // パームイレーザー処理は無効。
                        IsPalmEraserEnabled = false;
                    }
                }
            }
        }
        private bool _canUsePalmEraser;

        /// <summary>
        /// Each read of the property builds a new command. The parameter names the target and is
        /// compared case-insensitively: "document" or "movie". Any other value still shows the
        /// folder dialog and runs the checks, but stores nothing.
        /// </summary>
        [ViewModelProperty("SaveDirectorySelectCommand")]
        public ICommand SaveDirectorySelectCommand
        {
            get
            {
                return new DelegateCommand<string>(
                    (parameter) =>
                    {
                        // The on-screen keyboard is started only when both the saved setting and
                        // the dialog's current checkbox are on.
                        if(SettingModel.UserProperties.General.ShowTabletPCInputPanel && ShowTabletPCInputPanel) {
                            TabTipsManager.StartTabTips();
                        }

                        // Initial folder comes from LatestOutputDirectory. A document falls back
                        // to the current document folder only when that is empty, while a movie
                        // always starts from MovieSaveDirectoryPath.
                        string path = LatestOutputDirectory;

                        if(string.IsNullOrEmpty(path)) {
                            if(string.Compare(parameter, "document", true) == 0) {
                                path = DocumentSaveDirectoryPath;
                            }
                        }

                        if(string.Compare(parameter, "movie", true) == 0) {
                            path = MovieSaveDirectoryPath;
                        }

                        var message = new FolderSelectionMessage() {
                            RootFolder = Environment.SpecialFolder.Desktop,
                            InitSelectedPath = path,
                            ShowNewFolderButton = true
                        };
                        // Blocks until the folder dialog closes; a null or empty result means the
                        // user cancelled, and nothing changes.
                        string newPath = Messenger.Raise(message);

                        if(string.IsNullOrEmpty(newPath)) {
                            return;
                        }

                        // Paths longer than 200 characters are refused with an error; a path of
                        // exactly 200 characters passes.
                        if(newPath.Length > 200) {
                            Messenger.RaiseInformationMessage(
                                WhiteBoard.View.Resource.String.Message.Error.FilePathTooLong_022,
                                null,
                                MessageBoxImage.Error);

                            return;
                        }

                        // The drive is taken from the first character of the path, so C:\Rec gives
                        // DriveInfo("C"). A non-fixed drive, or any exception from DriveInfo,
                        // leads to a warning, and only a Yes answer continues.
                        if(string.Compare(parameter, "movie", true) == 0) {
                            bool isDeivceNG = false;
                            try {
                                DriveInfo drive = new DriveInfo(newPath[0].ToString());
                                if(drive.DriveType != DriveType.Fixed) {
                                    isDeivceNG = true;
                                }
                            }
                            catch {
                                isDeivceNG = true;
                            }

                            if(isDeivceNG) {
                                MessageBoxResult mb = Messenger.RaiseConfirmationMessage(
                                    WhiteBoard.View.Resource.String.Message.Warning.RecordingFolderAccessDenied2,
                                    null,
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Warning);

                                if(mb != MessageBoxResult.Yes) {
                                    return;
                                }
                            }
                        }

                        // Both targets must pass the drive type and writability probe in
                        // CanCreateFile, which creates and deletes a temporary file in the folder.
                        if(!CanCreateFile(newPath)) {
                            Messenger.RaiseInformationMessage(
                                WhiteBoard.View.Resource.String.Message.Error.InvalidDocumentSaveFolder,
                                null,
                                MessageBoxImage.Error);

                            return;
                        }

                        // Only the named target is updated, and only after every check above has
                        // passed.
                        if(string.Compare(parameter, "document", true) == 0) {
                            DocumentSaveDirectoryPath = newPath;
                        }

                        if(string.Compare(parameter, "movie", true) == 0) {
                            MovieSaveDirectoryPath = newPath;
                        }
                    },
                    (parameter) => true);
            }
        }

        [ViewModelProperty("LaunchPairingToolCommand")]
        public ICommand LaunchPairingToolCommand
        {
            get
            {
                return new DelegateCommand(
                    () =>
                    {
                        // A non-null PairingTool means a tool started here has not exited yet, so
                        // a second press does nothing.
                        MainWindowViewModel mainWindowVM = Parent as MainWindowViewModel;
                        if(mainWindowVM.PairingTool != null) {
                            return;
                        }

                        MessageBoxResult mb;
                        mb = Messenger.RaiseConfirmationMessage(
                            WhiteBoard.View.Resource.String.Message.Warning.PairingToolLaunch,
                            null,
                            MessageBoxButton.OKCancel,
                            MessageBoxImage.Warning);

                        if(mb != MessageBoxResult.OK) {
                            return;
                        }

                        // Before launching, the main window's pen list is cleared and all drawing
                        // objects are unselected through its messenger.
                        mainWindowVM.Pens.Clear();
                        mainWindowVM.Messenger.Raise(new DrawingObjectAllUnselectMessage("DrawingObject"));

                        try {
                            // The tool is resolved against the parent of the entry assembly's
                            // folder. For example, a program in D:\App\bin looks for the
                            // configured file name in D:\App\bin\.., that is D:\App.
                            string dir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                            dir = Path.Combine(dir, "..");
                            string path = Path.Combine(dir, SettingModel.AppProperties.General.PairingToolFileName);

                            var process = new Process();
                            process.StartInfo.FileName = path;
                            // EnableRaisingEvents must be set for Exited to fire. The handler
                            // clears PairingTool and disposes the process, so the command works
                            // again after the tool closes.
                            process.EnableRaisingEvents = true;
                            process.Exited += (sender, e) =>
                            {
                                mainWindowVM.PairingTool = null;
                                (sender as Process).Dispose();
                            };

                            // Assigned before Start so the running check sees the tool at once;
                            // the catch below resets it if starting fails.
                            mainWindowVM.PairingTool = process;
                            process.Start();
                            // WaitForInputIdle lets the tool create its main window, whose handle
                            // is then made topmost; SWP_NOSIZE and SWP_NOMOVE keep its size and
                            // position.
                            process.WaitForInputIdle();

                            PInvokeUtil.SetWindowPos(
                                process.MainWindowHandle,
                                PInvokeUtil.HWND_TOPMOST,
                                0,
                                0,
                                0,
                                0,
                                PInvokeUtil.SWP_NOSIZE | PInvokeUtil.SWP_NOMOVE);
                        }
                        catch(Exception) {
                            // Any failure in locating, starting or positioning the tool ends here:
                            // the slot is freed and an error message is shown.
                            mainWindowVM.PairingTool = null;
                            Messenger.RaiseInformationMessage(
                                WhiteBoard.View.Resource.String.Message.Error.PairingToolLaunchFailed_020,
                                null,
                                MessageBoxImage.Error);
                        }
                    },
                    () => { return true; });
            }
        }

        [ViewModelProperty("OKCommand")]
        public ICommand OKCommand
        {
            get
            {
                return new DelegateCommand(
                    () =>
                    {
                        // A change to the CUD checkbox needs a restart, so the user confirms
                        // first. The message depends on the new state and on HasDrawingObjects,
                        // giving four variants, and any answer but OK keeps the dialog open
                        // without applying.
                        if(IsCudChecked != SettingModel.UserProperties.Current.IsCudEnabled)
                        {
                            MessageBoxResult mb;
                            mb = Messenger.RaiseConfirmationMessage(
                                IsCudChecked == true ?
                                    (HasDrawingObjects == true ? WhiteBoard.View.Resource.String.Message.AskSaveAndAppRestartWithCudEnabled : WhiteBoard.View.Resource.String.Message.AskAppRestartWithCudEnabled) :
                                    (HasDrawingObjects == true ? WhiteBoard.View.Resource.String.Message.AskSaveAndAppRestartWithCudDisabled : WhiteBoard.View.Resource.String.Message.AskAppRestartWithCudDisabled),
                                null,
                                MessageBoxButton.OKCancel,
                                MessageBoxImage.Question);

                            if(mb != MessageBoxResult.OK) {
                                return;
                            }
                        }

                        // Applies and saves through a freshly built ApplyCommand, then closes the
                        // window with a true result.
                        ApplyCommand.Execute(null);
                        Messenger.RaiseWindowCloseMessage(true);
                    });
            }
        }
        [ViewModelProperty("CancelCommand")]
        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() => {
                    // Closes with a false result. Nothing is written, since edits live only in
                    // this view model's fields until UpdateData(true) runs.
                    Messenger.RaiseWindowCloseMessage(false);
                });
            }
        }
        [ViewModelProperty("ApplyCommand")]
        public ICommand ApplyCommand
        {
            get
            {
                return new DelegateCommand(
                    () => {
                        // Copies the fields into SettingModel.UserProperties; this must come
                        // before the save below.
                        UpdateData(true);

                        var model = AppService.GetModel<SettingModel>("WhiteBoard.Model.Settings.SettingModel");
                        // Save is called on the model instance from AppService, after
                        // UpdateData(true) has filled the user properties.
                        model.Save();

                        // Exceptions thrown by handlers are swallowed so a completed save is not
                        // reported as failed; a throwing handler still stops later handlers in the
                        // same invocation list.
                        if(SettingApplied != null) {
                            try {
                                SettingApplied(this, EventArgs.Empty);
                            }
                            catch(Exception) {
                            }
                        }
                    });
            }
        }
        /// <summary>
        /// Set by the caller; OKCommand uses it to choose the restart prompt that also mentions
        /// saving.
        /// </summary>
        public bool HasDrawingObjects
        {
            get;
            set;
        }
        /// <summary>
        /// Set by the caller. The folder dialog starts here when it is not empty, except for movie
        /// folders, which always start from MovieSaveDirectoryPath.
        /// </summary>
        public string LatestOutputDirectory
        {
            get;
            set;
        }

        /// <summary>
        /// With true, copies the dialog's fields into SettingModel.UserProperties. With false,
        /// loads them from the stored settings, mapping stored values to list indices and applying
        /// OS and driver limits. The load side writes backing fields directly, except for the pen
        /// button selections, which go through their property setters.
        /// </summary>
        private void UpdateData(bool bSaveAndValidate)
        {
            // Captured once for the XP and Vista checks in the load branch.
            OperatingSystem os = Environment.OSVersion;

            if(bSaveAndValidate)
            {
                SettingModel.UserProperties.General.IsMenuDisplayOneSideOnly = _isMenuDisplayOneSideOnly;
                SettingModel.UserProperties.General.DocumentDirectoryPath = _docSaveDirPath;

                // The user's startup mode is stored only when the application properties do not
                // fix one; otherwise the -1 value given to the field on load is not written.
                if(SettingModel.AppProperties.General.StartupMode == null) {
                    SettingModel.UserProperties.General.StartupMode = _startupMode;
                }

                SettingModel.UserProperties.General.MasterBackgroundColor = _masterBgdColor;
                SettingModel.UserProperties.General.MasterBackgroundTemplateNumber = _masterBgdTemplateNum;

                // The CUD flag is written to the general settings only while IsCudEnabled allows
                // it.
                if(this.IsCudEnabled == true) {
                    SettingModel.UserProperties.General.IsCudEnabled = _isCudChecked;
                }

                SettingModel.UserProperties.General.IsUIAnimationEnabled = _isUIAnimationEnabled;

                SettingModel.UserProperties.General.ShowTabletPCInputPanel = ShowTabletPCInputPanel;

                // Auto-hide is saved only while it is available, and IsPrevMenuTabAutoHideEnabled
                // is then set to -1.
                if(_isMenuTabAutoHideEnabled2 == true) {
                    SettingModel.UserProperties.General.IsMenuTabAutoHideEnabled = _isMenuTabAutoHideEnabled;
                    SettingModel.UserProperties.General.IsPrevMenuTabAutoHideEnabled = -1;
                }

                // The checkbox maps to one of two timings: off gives None, on gives PageChange.
                if(_isProjectAutoSaveEnabled == false) {
                    SettingModel.UserProperties.General.ProjectAutoSaveTiming = ProjectAutoSaveTiming.None;
                }
                else {
                    SettingModel.UserProperties.General.ProjectAutoSaveTiming = ProjectAutoSaveTiming.PageChange;
                }

                SettingModel.UserProperties.General.IsStrokeAutoGroupingEnabled = _isStrokeAutoGroupingEnabled;

                // Uses the derived getters, so an out-of-range index saves None.
                SettingModel.UserProperties.Pen.PenButton2Extension = this.SelectedPenButton2Extension;
                SettingModel.UserProperties.Pen.PenButton3Extension = this.SelectedPenButton3Extension;

                SettingModel.UserProperties.Pen.IsPenColorSettingEnabled = _isPenColorSettingEnabled;

                SettingModel.UserProperties.Pen.IsSmoothingEnabled = _isSmoothingEnabled;
                // The pressure options are saved only while IsPenPressureEnabled is true;
                // smoothing is saved in every case.
                if(this.IsPenPressureEnabled == true) {
                    SettingModel.UserProperties.Pen.IsUsingPenPressure = _isUsingPenPressure;
                    SettingModel.UserProperties.Pen.IsPressureFactorSmoothingEnabled = _isPressureFactorSmoothingEnabled;
                }

                SettingModel.UserProperties.Pen.IsObjectPartialEraseEnabled = this.IsObjectPartialEraseEnabled;

                // Skipped for -1, which the load step leaves when neither the stored language nor
                // 1033 is in the list.
                if(_selectedLanguageIndex >= 0) {
                    SettingModel.UserProperties.CharRecognition.Language = _languages[_selectedLanguageIndex];
                }

                // The family name is taken in the language given by the low 10 bits of
                // AppLocaleID, the same language the load step matches with, so the name
                // round-trips. For example, AppLocaleID 1041 (0x411) gives language 17.
                System.Drawing.FontFamily fontFamily = _fontFamilies[_selectedFontFamilyIndex];
                string fontFamilyName = fontFamily.GetName(SettingModel.AppProperties.General.AppLocaleID & 0x3ff);

                // When the default family changes, every slot of the text-insert last-used family
                // array is overwritten with it, and the array is then assigned back. An unchanged
                // default leaves the last-used values alone. Size, colour and style follow the
                // same pattern below.
                if(SettingModel.UserProperties.CharRecognition.DefaultFontFamilyName != fontFamilyName) {
                    string[] lastFontFamilyNames = SettingModel.UserProperties.TextInsert.LastFontFamilyName;
                    for(int i = 0; i < lastFontFamilyNames.Length; ++i) {
                        lastFontFamilyNames[i] = fontFamilyName;
                    }

                    SettingModel.UserProperties.TextInsert.LastFontFamilyName = lastFontFamilyNames;
                }

                SettingModel.UserProperties.CharRecognition.DefaultFontFamilyName = fontFamilyName;

                // For example, with FontSizes 10, 20, 30 and index 1, the size saved is 20; if the
                // stored default was 30, every last-used text size is reset to 20.
                int fontSize = _fontSizes[_selectedFontSizeIndex];
                if(SettingModel.UserProperties.CharRecognition.DefaultFontSize != fontSize) {
                    int[] lastFontSizes = SettingModel.UserProperties.TextInsert.LastFontSize;
                    for(int i = 0; i < lastFontSizes.Length; ++i) {
                        lastFontSizes[i] = fontSize;
                    }

                    SettingModel.UserProperties.TextInsert.LastFontSize = lastFontSizes;
                }

                SettingModel.UserProperties.CharRecognition.DefaultFontSize = fontSize;

                // Colour uses the same rule: a new default overwrites every last-used text colour,
                // while the same colour leaves them as they are.
                Color fontColor = _fontColors[_selectedFontColorIndex];
                if(SettingModel.UserProperties.CharRecognition.DefaultFontColor != fontColor) {
                    Color[] lastFontColors = SettingModel.UserProperties.TextInsert.LastFontColor;
                    for(int i = 0; i < lastFontColors.Length; ++i) {
                        lastFontColors[i] = fontColor;
                    }

                    SettingModel.UserProperties.TextInsert.LastFontColor = lastFontColors;
                }

                SettingModel.UserProperties.CharRecognition.DefaultFontColor = fontColor;

                // Style flags are combined by OR from the three checkboxes: bold and italic give
                // Bold | Italic, and none gives Regular.
                FontStyle fontStyle = FontStyle.Regular;
                if(_isBoldFont == true) {
                    fontStyle |= FontStyle.Bold;
                }

                if(_isItalicFont == true) {
                    fontStyle |= FontStyle.Italic;
                }

                if(_isUnderlineFont == true) {
                    fontStyle |= FontStyle.Underline;
                }

                if(SettingModel.UserProperties.CharRecognition.DefaultFontStyle != fontStyle) {
                    FontStyle[] lastFontStyles = SettingModel.UserProperties.TextInsert.LastFontStyle;
                    for(int i = 0; i < lastFontStyles.Length; ++i) {
                        lastFontStyles[i] = fontStyle;
                    }

                    SettingModel.UserProperties.TextInsert.LastFontStyle = lastFontStyles;
                }

                SettingModel.UserProperties.CharRecognition.DefaultFontStyle = fontStyle;

                SettingModel.UserProperties.MovieRecording.IsCollapsedRecordMenu = _isCollapsedRecordMenu;
                // Both movie lists are indexed directly; the load step keeps these indices at 0 or
                // above by falling back to 0.
                SettingModel.UserProperties.MovieRecording.FileType = _movRecFileTypes[_selectedMovieFileTypeIndex];
                SettingModel.UserProperties.MovieRecording.Quality = _movRecQualities[_selectedMovieQualityIndex];
                SettingModel.UserProperties.MovieRecording.IsAudioRecording = _isAudioRecording;
                SettingModel.UserProperties.MovieRecording.DocumentDirectoryPath = _movSaveDirPath;

                // Gesture options are saved only when device checks found support, so on an
                // unsupported machine the stored values stay as they were.
                if(this._canUseGesture == true) {
                    SettingModel.UserProperties.Gesture.IsRotateEnabled = _isRotateGestureEnabled;
                }

                if(this._canUsePalmEraser == true) {
                    SettingModel.UserProperties.Gesture.IsPalmEraserEnabled = _isPalmEraserEnabled;
                }
            }
            else
            {
                // Load branch, called from the constructor. The backing fields are written
                // directly, so no change notifications are raised here.
                _isMenuDisplayOneSideOnly = SettingModel.UserProperties.General.IsMenuDisplayOneSideOnly;
                _docSaveDirPath = SettingModel.UserProperties.General.DocumentDirectoryPath;

                // When the application properties fix a startup mode, the option is locked and the
                // field gets (AppStartupMode)(-1), which the save step never writes back.
                _startupMode = SettingModel.UserProperties.General.StartupMode;
                if(SettingModel.AppProperties.General.StartupMode != null) {
                    _isStartupModeChangeable = false;
                    _startupMode = (AppStartupMode)(-1);
                }

                // A missing master background colour loads as white.
                _masterBgdColor = SettingModel.UserProperties.General.MasterBackgroundColor ?? Colors.White;
                _masterBgdTemplateNum = SettingModel.UserProperties.General.MasterBackgroundTemplateNumber;

                // The checkbox starts from the CUD setting currently in effect, the same value
                // OKCommand later compares against.
                _isCudChecked = SettingModel.UserProperties.Current.IsCudEnabled;

                // Windows XPのときはページアニメーションをサポートしない
                if(OperatingSystemExtensions.IsWindowsXP(os)) {
                    _isUIAnimationEnabled = false;
                }
                else {
                    _isUIAnimationEnabled = SettingModel.UserProperties.General.IsUIAnimationEnabled;
                }

                // Windows XPのときは表示しない
                if(OperatingSystemExtensions.IsWindowsXP(os)) {
                    _showTabletPCInputPanel = false;
                }
                else {
                    _showTabletPCInputPanel = SettingModel.UserProperties.General.ShowTabletPCInputPanel;
                }

                // At construction the availability flag still holds its initial true, so the
                // stored auto-hide setting is read.
                if(_isMenuTabAutoHideEnabled2 == true) {
                    _isMenuTabAutoHideEnabled = SettingModel.UserProperties.General.IsMenuTabAutoHideEnabled;
                }
                else {
                    _isMenuTabAutoHideEnabled = false;
                }

                _projectAutoSaveTiming = SettingModel.UserProperties.General.ProjectAutoSaveTiming;
                // Any stored timing other than None shows the auto-save checkbox as on.
                _isProjectAutoSaveEnabled = !(_projectAutoSaveTiming == ProjectAutoSaveTiming.None);

                _isStrokeAutoGroupingEnabled = SettingModel.UserProperties.General.IsStrokeAutoGroupingEnabled;

                bool isPSNDriverInstalled = SettingModel.AppProperties.General.IsPSNDriverInstalled;

                // Goes through the property setters, so each stored extension is looked up in the
                // list built by the constructor, or falls back to None at index 0.
                SelectedPenButton2Extension = SettingModel.UserProperties.Pen.PenButton2Extension;
                SelectedPenButton3Extension = SettingModel.UserProperties.Pen.PenButton3Extension;

                // Windows XP または Windows Vista または PSNドライバインストール済みのときは未サポートなので無効状態。
                if(OperatingSystemExtensions.IsWindowsXP(os) || OperatingSystemExtensions.IsWindowsVista(os) || isPSNDriverInstalled) {
                    _isPenColorSettingEnabled = false;
                }
                else {
                    _isPenColorSettingEnabled = SettingModel.UserProperties.Pen.IsPenColorSettingEnabled;
                }

                _isSmoothingEnabled = SettingModel.UserProperties.Pen.IsSmoothingEnabled;

                // Windows XP または Windows Vista または PSNドライバインストール済みのときは未サポートなので無効状態。
                if(OperatingSystemExtensions.IsWindowsXP(os) || OperatingSystemExtensions.IsWindowsVista(os) || isPSNDriverInstalled) {
                    _isPressureFactorSmoothingEnabled = false;
                }
                else {
                    _isPressureFactorSmoothingEnabled = SettingModel.UserProperties.Pen.IsPressureFactorSmoothingEnabled;
                }

                // Windows XP または Windows Vista または PSNドライバインストール済みのときは未サポートなので無効状態。
                if(OperatingSystemExtensions.IsWindowsXP(os) || OperatingSystemExtensions.IsWindowsVista(os) || isPSNDriverInstalled) {
                    _isUsingPenPressure = false;
                }
                else {
                    _isUsingPenPressure = SettingModel.UserProperties.Pen.IsUsingPenPressure;
                }

                _isObjectPartialEraseEnabled = SettingModel.UserProperties.Pen.IsObjectPartialEraseEnabled;

                // The stored recognition language is matched against the list by the low 10 bits
                // of its locale ID, and 0 means use the application locale. For example, a stored
                // 2057 (0x809) and a list entry 1033 (0x409) both give 9 and match; the first
                // match wins.
                int systemLocaleID = SettingModel.AppProperties.General.AppLocaleID;
                int settingLocaleID = SettingModel.UserProperties.CharRecognition.Language;
                if(settingLocaleID == 0) {
                    settingLocaleID = systemLocaleID;
                }

                _selectedLanguageIndex = -1;
                for(int i = 0; i < _languages.Count; ++i) {
                    if((settingLocaleID & 0x3ff) == (_languages[i] & 0x3ff)) {
                        _selectedLanguageIndex = i;
                        break;
                    }
                }

                // If nothing matched, 1033 is looked up; if it is absent too, the index stays -1
                // and the save step leaves the language unchanged.
                if(_selectedLanguageIndex < 0) {
                    _selectedLanguageIndex = _languages.IndexOf(1033);
                }

                // With no stored default family, the target name is the family of the Windows
                // Forms default control font, in the application language.
                var defaultFont = System.Windows.Forms.Control.DefaultFont;
                int appLocaleID = systemLocaleID & 0x3ff;
                string defaultFontName = SettingModel.UserProperties.CharRecognition.DefaultFontFamilyName;
                if(string.IsNullOrEmpty(defaultFontName)) {
                    defaultFontName = defaultFont.FontFamily.GetName(appLocaleID);
                }

                // Family names are compared case-insensitively in the application language; when
                // nothing matches, the first installed family is selected.
                _selectedFontFamilyIndex = -1;
                for(int i = 0; i < _fontFamilies.Count; ++i) {
                    if(string.Compare(_fontFamilies[i].GetName(appLocaleID), defaultFontName, true) == 0) {
                        _selectedFontFamilyIndex = i;
                        break;
                    }
                }

                if(_selectedFontFamilyIndex < 0) {
                    _selectedFontFamilyIndex = 0;
                }

                // A stored size not in FontSizes falls back to 20; if 20 is also missing, the
                // index is -1.
                _selectedFontSizeIndex = FontSizes.IndexOf(SettingModel.UserProperties.CharRecognition.DefaultFontSize);
                if(_selectedFontSizeIndex < 0) {
                    _selectedFontSizeIndex = FontSizes.IndexOf(DEFAULT_FONT_SIZE);
                }

                Color fontColor = SettingModel.UserProperties.CharRecognition.DefaultFontColor;
                // Colours are found by exact value, so a stored colour that differs from every
                // listed one, even only in alpha, falls back to Black.
                _selectedFontColorIndex = _fontColors.IndexOf(fontColor);
                if(_selectedFontColorIndex < 0) {
                    _selectedFontColorIndex = _fontColors.IndexOf(Colors.Black);
                }

                FontStyle fontStyle = SettingModel.UserProperties.CharRecognition.DefaultFontStyle;
                // Each style flag is tested on its own; for example, Bold | Underline checks bold
                // and underline and leaves italic unchecked.
                _isBoldFont = ((fontStyle & FontStyle.Bold) == 0 ? false : true);
                _isItalicFont = ((fontStyle & FontStyle.Italic) == 0 ? false : true);
                _isUnderlineFont = ((fontStyle & FontStyle.Underline) == 0 ? false : true);

                // Unknown stored file types and qualities fall back to index 0, which is AVI and
                // default(MovieQuality).
                _selectedMovieFileTypeIndex = _movRecFileTypes.IndexOf(SettingModel.UserProperties.MovieRecording.FileType);
                if(_selectedMovieFileTypeIndex < 0) {
                    _selectedMovieFileTypeIndex = 0;
                }
                _selectedMovieQualityIndex = _movRecQualities.IndexOf(SettingModel.UserProperties.MovieRecording.Quality);
                if(_selectedMovieQualityIndex < 0) {
                    _selectedMovieQualityIndex = 0;
                }

                _isCollapsedRecordMenu = SettingModel.UserProperties.MovieRecording.IsCollapsedRecordMenu;

                _isAudioRecording = SettingModel.UserProperties.MovieRecording.IsAudioRecording;
                _movSaveDirPath = SettingModel.UserProperties.MovieRecording.DocumentDirectoryPath;

                // These load only if support was already detected. At construction both flags
                // still hold false, so the CanUseGesture and CanUsePalmEraser setters load the
                // values later, when support is found.
                if(this._canUseGesture == true) {
                    this._isRotateGestureEnabled = SettingModel.UserProperties.Gesture.IsRotateEnabled;
                }

                if(this._canUsePalmEraser == true) {
                    this._isPalmEraserEnabled = SettingModel.UserProperties.Gesture.IsPalmEraserEnabled;
                }
            }
        }

        /// <summary>
        /// Returns true when the path lies on a fixed, removable, network or RAM drive and a file
        /// can be created there. It probes with wb_0.tmp, wb_1.tmp and so on, taking the first name
        /// not yet present (wb_2.tmp when the first two exist), then creates that file empty and
        /// deletes it. Any exception, from an unusable root to denied access, gives false.
        /// </summary>
        private bool CanCreateFile(string directoryPath)
        {
            if(string.IsNullOrEmpty(directoryPath))
                return false;

            try {
                var di = new DriveInfo(Path.GetPathRoot(directoryPath));

                //  ドライブチェック
                if(di.DriveType != DriveType.Fixed
                    && di.DriveType != DriveType.Removable
                    && di.DriveType != DriveType.Network
                    && di.DriveType != DriveType.Ram) {
                    return false;
                }

                string path = null;
                int index = 0;

                do {
                    // index++ uses the current number and then advances it, so the first candidate
                    // is wb_0.tmp.
                    path = Path.Combine(directoryPath, String.Format("wb_{0}.tmp", index++));
                } while(File.Exists(path));
                
                using(var fs = File.Create(path)) {
                }
                File.Delete(path);
                
                return true;
            }
            catch(Exception) {
                return false;
            }
        }

        /// <summary>
        /// Any one of the touch frame, LFB or projector checks reporting true enables gestures; the
        /// CanUseGesture setter then loads or clears the rotate option.
        /// </summary>
        public void UpdateCanUseGestureProperty()
        {
            if(PenTouchMonitorUtil.IsTouchFrameDeviceConnected() ||
               PenTouchMonitorUtil.IsLFBDeviceConnected() ||
               PenTouchMonitorUtil.IsProjectorDeviceConnected()) {
                this.CanUseGesture = true;
            }
            else {
                this.CanUseGesture = false;
            }
        }

        /// <summary>
        /// Enables the palm eraser as soon as one HID device from the supported list is present; an
        /// empty list, or one whose entries all failed to parse, disables it.
        /// </summary>
        public void UpdateCanUsePalmEraserProperty()
        {
            var supportDevices = GetPalmEraserSupportedDevice();

            foreach(var item in supportDevices)
            {
                if(PenTouchMonitorUtil.IsExistHidDevice(item))
                {
                    this.CanUsePalmEraser = true;
                    return;
                }
            }
            this.CanUsePalmEraser = false;
        }

        /// <summary>
        /// Parses the application setting PalmEraserSupportedDevice, a ';'-separated list of
        /// vendor,product pairs in hexadecimal. For example, "1A2B,3C4D;;5E6F" gives one ID: the
        /// empty item is skipped and "5E6F" lacks a second part. An item whose value is not hex or
        /// exceeds 16 bits is dropped by the catch. The result is empty when the setting is empty.
        /// </summary>
        public static List<HidDeviceID> GetPalmEraserSupportedDevice()
        {
            var result = new List<HidDeviceID>();

            string settingString = WhiteBoard.Properties.Settings.Default.PalmEraserSupportedDevice;
            if(!string.IsNullOrEmpty(settingString))
            {
                string[] items = settingString.Split(';');
                foreach(var item in items)
                {
                    if(!string.IsNullOrEmpty(item))
                    {
                        try
                        {
                            string[] vidpid = item.Split(',');
                            if(vidpid.Length != 2)
                                continue;
                            // Convert.ToUInt16 with base 16 also accepts an optional 0x prefix, so
                            // "0x1A2B,0x3C4D" parses the same as "1A2B,3C4D".
                            result.Add(new HidDeviceID(Convert.ToUInt16(vidpid[0], 16), Convert.ToUInt16(vidpid[1], 16)));
                        }
                        catch(Exception)
                        {
                            ; // Convert.ToUInt16 exception.
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Raised by ApplyCommand after the settings are saved; ApplyCommand catches exceptions
        /// from handlers.
        /// </summary>
        public event EventHandler SettingApplied;
    }
}
