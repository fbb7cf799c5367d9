/*
 * Presents a fixed list of five capture destinations and tracks the chosen one by its index. The
 * index is the stored state. SelectedCaptureSink maps the index to a list entry when read and
 * searches the list when written. Each index change raises change notifications for both
 * properties, so bindings to either one stay in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;

using WpfApplicationFramework.View;
using WhiteBoard.Model.Settings;
using WIN = System.Windows;

namespace WhiteBoard.View.Dialog
{
  [ViewModel(NAME)]
  class ScreenCaptureDialogViewModel : ViewModelBase
  {
    public const string NAME = "WhiteBoard.View.Dialog.ScreenCaptureDialogViewModel";

    public ScreenCaptureDialogViewModel(MainWindowViewModel mainWindowVM)
      : base(mainWindowVM)
    {
      // The order added here fixes each sink's index: NewPage is 0 and FileBMP is 4.
      this._captureSinks.Add(ScreenCaptureSinkType.NewPage);
      this._captureSinks.Add(ScreenCaptureSinkType.CurrentPage);
      this._captureSinks.Add(ScreenCaptureSinkType.Clipboard);
      this._captureSinks.Add(ScreenCaptureSinkType.FileJPEG);
      this._captureSinks.Add(ScreenCaptureSinkType.FileBMP);
    }

    #region プロパティ

    [ViewModelProperty("CaptureSinks")]
    public IList<ScreenCaptureSinkType> CaptureSinks
    {
      get { return this._captureSinks; }
    }
    private readonly ObservableCollection<ScreenCaptureSinkType> _captureSinks = new ObservableCollection<ScreenCaptureSinkType>();

    [ViewModelProperty("SelectedCaptureSinkIndex")]
    public int SelectedCaptureSinkIndex
    {
      get { return this._selectedCaptureSinkIndex; }
      set
      {
        if (this._selectedCaptureSinkIndex != value)
        {
          this._selectedCaptureSinkIndex = value;
          RaisePropertyChanged(() => SelectedCaptureSinkIndex);
          RaisePropertyChanged(() => SelectedCaptureSink);
        }
      }
    }
    private int _selectedCaptureSinkIndex;

    [ViewModelProperty("SelectedCaptureSink")]
    public ScreenCaptureSinkType SelectedCaptureSink
    {
      get
      {
        if (0 <= this._selectedCaptureSinkIndex &&
            this._selectedCaptureSinkIndex < this._captureSinks.Count)
        {
          return this._captureSinks[this._selectedCaptureSinkIndex];
        }
        // Any index outside the list, such as -1, reads as None.
        return ScreenCaptureSinkType.None;
      }
      set
      {
        // A value not in the list, such as None, falls back to index 0 and so selects NewPage;
        // FileJPEG is found at index 3.
        int index = 0;
        for (int i = 0; i < this._captureSinks.Count; ++i)
        {
          if (this._captureSinks[i] == value)
          {
            index = i;
            break;
          }
        }
        this.SelectedCaptureSinkIndex = index;
      }
    }

    public MainWindowViewModel MainWindowViewModel
    {
      // The explicit cast throws InvalidCastException if Parent holds another type.
      get { return (MainWindowViewModel)Parent; }
    }
    #endregion
  }
}
