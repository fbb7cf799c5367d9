/*
 * Holds the view-model state of one whiteboard page. It wraps an IDrawingPage, exposes the page's
 * drawing objects and background settings to bindings, and performs the structural edits on the
 * object list. Add, remove, group, ungroup and clear operations take DrawingObjectsRWLock, or a
 * group's own lock, for writing. They record reversible entries in _editHistory and raise a
 * MenuButtonStateUpdateMessage for "EditHistory" through the parent's messenger. Undo and Redo pop
 * an entry and replay it through UndoRedoEditHistroy, which dispatches on the entry type and
 * recurses into entry groups. Erasing is per pen: StartEraseDrawingObject opens a session,
 * EraseDrawingObject fills it while the pen moves, and EndEraseDrawingObject turns it into one
 * history group and splits partially erased strokes into separate objects.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Ink;
using System.Linq.Expressions;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Drawing;
using System.Drawing.Drawing2D;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Application;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WhiteBoard.View.DrawingObject;
using WhiteBoard.View.EditHistory;
using WhiteBoard.View.Messaging;
using WhiteBoard.View.Utility;
using WpfApplicationFramework;
using WpfApplicationFramework.View;
using WpfApplicationFramework.Service.Application;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Color = System.Windows.Media.Color;
using Pen = System.Drawing.Pen;
using Matrix = System.Windows.Media.Matrix;
using DrawingMatrix = System.Drawing.Drawing2D.Matrix;
using ScreenOrientation = System.Windows.Forms.ScreenOrientation;
using SystemInformation = System.Windows.Forms.SystemInformation;

namespace WhiteBoard.View
{
    [ViewModel(NAME)]
    internal class DrawingPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Key passed to the ViewModel attribute on this class; the string is the class's own full
        /// name.
        /// </summary>
        public const string NAME = "WhiteBoard.View.DrawingPageViewModel";

        /// <summary>
        /// The model page. The background getters and setters read and write it directly, and
        /// _drawingObjects is built over its DrawingObjects list.
        /// </summary>
        private readonly IDrawingPage _drawPage;
        /// <summary>
        /// Per-pen selection lists kept by the Add/Remove/ClearSelectedDrawingObject methods. They
        /// are separate from the IsSelected flags that GetSelectedDrawingObjects and
        /// RemoveAllSelectedDrawingObject scan on the object list.
        /// </summary>
        private readonly Dictionary<PenID, List<DrawingObjectViewModel>> _selectedObjDict;
        /// <summary>
        /// Per-pen lists of objects hit during one erase gesture. An entry exists only between
        /// StartEraseDrawingObject and EndEraseDrawingObject for that pen, and EraseDrawingObject
        /// returns false for a pen without one.
        /// </summary>
        private readonly Dictionary<PenID, List<ErasingObject>> _erasingObjDict;
        /// <summary>
        /// Order in which the parameterless ChangeBackground cycles background types;
        /// _curBgdTypeIndex points into it.
        /// </summary>
        private BackgroundType[] _bgdTypes;
        private int _curBgdTypeIndex;
        /// <summary>
        /// Undo/redo store, sized once from the MaxEditHistoryCount setting when the page view
        /// model is created.
        /// </summary>
        private EditHistoryManager _editHistory;
        /// <summary>
        /// Current zoom factor. Zoom keeps it between 1.0 and MAX_MAGNIFICATION, but the
        /// Magnification setter itself accepts any value.
        /// </summary>
        private double _magnification = 1.0f;
        private readonly DrawingObjectViewModelCollection _drawingObjects;
        public const double ZOOM_PERCENT = 0.05; // 倍率を変更する時のずらす量はxx%
        public const double MAX_MAGNIFICATION = 3.0f; // 最大倍率
        /// <summary>
        /// Upper bound checked by IsImageObjectMaxCount; images inside groups count toward it too.
        /// </summary>
        internal const int MAX_LOAD_IMAGE_COUNT = 5;
        /// <summary>
        /// Static, so cached background bitmaps are shared by every page view model. It is keyed by
        /// the hash code of a file path and holds weak references, so a handle can be collected and
        /// is rebuilt on the next request.
        /// </summary>
        private static Dictionary<int, WeakReference> _tmpImageCache = new Dictionary<int, WeakReference>();
        /// <summary>
        /// Nullable colour exposed only through PriorityBackgroundColor; nothing else in this class
        /// reads it.
        /// </summary>
        private Color? _priorityBgdColor;


        public DrawingPageViewModel(IDrawingPage drawPage) : this(null, drawPage)
        {
        }

        public DrawingPageViewModel(IViewModel parent, IDrawingPage drawPage) : base(parent)
        {
            _drawPage = drawPage;
            _drawingObjects = new DrawingObjectViewModelCollection(this, drawPage.DrawingObjects);
            _selectedObjDict = new Dictionary<PenID, List<DrawingObjectViewModel>>();
            _erasingObjDict = new Dictionary<PenID, List<ErasingObject>>();
            _editHistory = new EditHistoryManager(SettingModel.AppProperties.General.MaxEditHistoryCount);
            DrawingObjectsRWLock = new ReaderWriterLock();

            // The page's current type picks the starting point in this cycle.
            _bgdTypes = new[] { BackgroundType.White, BackgroundType.Green, BackgroundType.Black, BackgroundType.Template, BackgroundType.Transparent};
            // Linear search for the page's type. Types outside the array (None, CustomColor,
            // CustomPicture) leave the index at 0, so the first parameterless ChangeBackground
            // call then moves to Green.
            for (int i = 0; i < _bgdTypes.Length; i++)
            {
                if (drawPage.BackgroundType == _bgdTypes[i])
                {
                    _curBgdTypeIndex = i;
                    break;
                }
            }

            // Any change to the top-level object list marks the page dirty for auto-save and for
            // its thumbnail, and stamps LastUpdateTime with the current tick count. Changes inside
            // a group's own member list do not pass through this handler.
            _drawingObjects.CollectionChanged += (sender, e) =>
            {
                IsDirtyForProjectAutoSave = true;
                IsDirtyForPageThumbnail = true;
                LastUpdateTime = (int)PInvokeUtil.GetTickCount();
            };
        }

        [ViewModelProperty("DrawingObjects")]
        public DrawingObjectViewModelCollection DrawingObjects
        {
            get { return _drawingObjects; }
        }

        [ViewModelProperty("BackgroundType")]
        public BackgroundType BackgroundType
        {
            get { return DrawingPage.BackgroundType; }
            // Only a real change does anything. Notifications go out for every property whose
            // getter branches on the type, plus the master values, so bound views refresh
            // together.
            set
            {
                if (DrawingPage.BackgroundType != value)
                {
                    var oldType = DrawingPage.BackgroundType;
                    DrawingPage.BackgroundType = value;
                    RaisePropertyChanged(() => BackgroundType);
                    RaisePropertyChanged(() => BackgroundColor);
                    RaisePropertyChanged(() => IsBackgroundTransparent);
                    RaisePropertyChanged(() => BackgroundSwitchColor);
                    RaisePropertyChanged(() => CustomBackgroundColor);
                    RaisePropertyChanged(() => MasterBackgroundColor);
                    RaisePropertyChanged(() => MasterBackgroundTemplateNumber);

                    // 模様を初期化
                    if (oldType != BackgroundType.Template && value == BackgroundType.Template)
                    {
                        // Entering Template starts at template 1. The assignment goes through the
                        // BackgroundTemplateNumber setter, so BackgroundImage and
                        // BackgroundSwitchTemplateNumber are re-raised as well.
                        BackgroundTemplateNumber = 1;
                    }
                    // 消去
                    if (oldType == BackgroundType.Template && value != BackgroundType.Template)
                    {
                        // Leaving Template resets the number to 0, so a later switch to None does
                        // not keep a stale page template.
                        BackgroundTemplateNumber = 0;
                    }
                }
            }
        }

        [ViewModelProperty("BackgroundTemplateNumber")]
        public int BackgroundTemplateNumber
        {
            get
            {
                // A page of type None follows the user's master template number instead of its
                // own; the setter still writes only the page value.
                return BackgroundType == BackgroundType.None ? MasterBackgroundTemplateNumber : DrawingPage.BackgroundTemplateNumber; 
            }
            set
            {
                // Re-raises BackgroundImage because that getter loads a different template bitmap
                // for a different number.
                if (DrawingPage.BackgroundTemplateNumber != value)
                {
                    DrawingPage.BackgroundTemplateNumber = value;
                    RaisePropertyChanged(() => BackgroundTemplateNumber);
                    RaisePropertyChanged(() => BackgroundImage);
                    RaisePropertyChanged(() => BackgroundSwitchTemplateNumber);
                }
            }
        }

        [ViewModelProperty("BackgroundFileName")]
        public string BackgroundFileName
        {
            get { return DrawingPage.BackgroundFileName;  }
            set
            {
                if (DrawingPage.BackgroundFileName != value)
                {
                    // A new file name changes the bitmap that BackgroundImage loads for
                    // CustomPicture pages.
                    DrawingPage.BackgroundFileName = value;
                    RaisePropertyChanged(() => BackgroundFileName);
                    RaisePropertyChanged(() => BackgroundImage);
                }
            }
        }

        [ViewModelProperty("BackgroundColor")]
        public Color BackgroundColor
        {
            get
            {
                // Requires Parent to be a DrawingBoardViewModel. Desktop and PowerPoint boards
                // override every page setting: Desktop reports fully transparent, PowerPoint
                // reports black with alpha 1.
                DrawingBoardViewModel vm = Parent as DrawingBoardViewModel;
                if (vm.Type == DrawingBoardType.Desktop)
                {
                    return Colors.Transparent;
                }
                else if (vm.Type == DrawingBoardType.PowerPoint)
                {
                    return Color.FromArgb(1, 0, 0, 0);
                }
                // A None page follows the master settings. With no master template it uses the
                // master colour, or white when that is unset; with a template it reports alpha-1
                // black, the same value as a Transparent page.
                if (BackgroundType == BackgroundType.None)
                {
                    if (MasterBackgroundTemplateNumber == 0)
                    {
                        return MasterBackgroundColor ?? Colors.White;
                    }
                    return Color.FromArgb(1, 0, 0, 0);
                }
                // Green is shown as DarkGreen, and Template reports white. CustomColor is the only
                // case that reads the colour stored on the page.
                switch (BackgroundType)
                {
                    case BackgroundType.White:
                        return Colors.White;
                    case BackgroundType.Green:
                        return Colors.DarkGreen;
                    case BackgroundType.Black:
                        return Colors.Black;
                    case BackgroundType.Template:
                        return Colors.White;
                    case BackgroundType.Transparent:
                        return Color.FromArgb(1, 0, 0, 0);
                    case BackgroundType.CustomColor:
                        return DrawingPage.BackgroundColor;
                }
                return Colors.White;
            }
            // Only CustomColor pages accept a colour, and any other type throws, so BackgroundType
            // must be set first. ChangeBackground(Color?, int) avoids this by writing the model
            // directly.
            set
            {
                if (BackgroundType == BackgroundType.CustomColor)
                {
                    DrawingPage.BackgroundColor = value;
                    RaisePropertyChanged(() => BackgroundColor);
                    RaisePropertyChanged(() => BackgroundSwitchColor);
                }
                else
                {
                    throw new InvalidOperationException("BackgroundType is not CustomColor.");
                }
            }
        }

        [ViewModelProperty("PriorityBackgroundColor")]
        public Color? PriorityBackgroundColor
        {
            get { return _priorityBgdColor; }
            set
            {
                // Raises a notification only on an actual change; comparing nullables treats null
                // and null as equal.
                if (_priorityBgdColor != value)
                {
                    _priorityBgdColor = value;
                    RaisePropertyChanged(() => PriorityBackgroundColor);
                }
            }
        }

        [ViewModelProperty("BackgroundImage")]
        public SafeBitmapHandle BackgroundImage
        {
            // Chooses the bitmap source by type. CustomPicture loads BackgroundFileName; Template
            // and None use the template number when it is above 0, and for None that number comes
            // from the master settings. Anything else, including template 0, yields null, and both
            // loaders also return null when building the bitmap throws.
            get
            {
                if (BackgroundType == BackgroundType.CustomPicture)
                {
                    return GetBitmapSelectImage(BackgroundFileName);
                }
                else if (BackgroundType == BackgroundType.Template && BackgroundTemplateNumber > 0)
                {
                    return GetBitmapTemplateImage(BackgroundTemplateNumber);
                }
                else if (BackgroundType == BackgroundType.None && BackgroundTemplateNumber > 0)
                {
                    return GetBitmapTemplateImage(BackgroundTemplateNumber);
                }
                return null;
            }
        }

        [ViewModelProperty("Magnification")]
        public double Magnification
        {
            get { return _magnification; }
            set
            {
                // Raises a change only when the value differs, so repeated Zoom calls at a clamp
                // limit notify nothing.
                if (_magnification != value)
                {
                    _magnification = value;
                    RaisePropertyChanged(() => Magnification);
                }
            }
        }

        [ViewModelProperty("IsBackgroundTransparent")]
        public bool IsBackgroundTransparent
        {
            // Transparent pages are always transparent. A None page counts only when
            // BackgroundColor resolves to alpha-1 black and there is no template. A PowerPoint
            // board always gives alpha-1 black, so its None page is transparent whenever the
            // master template number is 0 or less. A Desktop board reports Colors.Transparent and
            // fails this test. CustomColor counts only for an exact Colors.Transparent.
            get
            {
                if (BackgroundType == BackgroundType.Transparent)
                {
                    return true;
                }
                if (BackgroundType == BackgroundType.None)
                {
                    if (BackgroundColor == Color.FromArgb(1, 0, 0, 0) && BackgroundTemplateNumber <= 0)
                    {
                        return true;
                    }
                }
                if (BackgroundType == BackgroundType.CustomColor)
                {
                    if (BackgroundColor == Colors.Transparent)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        [ViewModelProperty("BackgroundSwitchColor")]
        public Color BackgroundSwitchColor
        {
            // Opaque pages get Colors.Transparent. Transparent pages get the master colour, or
            // white when it is unset, and also white when the master colour is itself alpha-1
            // black with no master template.
            get
            {
                if (!IsBackgroundTransparent)
                {
                    return Colors.Transparent;
                }
                if (MasterBackgroundColor == Color.FromArgb(1, 0, 0, 0) && MasterBackgroundTemplateNumber == 0)
                {
                    return Colors.White;
                }
                return MasterBackgroundColor ?? Colors.White;
            }
        }

        [ViewModelProperty("BackgroundSwitchTemplateNumber")]
        public int BackgroundSwitchTemplateNumber
        {
            // Returns 0 for opaque pages and for a master that is fully transparent with no
            // template; otherwise the master template number, which may itself be 0.
            get
            {
                if (!IsBackgroundTransparent)
                {
                    return 0;
                }
                if (MasterBackgroundColor == Colors.Transparent && MasterBackgroundTemplateNumber == 0)
                {
                    return 0;
                }
                return MasterBackgroundTemplateNumber;
            }
        }

        [ViewModelProperty("CustomBackgroundColor")]
        public Color CustomBackgroundColor
        {
            // Same mapping as BackgroundColor, with one difference: a None page always reports
            // alpha-1 black here instead of following the master colour.
            get
            {
                DrawingBoardViewModel vm = Parent as DrawingBoardViewModel;
                if (vm.Type == DrawingBoardType.Desktop)
                {
                    return Colors.Transparent;
                }
                else if (vm.Type == DrawingBoardType.PowerPoint)
                {
                    return Color.FromArgb(1, 0, 0, 0);
                }
                if (BackgroundType == BackgroundType.None)
                {
                    return Color.FromArgb(1, 0, 0, 0);
                }
                switch (BackgroundType)
                {
                    case BackgroundType.White:
                        return Colors.White;
                    case BackgroundType.Green:
                        return Colors.DarkGreen;
                    case BackgroundType.Black:
                        return Colors.Black;
                    case BackgroundType.Template:
                        return Colors.White;
                    case BackgroundType.Transparent:
                        return Color.FromArgb(1, 0, 0, 0);
                    case BackgroundType.CustomColor:
                        return DrawingPage.BackgroundColor;
                }
                return Colors.White;
            }
        }

        [ViewModelProperty("MasterBackgroundColor")]
        public Color? MasterBackgroundColor
        {
            // Chooses between the standard and the CUD master colour from the main window view
            // model's IsCudEnabled flag, fetched by name through AppService on each read.
            get
            {
                MainWindowViewModel vm = AppService.GetViewModel<MainWindowViewModel>("WhiteBoard.View.MainWindowViewModel");
                if (!vm.IsCudEnabled)
                {
                    return SettingModel.UserProperties.General.MasterStandardBackgroundColor;
                }
                return SettingModel.UserProperties.General.MasterCudBackgroundColor;
            }
        }

        [ViewModelProperty("MasterBackgroundTemplateNumber")]
        public int MasterBackgroundTemplateNumber
        {
            // Same switch as MasterBackgroundColor, choosing the standard or CUD master template
            // number.
            get
            {
                MainWindowViewModel vm = AppService.GetViewModel<MainWindowViewModel>("WhiteBoard.View.MainWindowViewModel");
                if (!vm.IsCudEnabled)
                {
                    return SettingModel.UserProperties.General.MasterStandardBackgroundTemplateNumber;
                }
                return SettingModel.UserProperties.General.MasterCudBackgroundTemplateNumber;
            }
        }

        public IDrawingPage DrawingPage
        {
            get { return _drawPage; }
        }

        public bool CanZoomIn
        {
            // Matches the upper bound used by Zoom, so CanZoomIn turns false exactly at
            // MAX_MAGNIFICATION.
            get { return _magnification < MAX_MAGNIFICATION; }
        }

        public bool CanZoomOut
        {
            // Zoom never goes below 1.0, so CanZoomOut is true only while the page is enlarged.
            get { return _magnification > 1.0f; }
        }

        /// <summary>
        /// Scroll position of the zoomed view. Zoom(double, Point, DrawingForm) adds it to a cursor
        /// location before dividing by the magnification to get unmagnified page coordinates.
        /// </summary>
        public System.Drawing.Point ViewportLocation { get; set; }

        public bool CanUndo
        {
            get { return _editHistory.CanUndo; }
        }

        public bool CanRedo
        {
            get { return _editHistory.CanRedo; }
        }

        public int UndoableCount
        {
            get { return _editHistory.UndoableCount; }
        }

        public int RedoableCount
        {
            get { return _editHistory.RedoableCount; }
        }

        /// <summary>
        /// Guards the top-level DrawingObjects list, and the writers here hold it with an infinite
        /// timeout. Group view models carry a separate lock for their member lists, which erasing
        /// and ungrouping take on their own.
        /// </summary>
        internal ReaderWriterLock DrawingObjectsRWLock
        {
            get;
            private set;
        }

        /// <summary>
        /// Set by the collection-changed handler; nothing in this class clears it.
        /// </summary>
        public bool IsDirtyForProjectAutoSave
        {
            get;
            set;
        }

        /// <summary>
        /// Set by the collection-changed handler and also by EraseDrawingObject when a group member
        /// is erased, since that changes no top-level list.
        /// </summary>
        public bool IsDirtyForPageThumbnail
        {
            get;
            set;
        }

        /// <summary>
        /// Tick count of the last top-level list change, converted to int.
        /// </summary>
        public int LastUpdateTime
        {
            get;
            set;
        }

        public int GetDrawingObjectCount()
        {
            return GetDrawingObjectCount(null);
        }

        /// <summary>
        /// With a type, counts top-level objects of that type and does not look inside groups;
        /// without one, returns the top-level count. For example, a group of five strokes counts as
        /// one object, and as zero strokes.
        /// </summary>
        public int GetDrawingObjectCount(DrawingObjectType? type)
        {
            int count = 0;
            if (type != null)
            {
                foreach (DrawingObjectViewModel vm in DrawingObjects)
                {
                    if (vm.Type == type.Value)
                    {
                        count++;
                    }
                }
            }
            else
            {
                count += DrawingObjects.Count;
            }
            return count;
        }

        #region Add/Remove/Clear DrawingObjectViewModel

        /// <summary>
        /// The history entry is added before the insert. It gets an Index only when insertIndex is
        /// 0 or more, so redo re-inserts at that index if it still fits and otherwise appends. With
        /// -1 the entry has no index and redo always appends.
        /// </summary>
        public void InsertDrawingObject(DrawingObjectViewModel vm, int insertIndex, bool editHistroy)
        {
            if (editHistroy)
            {
                AddDrawingObjectEditHistoryEntry ens = new AddDrawingObjectEditHistoryEntry(vm);
                if (insertIndex >= 0)
                {
                    ens.Index = insertIndex;
                }
                _editHistory.Add(ens);
                Parent.Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory"));
            }
            try
            {
                // The insert runs under the top-level write lock; finally releases it even if the
                // insert throws.
                DrawingObjectsRWLock.AcquireWriterLock(Timeout.Infinite);
                if (insertIndex >= 0)
                {
                    DrawingObjects.Insert(insertIndex, vm);
                }
                else
                {
                    DrawingObjects.Add(vm);
                }
            }
            finally
            {
                DrawingObjectsRWLock.ReleaseWriterLock();
            }
        }

        public void AddDrawingObject(DrawingObjectViewModel vm, bool editHistroy)
        {
            InsertDrawingObject(vm, -1, editHistroy);
        }

        /// <summary>
        /// Overloads without the flag always record history.
        /// </summary>
        public void AddDrawingObject(DrawingObjectViewModel vm)
        {
            InsertDrawingObject(vm, -1, true);
        }

        public void AddDrawingObjects(IEnumerable<DrawingObjectViewModel> vms)
        {
            AddDrawingObjects(vms, true);
        }

        /// <summary>
        /// One AddDrawingObject entry is pushed per object rather than a single group. The menu
        /// message is raised even when no history is recorded.
        /// </summary>
        public void AddDrawingObjects(IEnumerable<DrawingObjectViewModel> vms, bool editHistroy)
        {
            if (editHistroy)
            {
                foreach (DrawingObjectViewModel vm in vms)
                {
                    _editHistory.Add(new AddDrawingObjectEditHistoryEntry(vm));
                }
            }
            Parent.Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory"));
            try
            {
                DrawingObjectsRWLock.AcquireWriterLock(Timeout.Infinite);
                DrawingObjects.AddRange(vms);
            }
            finally
            {
                DrawingObjectsRWLock.ReleaseWriterLock();
            }
        }

        public bool RemoveDrawingObject(DrawingObjectViewModel vm, bool editHistroy)
        {
            // Deselects first, so a removed object does not stay marked as selected if undo brings
            // it back.
            vm.IsSelected = false;

            if (editHistroy)
            {
                _editHistory.Add(new RemoveDrawingObjectEditHistoryEntry(vm));
                Parent.Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory"));
            }
            try
            {
                DrawingObjectsRWLock.AcquireWriterLock(Timeout.Infinite);

                // Images are unloaded, and their size subtracted from the board's loaded total,
                // before removal. The result is whatever the collection's Remove returns.
                UnloadImage(vm);
                return DrawingObjects.Remove(vm);
            }
            finally
            {
                DrawingObjectsRWLock.ReleaseWriterLock();
            }
        }

        public bool RemoveDrawingObject(DrawingObjectViewModel vm)
        {
            return RemoveDrawingObject(vm, true);
        }

        public bool RemoveDrawingObject(int index, bool editHistroy)
        {
            // Out-of-range indices return false without touching history or the lock.
            if (index < 0 || index >= DrawingObjects.Count)
            {
                return false;
            }
            return RemoveDrawingObject(DrawingObjects[index], editHistroy);
        }

        public bool RemoveDrawingObject(int index)
        {
            return RemoveDrawingObject(index, true);
        }

        public void RemoveDrawingObjects(IEnumerable<DrawingObjectViewModel> vms)
        {
            RemoveDrawingObjects(vms, true);
        }

        /// <summary>
        /// Objects inside a group are first detached from that group. A group emptied this way is
        /// itself dropped from the top-level list. Removal entries are gathered into one
        /// EditHistoryGroup, which undo replays as a unit, and an empty batch adds nothing to
        /// history.
        /// </summary>
        public void RemoveDrawingObjects(IEnumerable<DrawingObjectViewModel> vms, bool editHistroy)
        {
            EditHistoryGroup group = new EditHistoryGroup();
            foreach (DrawingObjectViewModel vm in vms)
            {
                vm.IsSelected = false;
                if (vm.OwnerGroup != null)
                {
                    vm.OwnerGroup.DrawingObjects.Remove(vm);
                    // The group object is taken out under the write lock the moment its last
                    // member leaves, and it gets no history entry of its own here.
                    if (vm.OwnerGroup.DrawingObjects.Count == 0)
                    {
                        try
                        {
                            DrawingObjectsRWLock.AcquireWriterLock(Timeout.Infinite);
                            DrawingObjects.Remove(vm.OwnerGroup);
                        }
                        finally
                        {
                            DrawingObjectsRWLock.ReleaseWriterLock();
                        }
                    }
                }
                if (editHistroy)
                {
                    group.Add(new RemoveDrawingObjectEditHistoryEntry(vm));
                }
            }
            if (group.Count > 0)
            {
                _editHistory.Add(group);
            }
            Parent.Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory"));
            try
            {
                DrawingObjectsRWLock.AcquireWriterLock(Timeout.Infinite);

                // Images of every passed object, including those inside passed groups, are
                // unloaded before the top-level RemoveRange.
                UnloadImage(vms);

                DrawingObjects.RemoveRange(vms);
            }
            finally
            {
                DrawingObjectsRWLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Removes objects in Normal state, or every object when eraseLockedObj is true. An empty
        /// page returns at once with no message. Fading objects are removed but get no history
        /// entry, so undo does not bring them back.
        /// </summary>
        public void ClearDrawingObject(bool eraseLockedObj = false)
        {
            if (DrawingObjects.Count == 0)
            {
                return;
            }
            List<DrawingObjectViewModel> removeList = new List<DrawingObjectViewModel>();
            EditHistoryGroup group = new EditHistoryGroup();
            // Walking backwards records entries last-to-first. Undo replays a group in reverse,
            // and these entries are built without an index. So with objects A, B, C, undo re-adds
            // A, then B, then C at the end of the list, restoring their order.
            for (int i = DrawingObjects.Count - 1; i >= 0; --i)
            {
                DrawingObjectViewModel obj = DrawingObjects[i];
                obj.IsSelected = false;
                if (eraseLockedObj || obj.State == DrawingObjectState.Normal)
                {
                    removeList.Add(obj);
                    if (!obj.IsFade)
                    {
                        group.Add(new RemoveDrawingObjectEditHistoryEntry(obj));
                    }
                }
            }
            if (removeList.Count > 0)
            {
                try
                {
                    DrawingObjectsRWLock.AcquireWriterLock(Timeout.Infinite);
                    foreach (DrawingObjectViewModel vm in removeList)
                    {
                        UnloadImage(vm);
                        DrawingObjects.Remove(vm);
                    }
                }
                finally
                {
                    DrawingObjectsRWLock.ReleaseWriterLock();
                }
            }
            if (group.Count > 0)
            {
                _editHistory.Add(group);
            }
            Parent.Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory"));
        }

        public void RemoveDrawingObjectPackageHistory(IEnumerable<DrawingObjectViewModel> vms)
        {
            // Insert(0, …) stores the entries in reverse order of vms. Undo therefore replays them
            // in the order of vms, like ClearDrawingObject.
            EditHistoryGroup group = new EditHistoryGroup();
            foreach (DrawingObjectViewModel vm in vms)
            {
                vm.IsSelected = false;
                group.Insert(0, new RemoveDrawingObjectEditHistoryEntry(vm));
            }
            if (group.Count > 0)
            {
                _editHistory.Add(group);
            }
            try
            {
                DrawingObjectsRWLock.AcquireWriterLock(Timeout.Infinite);
                foreach (DrawingObjectViewModel vm in vms)
                {
                    UnloadImage(vm);
                    DrawingObjects.RemoveRange(vms);
                }
            }
            finally
            {
                DrawingObjectsRWLock.ReleaseWriterLock();
            }
            Parent.Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory"));
        }

        #endregion

        #region Group/Ungroup DrawingObjectViewModels

        /// <summary>
        /// Default overload: the new group is selected and history is recorded.
        /// </summary>
        public DrawingObjectGroupViewModel GroupDrawingObject(IList<DrawingObjectViewModel> objs, Graphics g = null)
        {
            return GroupDrawingObject(objs, true, true, g);
        }

        /// <summary>
        /// The whole group build runs under the top-level write lock, and its changes go into one
        /// EditHistoryGroup. The lock is released, and the menu message raised, in finally, so both
        /// happen even when GroupDrawingObjectInternal throws. With fewer than two objects it
        /// returns null, and an empty history group is still added when editHistroy is set.
        /// </summary>
        public DrawingObjectGroupViewModel GroupDrawingObject(IList<DrawingObjectViewModel> objs, bool isSelected, bool editHistroy, Graphics g = null)
        {
            try
            {
                EditHistoryGroup history = new EditHistoryGroup();
                DrawingObjectsRWLock.AcquireWriterLock(Timeout.Infinite);
                DrawingObjectGroupViewModel result = GroupDrawingObjectInternal(null, objs, isSelected, history, g);
                if (editHistroy)
                {
                    _editHistory.Add(history);
                }
                return result;
            }
            finally
            {
                DrawingObjectsRWLock.ReleaseWriterLock();
                if (editHistroy)
                {
                    Parent.Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory"));
                }
            }
        }

        /// <summary>
        /// Flattens the selection, takes the members out of the top-level list, sizes the group and
        /// re-parents each member. groupObj is null for a new group, or is an existing group object
        /// to reuse, as RegroupDrawingObject does. History records nested ungroups, member
        /// removals, member property changes, the Group entry and then the group's Add, and undo
        /// walks them back in reverse.
        /// </summary>
        private DrawingObjectGroupViewModel GroupDrawingObjectInternal(DrawingObjectGroupViewModel groupObj, IList<DrawingObjectViewModel> objs, bool isSelected, EditHistoryGroup historyGroup, Graphics g = null)
        {
            if (objs == null || objs.Count < 2)
            {
                return null;
            }
            // penId comes from the last object in objs, which the reverse loop visits first. It
            // becomes the group's owner only when the group is selected.
            PenID? penId = null;
            List<DrawingObjectViewModel> alignedObjs = new List<DrawingObjectViewModel>();
            // Nested groups are dissolved with adjustBounds false, and their members are taken in,
            // so groups never nest. The reverse walk fills alignedObjs last-to-first, and the
            // member loop below walks it backwards again, so members end up in the order of objs.
            for (int i = objs.Count - 1; i >= 0; --i)
            {
                DrawingObjectViewModel vm = objs[i];
                if (penId == null)
                {
                    penId = vm.OwnerId;
                }
                DrawingObjectGroupViewModel obj = vm as DrawingObjectGroupViewModel;
                if (obj != null)
                {
					for (int j = obj.DrawingObjects.Count - 1; j >= 0; --j) 
                    {
						alignedObjs.Add(obj.DrawingObjects[j]);
					}
                    obj.IsSelected = false;
                    UngroupDrawingObjectInternal(obj, false, historyGroup, false);
                }
                else
                {
                    alignedObjs.Add(vm);
                }
            }
            // The group's bounds are taken from all members before anything is removed or changed.
            RectangleF boundsF = DrawingObjectViewModel.GetDrawingObjectBounds(alignedObjs);
            for (int i = 0; i < alignedObjs.Count; i++)
            {
                // Each member is removed from the top-level list with its index recorded, so undo
                // re-inserts it where it stood. Members of a dissolved nested group were put back
                // at top level by that ungroup and are found here too. An exception here is
                // ignored, and that member just gets no removal entry.
                try
                {
                    int count = DrawingObjects.IndexOf(alignedObjs[i]);
                    if (count >= 0)
                    {
                        DrawingObjects.RemoveAt(count);
                        historyGroup.Add(new RemoveDrawingObjectEditHistoryEntry(alignedObjs[i], count));
                    }
                }
                catch (Exception)
                {
                }
            }
            Rect bounds = boundsF.ToRect();
            // The group is padded to at least 40 on each axis while keeping its centre. For
            // example, a selection 10 wide at X=100 becomes X=85, width 40.
            if (bounds.Width < 40.0f)
            {
                bounds.X -= ((40.0f - bounds.Width) / 2);
                bounds.Width = 40.0f;
            }
            if (bounds.Height < 40.0f)
            {
                bounds.Y -= ((40.0f - bounds.Height) / 2);
                bounds.Height = 40.0f;
            }

            // A new group starts with OriginalBounds equal to Bounds. A reused group gets both
            // through SetProperty, so undo restores its earlier bounds.
            if (groupObj == null)
            {
                groupObj = new DrawingObjectGroupViewModel
                {
                    OriginalBounds = bounds,
                    Bounds = bounds,
                };
            }
            else
            {
                groupObj.SetProperty(historyGroup, () => groupObj.OriginalBounds, bounds);
                groupObj.SetProperty(historyGroup, () => groupObj.Bounds, bounds);
            }
            groupObj.IsSelected = isSelected;
            // Only a selected group keeps an owning pen; an unselected one is left without an
            // owner.
            groupObj.OwnerId = isSelected ? penId : null;
            for (int i = alignedObjs.Count - 1; i >= 0; --i)
            {
                DrawingObjectViewModel obj = alignedObjs[i];
                // Strokes keep their stroke data and record how far Bounds has moved and grown
                // from OriginalBounds. For example, OriginalBounds (0,0,100,50) and Bounds
                // (20,10,200,100) give PositionOffset (20,10) and SizeOffset (100,50).
                if (obj.Type == DrawingObjectType.Stroke)
                {
                    obj.SetProperty(historyGroup, () => obj.PositionOffset, new Point(obj.Bounds.X - obj.OriginalBounds.X, obj.Bounds.Y - obj.OriginalBounds.Y));
                    obj.SetProperty(historyGroup, () => obj.SizeOffset, new Point(obj.Bounds.Width - obj.OriginalBounds.Width, obj.Bounds.Height - obj.OriginalBounds.Height));
                }
                else if (obj.Type == DrawingObjectType.Shape)
                {
                    ShapeDrawingObjectViewModel shapeObj = (ShapeDrawingObjectViewModel)obj;
                    // Shapes take their current bounds as both OriginalBounds and Bounds. A line
                    // instead uses the rectangle spanned by its endpoints, widened to at least 1
                    // on each axis so a horizontal or vertical line still has area.
                    Rect originalBounds = obj.Bounds;
                    if (shapeObj.ShapeType == ShapeType.Line)
                    {
                        LineDrawingObjectViewModel lineObj = (LineDrawingObjectViewModel)obj;
                        originalBounds = new Rect(lineObj.StartPosition, lineObj.EndPosition);
                        originalBounds.Width = Math.Max(originalBounds.Width, 1);
                        originalBounds.Height = Math.Max(originalBounds.Height, 1);
                    }
                    obj.SetProperty(historyGroup, () => obj.OriginalBounds, originalBounds);
                    obj.SetProperty(historyGroup, () => obj.Bounds, originalBounds);
                }
                else if (obj.Type == DrawingObjectType.Image)
                {
                    ImageDrawingObjectViewModel imageObj = (ImageDrawingObjectViewModel)obj;
                    // Images keep their pre-group OriginalBounds in OriginalBounds2, assigned
                    // directly rather than through history; UngroupDrawingObjectInternal casts it
                    // back to a Rect. OriginalBounds then becomes the current Bounds.
                    imageObj.OriginalBounds2 = obj.OriginalBounds;
                    obj.SetProperty(historyGroup, () => obj.OriginalBounds, obj.Bounds);
                }
                else if (obj.Type == DrawingObjectType.Text)
                {
                    // Text records its size change as SizeOffset and saves OriginalBounds in
                    // OriginalBounds2. OriginalBounds then moves to the current position while
                    // keeping the original width and height.
                    obj.SetProperty(historyGroup, () => obj.SizeOffset, new Point(obj.Bounds.Width - obj.OriginalBounds.Width, obj.Bounds.Height - obj.OriginalBounds.Height));
                    TextDrawingObjectViewModel textObj = (TextDrawingObjectViewModel)obj;
                    textObj.OriginalBounds2 = obj.OriginalBounds;
                    Rect originalBounds = new Rect(obj.Bounds.X, obj.Bounds.Y, obj.OriginalBounds.Width, obj.OriginalBounds.Height);
                    obj.SetProperty(historyGroup, () => obj.OriginalBounds, originalBounds);
                }

                // Members lose selection and pen ownership, so only the group itself is selectable
                // and owned.
                obj.IsSelected = false;
                obj.OwnerId = null;
                obj.SetProperty(historyGroup, () => obj.OwnerGroup, groupObj);
                groupObj.DrawingObjects.Add(obj);
            }
            // The Group entry carries the member list. Undoing it clears the group's members, and
            // redoing it adds them back.
            historyGroup.Add(new GroupDrawingObjectEditHistoryEntry(groupObj, groupObj.DrawingObjects));

            // The group is appended at the end of the top-level list, so it is drawn above objects
            // that were not grouped.
            DrawingObjects.Add(groupObj);
            historyGroup.Add(new AddDrawingObjectEditHistoryEntry(groupObj));

            return groupObj;
        }

        public void UngroupDrawingObject(DrawingObjectViewModel vm, Graphics g = null)
        {
            // Default overload: the freed members are selected and history is recorded.
            UngroupDrawingObject(vm, true, true, g);
        }

        public void UngroupDrawingObject(DrawingObjectViewModel vm, bool isSelected, bool editHistroy, Graphics g = null)
        {
            try
            {
                EditHistoryGroup history = new EditHistoryGroup();
                DrawingObjectsRWLock.AcquireWriterLock(Timeout.Infinite);
                // Runs under the top-level write lock. History and the menu message are produced
                // only when editHistroy is set; the lock is always released in finally.
                UngroupDrawingObjectInternal(vm, isSelected, history, true, g);
                if (editHistroy)
                {
                    _editHistory.Add(history);
                    Parent.Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory"));
                }
            }
            finally
            {
                DrawingObjectsRWLock.ReleaseWriterLock();
            }
        }

        private void UngroupDrawingObjectInternal(DrawingObjectViewModel vm, bool isSelected, EditHistoryGroup historyGroup, bool adjustBounds = true, Graphics g = null)
        {
            // Does nothing for a non-group, or for a group that is not in the top-level list. The
            // group's index is kept so its members can take its place.
            DrawingObjectGroupViewModel groupObj = vm as DrawingObjectGroupViewModel;
            if (groupObj == null)
            {
                return;
            }
            int index = DrawingObjects.IndexOf(groupObj);
            if (index < 0)
            {
                return;
            }
            DrawingObjects.Remove(groupObj);
            // The group's removal is recorded first, so it is the last step undone and the group
            // reappears after its members are pulled back out.
            historyGroup.Add(new RemoveDrawingObjectEditHistoryEntry(groupObj));

            // groupCenter is read once, before any member changes, and objCenter per member before
            // its bounds are touched. Both pivots therefore refer to the layout as it was grouped.
            Point groupCenter = groupObj.Bounds.Center();
            for (int i = 0; i < groupObj.DrawingObjects.Count; i++)
            {
                DrawingObjectViewModel obj = groupObj.DrawingObjects[i];
                Point objCenter = obj.Bounds.Center();

                obj.IsSelected = isSelected;
                obj.OwnerId = isSelected ? groupObj.OwnerId : null;
                // With adjustBounds, small members are first enlarged by GetAdjustedBounds, then
                // measured again below.
                if (adjustBounds)
                {
                    Rect adjRect = GetAdjustedBounds(obj);
                    obj.SetProperty(historyGroup, () => obj.Bounds, adjRect);
                }
                if (obj.Type == DrawingObjectType.Stroke)
                {
                    StrokeDrawingObjectViewModel strokeObj = (StrokeDrawingObjectViewModel)obj;

                    // The two RotateAt calls use opposite angles, so their product is a pure
                    // translation. The member's rectangle keeps its size and is only shifted,
                    // while the group angle is added to the member's own angle below.
                    using (GraphicsPath path = new GraphicsPath())
                    using (DrawingMatrix mat = new DrawingMatrix())
                    {
                        path.AddRectangle(obj.Bounds.ToRectangleF());
                        mat.RotateAt((float)groupObj.RotationAngle, groupCenter.ToDrawingPointF());
                        mat.RotateAt(-(float)groupObj.RotationAngle, objCenter.ToDrawingPointF());
                        path.Transform(mat);
                        Rect bounds = path.GetBounds().ToRect();
                        // Strokes and images are kept at least 40×40 when adjusting bounds.
                        if (adjustBounds)
                        {
                            bounds.Width = Math.Max(bounds.Width, 40);
                            bounds.Height = Math.Max(bounds.Height, 40);
                        }
                        obj.SetProperty(historyGroup, () => obj.Bounds, bounds);
                    }
                    // RotationAngle2, when set, takes precedence over RotationAngle as the
                    // member's own angle. For example, a member at 10° inside a group at 30° ends
                    // at 40°.
                    double rotationAngle = (obj.RotationAngle2 ?? obj.RotationAngle) + groupObj.RotationAngle;
                    obj.SetProperty(historyGroup, () => obj.RotationAngle, rotationAngle);
                }
                else if (obj.Type == DrawingObjectType.Shape)
                {
                    ShapeDrawingObjectViewModel shapeObj = (ShapeDrawingObjectViewModel)obj;
                    if (shapeObj.ShapeType == ShapeType.Line)
                    {
                        // Lines carry no angle, so both endpoints are rotated about the group
                        // centre and the bounds rebuilt from them. For example, a line from (0,0)
                        // to (10,0) in a group rotated 90° about (0,0) ends at (0,10).
                        LineDrawingObjectViewModel lineObj = (LineDrawingObjectViewModel)obj;
                        using (GraphicsPath path = new GraphicsPath())
                        using (DrawingMatrix mat = new DrawingMatrix())
                        using (Pen pen = DrawingObjectDrawer.CreateLineDrawPen(lineObj))
                        {
                            path.AddLine(lineObj.StartPosition.ToDrawingPointF(), lineObj.EndPosition.ToDrawingPointF());
                            mat.RotateAt((float)groupObj.RotationAngle, groupObj.Bounds.Center().ToDrawingPointF());
                            path.Transform(mat);
                            lineObj.SetProperty(historyGroup, () => lineObj.StartPosition, path.PathPoints[0].ToWindowsPoint());
                            lineObj.SetProperty(historyGroup, () => lineObj.EndPosition, path.PathPoints[1].ToWindowsPoint());
                            Rect bounds = new Rect(lineObj.StartPosition, lineObj.EndPosition);
                            lineObj.SetProperty(historyGroup, () => obj.OriginalBounds, bounds);
                            lineObj.SetProperty(historyGroup, () => obj.Bounds, bounds);
                        }
                    }
                    else
                    {
                        using (GraphicsPath path = new GraphicsPath())
                        using (DrawingMatrix mat = new DrawingMatrix())
                        {
                            // Other shapes use their ellipse path, also shifted by the
                            // opposite-angle pair. The minimum size is 20 for ellipses, rectangles
                            // and triangles and 40 for other shapes.
                            path.AddEllipse(obj.Bounds.ToRectangleF());
                            mat.RotateAt((float)groupObj.RotationAngle, groupCenter.ToDrawingPointF());
                            mat.RotateAt(-(float)groupObj.RotationAngle, objCenter.ToDrawingPointF());
                            path.Transform(mat);
                            Rect bounds = path.GetBounds().ToRect();
                            if (adjustBounds)
                            {
                                int size = 40;
                                if (shapeObj.ShapeType == ShapeType.Ellipse || shapeObj.ShapeType == ShapeType.Rectangle || shapeObj.ShapeType == ShapeType.Triangle)
                                {
                                    size = 20;
                                }
                                bounds.Width = Math.Max(bounds.Width, size);
                                bounds.Height = Math.Max(bounds.Height, size);
                            }
                            obj.SetProperty(historyGroup, () => obj.OriginalBounds, bounds);
                            obj.SetProperty(historyGroup, () => obj.Bounds, bounds);
                        }
                        double rotationAngle = (obj.RotationAngle2 ?? obj.RotationAngle) + groupObj.RotationAngle;
                        obj.SetProperty(historyGroup, () => obj.RotationAngle, rotationAngle);
                    }
                }
                else if (obj.Type == DrawingObjectType.Image)
                {
                    ImageDrawingObjectViewModel imageObj = (ImageDrawingObjectViewModel)obj;

                    using (GraphicsPath path = new GraphicsPath())
                    using (DrawingMatrix mat = new DrawingMatrix())
                    {
                        path.AddRectangle(obj.Bounds.ToRectangleF());
                        mat.RotateAt((float)groupObj.RotationAngle, groupCenter.ToDrawingPointF());
                        mat.RotateAt(-(float)groupObj.RotationAngle, objCenter.ToDrawingPointF());
                        path.Transform(mat);
                        Rect bounds = path.GetBounds().ToRect();
                        if (adjustBounds)
                        {
                            bounds.Width = Math.Max(bounds.Width, 40);
                            bounds.Height = Math.Max(bounds.Height, 40);
                        }
                        // OriginalBounds comes back from OriginalBounds2, saved when the image was
                        // grouped, which is then cleared; both changes are recorded for undo.
                        obj.SetProperty(historyGroup, () => obj.OriginalBounds, (Rect)imageObj.OriginalBounds2);
                        obj.SetProperty(historyGroup, () => imageObj.OriginalBounds2, null);
                        obj.SetProperty(historyGroup, () => obj.Bounds, bounds);
                    }
                    double rotationAngle = (obj.RotationAngle2 ?? obj.RotationAngle) + groupObj.RotationAngle;
                    obj.SetProperty(historyGroup, () => obj.RotationAngle, rotationAngle);
                }
                else if (obj.Type == DrawingObjectType.Text)
                {
                    TextDrawingObjectViewModel textObj = (TextDrawingObjectViewModel)obj;

                    using (GraphicsPath path = new GraphicsPath())
                    using (DrawingMatrix mat = new DrawingMatrix())
                    {
                        // Text is shifted like the other members but gets no minimum size, and its
                        // OriginalBounds is restored from OriginalBounds2.
                        path.AddRectangle(obj.Bounds.ToRectangleF());
                        mat.RotateAt((float)groupObj.RotationAngle, groupCenter.ToDrawingPointF());
                        mat.RotateAt(-(float)groupObj.RotationAngle, objCenter.ToDrawingPointF());
                        path.Transform(mat);
                        Rect bounds = path.GetBounds().ToRect();

                        obj.SetProperty(historyGroup, () => obj.OriginalBounds, (Rect)textObj.OriginalBounds2);
                        obj.SetProperty(historyGroup, () => textObj.OriginalBounds2, null);
                        obj.SetProperty(historyGroup, () => obj.Bounds, bounds);
                    }
                    double rotationAngle = (obj.RotationAngle2 ?? obj.RotationAngle) + groupObj.RotationAngle;
                    obj.SetProperty(historyGroup, () => obj.RotationAngle, rotationAngle);
                }

                // Clearing the grouping fields through SetProperty lets undo restore them when the
                // ungroup is reverted.
                obj.SetProperty(historyGroup, () => obj.PositionOffset, null);
                obj.SetProperty(historyGroup, () => obj.SizeOffset, null);
                obj.SetProperty(historyGroup, () => obj.OwnerGroup, null);
                obj.SetProperty(historyGroup, () => obj.RotationAngle2, null);
                // Inserting at index + i puts the members, in their group order, where the group
                // stood.
                DrawingObjects.Insert(index + i, obj);
                historyGroup.Add(new AddDrawingObjectEditHistoryEntry(obj));
            }
            // The Ungroup entry is built from groupObj.DrawingObjects before that list is cleared
            // under the group's own lock.
            historyGroup.Add(new UngroupDrawingObjectEditHistoryEntry(groupObj, groupObj.DrawingObjects));
            try
            {
                groupObj.DrawingObjectsRWLock.AcquireWriterLock(Timeout.Infinite);
                groupObj.DrawingObjects.Clear();
            }
            finally
            {
                groupObj.DrawingObjectsRWLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Enlarges a member whose width or height is below 20 (ellipse, rectangle, triangle) or 40
        /// (other types), keeping the aspect ratio of OriginalBounds. Lines and text are returned
        /// unchanged.
        /// </summary>
        private Rect GetAdjustedBounds(DrawingObjectViewModel obj)
        {
            Rect result = obj.Bounds;
            int designatedSize = 40;
            if (obj.Type == DrawingObjectType.Shape)
            {
                ShapeDrawingObjectViewModel shapeObj = (ShapeDrawingObjectViewModel)obj;
                if (shapeObj.ShapeType == ShapeType.Line)
                {
                    return result;
                }
                if (shapeObj.ShapeType == ShapeType.Ellipse || shapeObj.ShapeType == ShapeType.Rectangle || shapeObj.ShapeType == ShapeType.Triangle)
                {
                    designatedSize = 20;
                }
            }
            else if (obj.Type == DrawingObjectType.Text)
            {
                return result;
            }
            // The shorter side is set to the minimum and the other side follows the original
            // ratio. For example, Bounds 10×30 with OriginalBounds 50×150 and minimum 40 becomes
            // 40×120.
            if (obj.Bounds.Width < designatedSize || obj.Bounds.Height < designatedSize)
            {
                Rectangle screenBounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                double originalWidth = obj.OriginalBounds.Width;
                double originalHeight = obj.OriginalBounds.Height;
                if (obj.Bounds.Width < obj.Bounds.Height)
                {
                    result.Width = designatedSize;
                    result.Height = result.Width * originalHeight / originalWidth;
                }
                else
                {
                    result.Height = designatedSize;
                    result.Width = result.Height * originalWidth / originalHeight;
                }
                // The enlarged box is then pushed back inside the primary screen. X=-10 becomes
                // the screen's left edge, and a box whose right edge is 25 past the screen's right
                // edge moves 25 left.
                if (result.X < screenBounds.X)
                {
                    result.X = screenBounds.X;
                }
                else if (result.Right > screenBounds.Right)
                {
                    result.X -= (result.Right - screenBounds.Right);
                }
                if (result.Y < screenBounds.Y)
                {
                    result.Y = screenBounds.Y;
                }
                else if (result.Bottom > screenBounds.Bottom)
                {
                    result.Y -= (result.Bottom - screenBounds.Bottom);
                }
            }
            return result;
        }

        /// <summary>
        /// Rebuilds a group in place with the same group object. Its angle is set to 0 during the
        /// rebuild, so every RotateAt pair is an identity and members keep their bounds; the angle
        /// is restored afterwards. All changes land in the caller's historyGroup.
        /// </summary>
        public void RegroupDrawingObject(DrawingObjectGroupViewModel groupObj, bool isSelected, EditHistoryGroup historyGroup)
        {
            List<DrawingObjectViewModel> groupedObjs = new List<DrawingObjectViewModel>(groupObj.DrawingObjects);
            double angle = groupObj.RotationAngle;
            groupObj.RotationAngle = 0.0;
            UngroupDrawingObjectInternal(groupObj, isSelected, historyGroup, false);
            GroupDrawingObjectInternal(groupObj, groupedObjs, isSelected, historyGroup);
            groupObj.RotationAngle = angle;
        }

        #endregion

        #region Erase Operations

        public void StartEraseDrawingObject(PenID penId)
        {
            // Starting twice for the same pen keeps the existing session and its collected
            // objects.
            if (_erasingObjDict.ContainsKey(penId))
            {
                return;
            }
            _erasingObjDict.Add(penId, new List<ErasingObject>());
        }

        /// <summary>
        /// Turns one pen's erase session into history. Whole erased objects are already gone from
        /// their lists and only need a Remove entry. Partially erased strokes are replaced by one
        /// object per remaining stroke. The session is removed at the end and a non-empty group is
        /// pushed as a single history entry.
        /// </summary>
        public void EndEraseDrawingObject(PenID penId, Graphics g = null)
        {
            List<ErasingObject> objs;
            if (!_erasingObjDict.TryGetValue(penId, out objs))
            {
                return;
            }
            EditHistoryGroup group = new EditHistoryGroup();
            foreach (ErasingObject obj in objs)
            {
                // Clears the selection and the erase claims on both copies and on their groups, so
                // other pens can erase these objects again.
                obj.Original.IsSelected = false;
                obj.Original.ErasingId = null;
                if (obj.Original.OwnerGroup != null)
                {
                    obj.Original.OwnerGroup.ErasingId = null;
                }
                if (obj.Modified != null)
                {
                    obj.Modified.IsSelected = false;
                    obj.Modified.ErasingId = null;
                    if (obj.Modified.OwnerGroup != null)
                    {
                        obj.Modified.OwnerGroup.ErasingId = null;
                    }
                }
                //根据擦除范围分割线条
                if (obj.Modified != null)
                {
                    // Passes both the live stroke and its pre-erase clone to the history's replace
                    // methods before the live stroke leaves the collection.
                    _editHistory.ReplaceUndoDrawingObject(obj.Modified, obj.Original);
                    _editHistory.ReplaceRedoDrawingObject(obj.Modified, obj.Original);
                    //按笔画进行擦除
                    if (obj.Modified.Type == DrawingObjectType.Stroke)
                    {
                        StrokeDrawingObjectViewModel modifiedObj = (StrokeDrawingObjectViewModel)obj.Modified;
                        DrawingObjectGroupViewModel ownerGroup = modifiedObj.OwnerGroup as DrawingObjectGroupViewModel;
                        // A partially erased stroke may sit inside a group. In that case the
                        // group's member list and lock are used, and the group's bounds are locked
                        // while members change.
                        var collection = ownerGroup != null ? modifiedObj.OwnerGroup.DrawingObjects : DrawingObjects;
                        var rw = ownerGroup != null ? modifiedObj.OwnerGroup.DrawingObjectsRWLock : DrawingObjectsRWLock;
                        StrokeDrawingObjectViewModel orgStrokeObj = (StrokeDrawingObjectViewModel)obj.Original;
                        int position = collection.IndexOf(modifiedObj);
                        if (position >= 0)
                        {
                            try
                            {
                                if (ownerGroup != null)
                                {
                                    ownerGroup.LockBounds();
                                }
                                rw.AcquireWriterLock(Timeout.Infinite);
                                // The live stroke is removed, and the removal is recorded for the
                                // pre-erase clone at the index captured when erasing began. Undo
                                // therefore brings back the stroke as it was before the gesture.
                                collection.RemoveAt(position);
                                group.Add(new RemoveDrawingObjectEditHistoryEntry(obj.Original, obj.OriginalIndex));
                                // Remaining strokes are split into separate objects, inserted in
                                // order where the original stood with indexed Add entries. A
                                // stroke erased down to nothing leaves only the removal.
                                if (modifiedObj.Strokes.Count > 0)
                                {
                                    List<StrokeDrawingObjectViewModel> newObjs = DivideStrokeDrawingObject(modifiedObj, orgStrokeObj, g);
                                    if (newObjs != null && newObjs.Count > 0)
                                    {
                                        //这里要同时插入被分割的线条
                                        for (int i = 0; i < newObjs.Count; ++i)
                                        {
                                            collection.Insert(position + i, newObjs[i]);
                                            group.Add(new AddDrawingObjectEditHistoryEntry(newObjs[i], position + i));
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                            finally
                            {
                                // Any exception above is ignored. The finally always releases the
                                // lock and unlocks the group's bounds.
                                rw.ReleaseWriterLock();
                                if (ownerGroup != null)
                                {
                                    ownerGroup.UnlockBounds();
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Whole-object erases already took the object out of its list in
                    // EraseDrawingObject, so only the history entry is added here.
                    group.Add(new RemoveDrawingObjectEditHistoryEntry(obj.Original, obj.OriginalIndex));
                }

                //删除所属组
                DrawingObjectViewModel eraseObj = obj.Modified != null ? obj.Modified : obj.Original;
                // If the erase emptied the owning group, the group is removed from the top-level
                // list and its removal is recorded at its index.
                if (eraseObj.OwnerGroup != null)
                {
                    DrawingObjectGroupViewModel ownerGroup = eraseObj.OwnerGroup;
                    if (ownerGroup.DrawingObjects.Count == 0)
                    {
                        try
                        {
                            DrawingObjectsRWLock.AcquireWriterLock(Timeout.Infinite);
                            int index = DrawingObjects.IndexOf(ownerGroup);
                            if (index >= 0)
                            {
                                DrawingObjects.RemoveAt(index);
                                group.Add(new RemoveDrawingObjectEditHistoryEntry(ownerGroup, index));
                            }
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            DrawingObjectsRWLock.ReleaseWriterLock();
                        }
                    }
                }

            }
            // The session ends even when nothing was recorded; an empty history group is
            // discarded, and then no menu message is raised.
            _erasingObjDict.Remove(penId);
            if (group.Count > 0)
            {
                _editHistory.Add(group);
                Parent.Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory"));
            }
        }

        /// <summary>
        /// 分割笔画
        /// </summary>
        /// <param name="strokeObj"></param>
        /// <param name="orgStrokeObj"></param>
        /// <param name="g"></param>
        /// <returns></returns>
        private List<StrokeDrawingObjectViewModel> DivideStrokeDrawingObject(StrokeDrawingObjectViewModel strokeObj, StrokeDrawingObjectViewModel orgStrokeObj, Graphics g = null)
        {
            // Builds one stroke view model per remaining stroke of a partially erased object, so
            // each piece keeps the position, scale and rotation the whole object had. Two copies
            // are worked on: strokes stays in the object's original coordinates and yields each
            // OriginalBounds, and adjBoundsStrokes is moved to the displayed scale and offset and
            // yields each Bounds.
            List<StrokeDrawingObjectViewModel> result = new List<StrokeDrawingObjectViewModel>();
            double offsetX;
            double offsetY;
            double wRate;
            double hRate;
            StrokeCollection strokes;
            StrokeCollection adjBoundsStrokes;
            try
            {
                // Geometry is read and strokes cloned under the reader lock, so the values stay
                // consistent with each other.
                strokeObj.StrokesRWLock.AcquireReaderLock(Timeout.Infinite);
                offsetX = strokeObj.Bounds.X - strokeObj.OriginalBounds.X;
                offsetY = strokeObj.Bounds.Y - strokeObj.OriginalBounds.Y;
                wRate = strokeObj.Bounds.Width / strokeObj.OriginalBounds.Width;
                hRate = strokeObj.Bounds.Height / strokeObj.OriginalBounds.Height;
                strokes = strokeObj.Strokes.Clone();
                // Two-point strokes whose points round to the same pixel are dropped. Walking
                // backwards keeps RemoveAt from shifting strokes not yet checked.
                for (int i = strokes.Count - 1; i >= 0; --i)
                {
                    if (strokes[i].StylusPoints.Count == 2)
                    {
                        System.Drawing.Point p1 = strokes[i].StylusPoints[0].ToDrawingPoint();
                        System.Drawing.Point p2 = strokes[i].StylusPoints[1].ToDrawingPoint();
                        if (p1 == p2)
                        {
                            strokes.RemoveAt(i);
                        }
                    }
                }
                // Cloned after filtering, so index i refers to the same stroke in both copies.
                adjBoundsStrokes = strokes.Clone();
            }
            finally
            {
                strokeObj.StrokesRWLock.ReleaseReaderLock();
            }
            // When g is supplied, outlines of the original bounds, the current bounds and each
            // stroke are drawn onto it in distinct colours; nothing else depends on g.
            if (g != null)
            {
                using (Pen pen = new Pen(System.Drawing.Color.Red, 1))
                {
                    g.DrawRectangle(pen, strokeObj.OriginalBounds.ToRectangle());
                }
                using (Pen pen = new Pen(System.Drawing.Color.Blue, 1))
                {
                    g.DrawRectangle(pen, strokeObj.Bounds.ToRectangle());
                }
                using (Pen pen = new Pen(System.Drawing.Color.Green, 1))
                {
                    g.DrawRectangle(pen, strokeObj.Strokes.GetBounds().ToRectangle());
                    pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    foreach (Stroke s in strokeObj.Strokes)
                    {
                        g.DrawRectangle(pen, s.GetBounds().ToRectangle());
                    }
                }
            }
            {
                // For each piece, a rotation by -angle about its own centre is followed by +angle
                // about the centre of the whole original stroke set. The product is a pure
                // translation. Rotating the moved piece by angle about its new centre then gives
                // the same result as rotating it about the original centre.
                Point orgCenter = orgStrokeObj.Strokes.GetBounds().Center();
                foreach (Stroke s in strokes)
                {
                    Point center = s.GetBounds().Center();
                    double? rotationAngle = strokeObj.RotationAngle2;
                    double angle = rotationAngle.HasValue ? rotationAngle.Value : strokeObj.RotationAngle;
                    Matrix mat = new Matrix();
                    mat.RotateAt(-angle, center.X, center.Y);
                    mat.RotateAt(angle, orgCenter.X, orgCenter.Y);
                    s.Transform(mat, true);
                    if (g != null)
                    {
                        using (Pen pen = new Pen(System.Drawing.Color.Brown, 1))
                        {
                            g.DrawRectangle(pen, s.GetBounds().ToRectangle());
                        }
                    }
                }
            }
            {
                // Scales the display copy about the OriginalBounds origin by the current size
                // ratio. For example, OriginalBounds 100 wide and Bounds 150 wide give wRate 1.5,
                // so a point 40 right of the origin moves to 60.
                Matrix mat = new Matrix();
                mat.ScaleAt(wRate, hRate, strokeObj.OriginalBounds.X, strokeObj.OriginalBounds.Y);
                adjBoundsStrokes.Transform(mat, true);
            }
            {
                StrokeCollection orgStrokes = orgStrokeObj.Strokes.Clone();
                Matrix mat = new Matrix();
                mat.ScaleAt(wRate, hRate, strokeObj.OriginalBounds.X, strokeObj.OriginalBounds.Y);
                orgStrokes.Transform(mat, true);
                // The pivot for the display copy is the centre of the original strokes scaled the
                // same way. The final Translate adds the offset of Bounds from OriginalBounds.
                Point center = orgStrokes.GetBounds().Center();
                foreach (Stroke s in adjBoundsStrokes)
                {
                    Point center2 = s.GetBounds().Center();
                    double? rotationAngle = strokeObj.RotationAngle2;
                    double angle = rotationAngle.HasValue ? rotationAngle.Value : strokeObj.RotationAngle;
                    mat.SetIdentity();
                    mat.RotateAt((-angle), center2.X, center2.Y);
                    mat.RotateAt(angle, center.X, center.Y);
                    mat.Translate(offsetX, offsetY);
                    s.Transform(mat, true);
                    if (g != null)
                    {
                        using (Pen pen = new Pen(System.Drawing.Color.Magenta, 2))
                        {
                            g.DrawRectangle(pen, s.GetBounds().ToRectangle());
                        }
                    }
                }
            }
            {
                // The original drawing time is split evenly across the pieces. For example, 0..300
                // with 4 pieces gives 75 each, and 0..2 with 4 pieces gives 1 each.
                int lastDrawTime = strokeObj.StartTime;
                int drawTime = 1;
                if (strokes.Count > 0)
                {
                    //出力用に超短い時間でも1にする
                    drawTime = Math.Max((strokeObj.EndTime - strokeObj.StartTime) / strokes.Count, 1);
                }
                for (int i = 0; i < strokes.Count; i++)
                {
                    Rect stBounds = strokes[i].GetBounds();
                    Rect stAdjBounds = adjBoundsStrokes[i].GetBounds();
                    double adjWRate = stAdjBounds.Width / stBounds.Width;
                    double adjHRate = stAdjBounds.Height / stBounds.Height;
                    double adjWCha = 40 - stBounds.Width;
                    double adjHCha = 40 - stBounds.Height;
                    // Pieces narrower or shorter than 40 are widened about their centre, and the
                    // display box grows by the same amount times its scale. For example, width 10
                    // with adjWRate 2 shifts X by 15 and the display X by 30, giving widths 40 and
                    // 80.
                    if (stBounds.Width < 40)
                    {
                        stBounds.X = stBounds.X - (adjWCha / 2);
                        stAdjBounds.X = stAdjBounds.X - ((adjWCha * adjWRate) / 2);
                        stBounds.Width = 40;
                        stAdjBounds.Width = 40 * adjWRate;
                    }
                    if (stBounds.Height < 40)
                    {
                        stBounds.Y = stBounds.Y - (adjHCha / 2);
                        stAdjBounds.Y = stAdjBounds.Y - (adjHCha * adjHRate / 2);
                        stBounds.Height = 40;
                        stAdjBounds.Height = 40 * adjHRate;
                    }

                    // Each piece copies the look and rotation of the erased object and stays in
                    // its group. Pressure drawing stays off for highlighters.
                    StrokeDrawingObjectViewModel viewModel = new StrokeDrawingObjectViewModel(strokes[i])
                    {
                        OriginalBounds = stBounds,
                        Bounds = stAdjBounds,
                        RotationAngle = strokeObj.RotationAngle,
                        IsSelected = false,
                        OwnerGroup = strokeObj.OwnerGroup,
                        RotationAngle2 = strokeObj.RotationAngle2,
                        Color = strokeObj.Color,
                        Thickness = strokeObj.Thickness,
                        Style = strokeObj.Style,
                        IsHighlighter = strokeObj.IsHighlighter,
                        StartTipStyle = strokeObj.StartTipStyle,
                        EndTipStyle = strokeObj.EndTipStyle,
                        IsSmoothing = strokeObj.IsSmoothing,
                        UsePenPressure = !strokeObj.IsHighlighter && strokeObj.UsePenPressure,
                        StartTime = lastDrawTime,
                        EndTime = lastDrawTime + drawTime
                    };
                    lastDrawTime = viewModel.EndTime;

                    //按压力进行描绘用的ObjectData之后再构建
                    if (viewModel.UsePenPressure)
                    {
                        // Pressure data is built from the piece's own stylus points after the
                        // object exists.
                        viewModel.CreateDrawStrokeForPenPress(strokes[i].StylusPoints);
                    }

                    if (g != null)
                    {
                        using (Pen pen = new Pen(System.Drawing.Color.Orange, 1))
                        {
                            g.DrawRectangle(pen, viewModel.OriginalBounds.ToRectangle());
                        }
                        using (Pen pen = new Pen(System.Drawing.Color.LightSkyBlue, 1))
                        {
                            g.DrawRectangle(pen, viewModel.Bounds.ToRectangle());
                        }
                        if (strokeObj.OwnerGroup != null)
                        {
                            using (Pen pen = new Pen(System.Drawing.Color.LimeGreen, 1))
                            {
                                g.DrawRectangle(pen, strokeObj.OwnerGroup.OriginalBounds.ToRectangle());
                            }
                            using (Pen pen = new Pen(System.Drawing.Color.Purple, 1))
                            {
                                g.DrawRectangle(pen, strokeObj.OwnerGroup.Bounds.ToRectangle());
                            }
                        }
                    }

                    // Inside a group, offsets are kept in the group's unscaled space. The piece's
                    // distance from the group's Bounds is divided by the group's scale, and its
                    // offset within the group's OriginalBounds is subtracted. For example, group
                    // Bounds X 200 width 400, OriginalBounds X 100 width 200 and piece X 260 with
                    // original X 120 give PositionOffset.X = 60/2 - 20 = 10.
                    if (strokeObj.OwnerGroup != null)
                    {
                        double offsetX2 = (viewModel.OriginalBounds.X - strokeObj.OwnerGroup.OriginalBounds.X);
                        double offsetY2 = (viewModel.OriginalBounds.Y - strokeObj.OwnerGroup.OriginalBounds.Y);
                        double wRate2 = (strokeObj.OwnerGroup.Bounds.Width / strokeObj.OwnerGroup.OriginalBounds.Width);
                        double hRate2 = (strokeObj.OwnerGroup.Bounds.Height / strokeObj.OwnerGroup.OriginalBounds.Height);
                        viewModel.PositionOffset = new Point((stAdjBounds.X - strokeObj.OwnerGroup.Bounds.X) / wRate2 - offsetX2, (stAdjBounds.Y - strokeObj.OwnerGroup.Bounds.Y) / hRate2 - offsetY2);
                        viewModel.SizeOffset = new Point(stAdjBounds.Width / wRate2 - viewModel.OriginalBounds.Width, stAdjBounds.Height / hRate2 - viewModel.OriginalBounds.Height);
                    }
                    result.Add(viewModel);
                }
            }
            return result;
        }

        /// <summary>
        /// Applies one eraser step for a pen with an open session and returns whether anything was
        /// hit. Objects being transformed, objects claimed by another pen, and auto-grouping
        /// strokes are skipped. Groups are searched member by member under the group's own lock
        /// with its bounds locked; top-level objects are handled under the page lock.
        /// </summary>
        public bool EraseDrawingObject(PenID penId, List<Point> points, Size size, Point offset, double magnification, Graphics g = null)
        {
            List<ErasingObject> objs;
            if (!_erasingObjDict.TryGetValue(penId, out objs))
            {
                return false;
            }
            // Decides between cutting strokes at the eraser and removing the hit object whole.
            bool partialErase = SettingModel.UserProperties.Pen.IsObjectPartialEraseEnabled;
            bool result = false;
            for (int i = 0; i < DrawingObjects.Count; i++)
            {
                DrawingObjectViewModel vm = DrawingObjects[i];
                if (vm.IsTransforming)
                {
                    continue;
                }
                if (vm.ErasingId != null && vm.ErasingId != penId)
                {
                    continue;
                }
                if (vm.Type == DrawingObjectType.Stroke && ((StrokeDrawingObjectViewModel)vm).IsAutoGrouping)
                {
                    continue;
                }
                DrawingObjectGroupViewModel groupObj = vm as DrawingObjectGroupViewModel;
                if (groupObj != null)
                {
                    for (int j = 0; j < groupObj.DrawingObjects.Count; j++)
                    {
                        DrawingObjectViewModel obj = groupObj.DrawingObjects[j];
                        // A group claimed by another pen is skipped member by member.
                        if (groupObj.ErasingId != null && groupObj.ErasingId != penId)
                        {
                            continue;
                        }
                        if (obj.ErasingId != null && obj.ErasingId != penId)
                        {
                            continue;
                        }
                        try
                        {
                            groupObj.LockBounds();
                            groupObj.DrawingObjectsRWLock.AcquireWriterLock(Timeout.Infinite);
                            result |= EraseDrawingObject(groupObj.DrawingObjects, j, objs, penId, points, size, offset, magnification, partialErase, g);
                            // When the erase removed the object at j, the next one has slid into
                            // j. Decrementing lets the loop's ++j look at that index again; for
                            // example, after removing the member at 2, the loop checks 2 once
                            // more.
                            if (j >= groupObj.DrawingObjects.Count || groupObj.DrawingObjects[j] != obj)
                            {
                                --j;
                            }
                            // Group members change no top-level list, so the thumbnail flag is set
                            // here by hand.
                            if (result)
                            {
                                IsDirtyForPageThumbnail = true;
                            }
                        }
                        finally
                        {
                            groupObj.DrawingObjectsRWLock.ReleaseWriterLock();
                            groupObj.UnlockBounds();
                        }
                    }
                }
                else
                {
                    try
                    {
                        DrawingObjectsRWLock.AcquireWriterLock(Timeout.Infinite);
                        result |= EraseDrawingObject(DrawingObjects, i, objs, penId, points, size, offset, magnification, partialErase, g);
                        // Same index correction for top-level objects: the index steps back when
                        // the object at i was removed.
                        if (i >= DrawingObjects.Count || DrawingObjects[i] != vm)
                        {
                            --i;
                        }
                    }
                    finally
                    {
                        DrawingObjectsRWLock.ReleaseWriterLock();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Tests one object against the eraser. The eraser rectangle is centred on the first point
        /// and scaled by magnification; for example, size 20×20 at magnification 2 around (100,100)
        /// gives (80,80,40,40). Empty point lists, images, objects not in Normal state and fading
        /// objects are never erased.
        /// </summary>
        private bool EraseDrawingObject(DrawingObjectViewModelCollection drawObjs, int objIndex, List<ErasingObject> erasingObjs, PenID penId, List<Point> erasePoints, Size size, Point offset, double magnification, bool partialErase, Graphics g)
        {
            if (erasePoints == null || erasePoints.Count == 0)
            {
                return false;
            }
            Point p = erasePoints[0];
            double w = (double)size.Width * magnification;
            double h = (double)size.Height * magnification;
            Rect eraserBounds = new Rect(p.X - w / 2, p.Y - h / 2, w, h);

            DrawingObjectViewModel obj = drawObjs[objIndex];
            if (obj.Type == DrawingObjectType.Image)
            {
                return false;
            }
            if (obj.State != DrawingObjectState.Normal)
            {
                return false;
            }
            if (obj.IsFade)
            {
                return false;
            }
            if (partialErase && obj.Type == DrawingObjectType.Stroke)
            {
                StrokeDrawingObjectViewModel strokeObj = (StrokeDrawingObjectViewModel)obj;
                if (strokeObj.Strokes.Count == 0)
                {
                    return false;
                }
                // Partial erase cuts the live stroke in place and returns a clone of its pre-erase
                // state, or null when nothing was cut.
                StrokeDrawingObjectViewModel clonedObj = EraseStrokeDrawingObject(strokeObj, erasePoints, eraserBounds, offset, magnification, g);
                if (clonedObj == null)
                {
                    return false;
                }
                // Only the first hit in a gesture records an ErasingObject, with the clone as
                // Original and the live stroke as Modified. Later hits by the same pen keep
                // changing the live stroke, so the recorded clone stays the state from before the
                // gesture.
                if (obj.ErasingId == null)
                {
                    if (obj.OwnerGroup != null)
                    {
                        obj.OwnerGroup.ErasingId = penId;
                    }
                    clonedObj.ErasingId = penId;
                    clonedObj.OwnerGroup = obj.OwnerGroup;
                    strokeObj.ErasingId = penId;
                    strokeObj.OwnerGroup = obj.OwnerGroup;
                    erasingObjs.Add(new ErasingObject(clonedObj, objIndex, strokeObj));
                }
                return true;
            }
            else
            {
                if (obj.Type == DrawingObjectType.Stroke)
                {
                    StrokeDrawingObjectViewModel strokeObj = (StrokeDrawingObjectViewModel)obj;
                    // Whole-object erase of a stroke relies on the stroke's own hit test against
                    // the eraser path.
                    if (!strokeObj.IntersectsWith(erasePoints, eraserBounds, offset, magnification, g))
                    {
                        return false;
                    }
                }
                else
                {
                    // Other objects are hit-tested on their outline, rotated by the group's angle
                    // when they belong to a group. A cheap bounds check runs before the exact
                    // intersection test.
                    using (GraphicsPath path = obj.GetGraphicsPath(offset, magnification))
                    {
                        if (obj.OwnerGroup != null)
                        {
                            using (DrawingMatrix mat = new DrawingMatrix())
                            {
                                Point center = obj.OwnerGroup.Bounds.Center();
                                mat.RotateAt((float)obj.OwnerGroup.RotationAngle, center.ToDrawingPointF());
                                path.Transform(mat);
                            }
                        }
                        Rect bounds = path.GetBounds().ToRect();
                        if (g != null)
                        {
                            using (Pen pen = new Pen(System.Drawing.Color.Red, 2))
                            {
                                g.DrawRectangle(pen, bounds.ToRectangle());
                            }
                        }
                        if (!bounds.IntersectsWith(eraserBounds))
                        {
                            return false;
                        }
                        if (!obj.IntersectsWith(path, eraserBounds, offset, magnification))
                        {
                            return false;
                        }
                    }
                }
                // The object leaves its list right away, and its index is stored so history can
                // put it back there.
                drawObjs.RemoveAt(objIndex);
                erasingObjs.Add(new ErasingObject(obj, objIndex));
                if (obj.OwnerGroup != null)
                {
                    obj.OwnerGroup.ErasingId = penId;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Maps the stroke from model space to the space of the eraser points, cuts it there, maps
        /// the result back and swaps it into the object. The chain is: shift by the Bounds offset,
        /// scale about the Bounds origin, rotate about the object centre, rotate about the group
        /// centre, apply magnification, subtract the viewport offset. Returns a pre-erase clone
        /// only when something was cut.
        /// </summary>
        private StrokeDrawingObjectViewModel EraseStrokeDrawingObject(StrokeDrawingObjectViewModel obj, IEnumerable<Point> erasePoints, Rect eraserBounds, Point? offset, double? magnification, Graphics g = null)
        {
            StrokeDrawingObjectViewModel clone = null;
            Matrix matrix = new Matrix();
            double offsetX = obj.Bounds.X - obj.OriginalBounds.X;
            double offsetY = obj.Bounds.Y - obj.OriginalBounds.Y;
            double wRate = obj.Bounds.Width / obj.OriginalBounds.Width;
            double hRate = obj.Bounds.Height / obj.OriginalBounds.Height;
            Point center = obj.Bounds.Center();
            matrix.SetIdentity();
            matrix.Translate(offsetX, offsetY);
            matrix.ScaleAt(wRate, hRate, obj.Bounds.X, obj.Bounds.Y);
            double angle2 = (obj.RotationAngle2 != null) ? obj.RotationAngle2.Value : obj.RotationAngle;
            matrix.RotateAt(angle2, center.X, center.Y);
            if (obj.OwnerGroup != null)
            {
                Point center2 = obj.OwnerGroup.Bounds.Center();
                matrix.RotateAt(obj.OwnerGroup.RotationAngle, center2.X, center2.Y);
            }
            if (magnification != null)
            {
                matrix.Scale(magnification.Value, magnification.Value);
            }
            if (offset != null)
            {
                matrix.Translate(-offset.Value.X, -offset.Value.Y);
            }
            // The cut works on a transformed clone; the object's own strokes are replaced only
            // when something changed.
            StrokeCollection strokes = obj.Strokes.Clone();
            strokes.Transform(matrix, true);
            if (g != null)
            {
                using (Pen pen = new Pen(System.Drawing.Color.Red, 2))
                {
                    g.DrawRectangle(pen, obj.Strokes.GetBounds().ToRectangle());
                }
                using (Pen pen = new Pen(System.Drawing.Color.Blue, 2))
                {
                    g.DrawRectangle(pen, strokes.GetBounds().ToRectangle());
                }
                using (Pen pen = new Pen(System.Drawing.Color.Green, 2))
                {
                    g.DrawRectangle(pen, eraserBounds.ToRectangle());
                }
            }
            bool stylusMoved = false;
            RectangleStylusShape eraserShape = new RectangleStylusShape(eraserBounds.Width, eraserBounds.Height);
            for (int i = strokes.Count - 1; i >= 0; --i)
            {
                Stroke s = strokes[i];
                // Highlighter strokes are hit-tested at a third of their width and height; the
                // real thickness is written back after the test.
                if (obj.IsHighlighter)
                {
                    s.DrawingAttributes.Width /= 3.0;
                    s.DrawingAttributes.Height /= 3.0;
                }
                StrokeCollection divided = s.GetEraseResult(erasePoints, eraserShape);
                // A stroke counts as cut when the erase result is not exactly one stroke with the
                // same number of points.
                if (divided.Count != 1 || divided[0].StylusPoints.Count != s.StylusPoints.Count)
                {
                    //蛍光ペン系の操作
                    if (obj.IsHighlighter && divided.Count >= 2)
                    {
                        // When a highlighter is split into at least two pieces, the cut ends are
                        // trimmed to the eraser circle before the pieces replace the stroke.
                        ReviseDividedStrokes(divided, obj.Thickness, magnification.HasValue ? magnification.Value : 1.0f);
                    }
                    strokes.RemoveAt(i);
                    for (int j = 0; j < divided.Count; j++)
                    {
                        divided[j].DrawingAttributes.Width = obj.Thickness;
                        divided[j].DrawingAttributes.Height = obj.Thickness;
                        strokes.Insert(i + j, divided[j]);
                    }

                    stylusMoved = true;
                }
                s.DrawingAttributes.Width = obj.Thickness;
                s.DrawingAttributes.Height = obj.Thickness;
            }
            // The inverted matrix takes the cut strokes back to model space before they replace
            // the object's strokes.
            if (stylusMoved)
            {
                matrix.Invert();
                strokes.Transform(matrix, true);
                try
                {
                    obj.StrokesRWLock.AcquireWriterLock(Timeout.Infinite);
                    obj.DrawingStrokesRWLock.AcquireWriterLock(Timeout.Infinite);
                    // The clone is made from the stroke model while both write locks are held and
                    // before Strokes and DrawingStrokes are cleared, so it holds the pre-erase
                    // strokes.
                    clone = new StrokeDrawingObjectViewModel((IStrokeDrawingObject)obj.StrokeDrawingObject.Clone());
                    obj.Strokes.Clear();
                    obj.DrawingStrokes.Clear();
                    foreach (Stroke s in strokes)
                    {
                        obj.Strokes.Add(s);
                        DrawingStroke drawingStroke = new DrawingStroke(s.StylusPoints);
                        obj.DrawingStrokes.Add(drawingStroke);
                        // Pressure strokes get their pressure drawing data built again from the
                        // new stylus points.
                        if(obj.UsePenPressure)
                        {
                            obj.InitDrawStrokeForPenPress(drawingStroke);
                            obj.CreateDrawStrokeForPenPress(drawingStroke, s.StylusPoints);
                        }
                    }
                }
                finally
                {
                    obj.StrokesRWLock.ReleaseWriterLock();
                    obj.DrawingStrokesRWLock.ReleaseWriterLock();
                }
            }
            return clone;
        }

        private void ReviseDividedStrokes(StrokeCollection strokes, double thickness, double magnification)
        {
            // Trims the cut ends of a highlighter split in two so they stop on a circle of radius
            // thickness around the cut point. Pieces left with one point or fewer are dropped.
            double diameter = thickness;
            StylusPointCollection psc_First = strokes[0].StylusPoints;
            StylusPointCollection psc_Second = strokes[1].StylusPoints;
            StylusPoint originalLastPoint = psc_First[psc_First.Count - 1];
            StylusPoint originalFirstPoint = psc_Second[0];
            // The cut point is the midpoint between the first piece's last point and the second
            // piece's first point.
            Point erasePoint = new Point(originalLastPoint.X + (originalFirstPoint.X - originalLastPoint.X) / 2, originalLastPoint.Y + (originalFirstPoint.Y - originalLastPoint.Y) / 2);
            StylusPoint? backUp = null;
            // Points of the first piece inside the circle are removed from its tail; indices 0 and
            // 1 are never removed. At the first point outside, the last removed point is replaced
            // by where the segment crosses the circle.
            for (int i = psc_First.Count - 1; i >= 2; --i)
            {
                StylusPoint p = psc_First[i];
                double distance = (erasePoint.X - p.X) * (erasePoint.X - p.X) + (erasePoint.Y - p.Y) * (erasePoint.Y - p.Y);
                if (distance < diameter * diameter)
                {
                    backUp = psc_First[i];
                    psc_First.RemoveAt(i);
                }
                else
                {
                    if (backUp == null)
                    {
                        break;
                    }
                    StylusPoint p1 = backUp.Value;
                    StylusPoint p2 = psc_First[psc_First.Count - 1];
                    StylusPoint p3 = backUp.Value;
                    // The segment is written as a·x − y + c = 0 (b = -1) for cli, with a the slope
                    // through p2 and p3.
                    double a = (p3.Y - p2.Y) / (p3.X - p2.X);
                    int b = -1;
                    double c = -1 * a * p2.X + p2.Y;
                    Point[] points = cli(a, b, c, erasePoint.X, erasePoint.Y, diameter);
                    if (points.Length == 1)
                    {
                        p1.X = points[0].X;
                        p1.Y = points[0].Y;
                        psc_First.Add(p1);
                        break;
                    }
                    else if (points.Length == 2)
                    {
                        // With two crossings, the one inside the box spanned by the segment's ends
                        // is chosen.
                        Rect area = new Rect(p2.ToPoint(), p3.ToPoint());
                        if (area.Contains(points[0]))
                        {
                            p1.X = points[0].X;
                            p1.Y = points[0].Y;
                        }
                        else
                        {
                            p1.X = points[1].X;
                            p1.Y = points[1].Y;
                        }
                        psc_First.Add(p1);
                        break;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            backUp = null;
            // Mirror of the loop above for the head of the second piece, inserting the crossing at
            // index 0.
            while (psc_Second.Count >= 2)
            {
                StylusPoint p = psc_Second[0];
                double distance = (erasePoint.X - p.X) * (erasePoint.X - p.X) + (erasePoint.Y - p.Y) * (erasePoint.Y - p.Y);
                if (distance < diameter * diameter)
                {
                    backUp = psc_Second[0];
                    psc_Second.RemoveAt(0);
                }
                else
                {
                    if (backUp == null)
                    {
                        break;
                    }
                    StylusPoint p1 = backUp.Value;
                    StylusPoint p2 = backUp.Value;
                    StylusPoint p3 = psc_Second[0];
                    double a = (p3.Y - p2.Y) / (p3.X - p2.X);
                    int b = -1;
                    double c = -1 * a * p2.X + p2.Y;
                    Point[] points = cli(a, b, c, erasePoint.X, erasePoint.Y, diameter);
                    if (points.Length == 1)
                    {
                        p1.X = points[0].X;
                        p1.Y = points[0].Y;
                        psc_Second.Insert(0, p1);
                        break;
                    }
                    else if (points.Length == 2)
                    {
                        Rect area = new Rect(p2.ToPoint(), p3.ToPoint());
                        if (area.Contains(points[0]))
                        {
                            p1.X = points[0].X;
                            p1.Y = points[0].Y;
                        }
                        else
                        {
                            p1.X = points[1].X;
                            p1.Y = points[1].Y;
                        }
                        psc_Second.Insert(0, p1);
                        break;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            // Points closer than 8 × magnification to their neighbour at the cut ends are then
            // dropped; at magnification 1.5 the limit is 12.
            double spaceMinimum = (8 * magnification);

            for (int i = psc_First.Count - 1; i >= 2; --i)
            {
                if (psc_First[i].GetDistance(psc_First[i - 1]) < spaceMinimum)
                {
                    psc_First.RemoveAt(i);
                }
                else
                {
                    break;
                }
            }
            while (psc_Second.Count >= 2)
            {
                if (psc_Second[0].GetDistance(psc_Second[1]) < spaceMinimum)
                {
                    psc_Second.RemoveAt(0);
                }
                else
                {
                    break;
                }
            }
            // The second piece is removed before the first, so index 0 still refers to the first
            // piece.
            if (psc_Second.Count <= 1)
            {
                strokes.RemoveAt(1);
            }
            if (psc_First.Count <= 1)
            {
                strokes.RemoveAt(0);
            }
        }
        /// <summary>
        /// 交点を求める関数  ウィキペディアより拝借
        /// </summary>
        ///
        ///
        /// <param name="a"> x係数</param>
        /// <param name="b"> y係数</param>
        /// <param name="c"> 直線係数</param>
        ///
        /// <param name="x1">中心点x</param>
        /// <param name="y1">中心点y</param>
        /// <param name="r">半径  幅÷2</param>
        ///
        ///
        /// <returns>判定座標</returns>
        private Point[] cli(double a, double b, double c, double x1, double y1, double r)
        {
            // Intersects the line a·x + b·y + c = 0 with the circle of radius r about (x1, y1); d
            // > 0 gives two points, d = 0 one, otherwise none. For example, the line y = 5 (a=0,
            // b=-1, c=5) with r = 13 about (0,0) gives t = 5, d = 144 and points (12,5) and
            // (-12,5); with r = 5, d = 0 and the one point is (0,5).
            double s = a * a + b * b;
            double t = a * x1 + b * y1 + c;
            double d = s * r * r - t * t;
            if (d > 0)
            {
                double t_sq = Math.Sqrt(d);
                double a_sv = a / s;
                double b_sv = b / s;
                double a_pt = x1 - a_sv * t;
                double b_pt = y1 - b_sv * t;
                double a_d_sv = b_sv * t_sq;
                double b_d_sv = a_sv * t_sq;
                return new[] { new Point(a_pt - a_d_sv, b_pt + b_d_sv), new Point(a_pt + a_d_sv, b_pt - b_d_sv) };
            }
            else if (d == 0)
            {
                return new[] { new Point(x1 - a * t / s, y1 - b * t / s) };
            }
            return new Point[] { };
        }

        #endregion

        #region Move/Resize/Rotate DrawingObjectViewModels

        public void MoveDrawingObject(DrawingObjectViewModel vm, Point pos)
        {
            // The entry reads the old location from vm.Bounds, so it must be built before Bounds
            // is replaced.
            _editHistory.Add(new MoveDrawingObjectEditHistoryEntry(vm, vm.Bounds.Location, pos));
            vm.Bounds = new Rect(pos, vm.Bounds.Size);
            Parent.Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory"));
        }

        public void ResizeDrawingObject(DrawingObjectViewModel vm, Rect bounds)
        {
            // Built before assignment for the same reason: the old bounds are read from vm.
            _editHistory.Add(new ResizeDrawingObjectEditHistoryEntry(vm, vm.Bounds, bounds));
            vm.Bounds = bounds;
            Parent.Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory"));
        }

        public void RotateDrawingObject(DrawingObjectViewModel vm, double angle)
        {
            // Records the old angle before it is overwritten.
            _editHistory.Add(new RotateDrawingObjectEditHistoryEntry(vm, vm.RotationAngle, angle));
            vm.RotationAngle = angle;
            Parent.Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory"));
        }

        #endregion

        #region EditHistory

        public bool AddEditHistory(IEditHistoryEntry entry)
        {
            // Empty groups are rejected and return false, so history never holds an undo step that
            // does nothing.
            EditHistoryGroup group = entry as EditHistoryGroup;
            if (group != null && group.Count == 0)
            {
                return false;
            }
            _editHistory.Add(entry);
            Parent.Messenger.Raise(new MenuButtonStateUpdateMessage("EditHistory"));
            return true;
        }

        #endregion

        #region background

        /// <summary>
        /// Moves to the next background in _bgdTypes. On Template it first tries the next template
        /// number and stays on Template while that template file exists for the current screen
        /// orientation, falling through to the next type once it does not.
        /// </summary>
        public void ChangeBackground()
        {
            bool dosChange = true;
            BackgroundType t = _bgdTypes[_curBgdTypeIndex];
            if (t == BackgroundType.Template)
            {
                int tempId = (BackgroundTemplateNumber + 1);
                string path = CreateTemplateImageFileName(tempId, SystemInformation.ScreenOrientation);
                if (File.Exists(path))
                {
                    dosChange = false;
                    BackgroundTemplateNumber = tempId;
                }
            }
            else if (t == BackgroundType.CustomPicture)
            {
                var path = BackgroundFileName;
                if (File.Exists(path))
                {
                    BackgroundFileName = path;
                }
            }
            // The index wraps to 0 after the last type, so Transparent is followed by White.
            if (dosChange)
            {
                if (++_curBgdTypeIndex >= _bgdTypes.Length)
                {
                    _curBgdTypeIndex = 0;
                }
                BackgroundType = _bgdTypes[_curBgdTypeIndex];
            }
        }

        /// <summary>
        /// Maps a picked colour and template number to a page type. Only exact White, Green or
        /// Black select those types, with the template reset to 0; Transparent selects Transparent
        /// for template 0, CustomPicture for 100 and Template for any other number. Any other
        /// colour, including DarkGreen, becomes CustomColor.
        /// </summary>
        public void ChangeBackground(Color? color, int tempId)
        {
            BackgroundType? type = null;
            if (color != null)
            {
                if (color == Colors.White)
                {
                    type = BackgroundType.White;
                    tempId = 0;
                }
                else if (color == Colors.Green)
                {
                    type = BackgroundType.Green;
                    tempId = 0;
                }
                else if (color == Colors.Black)
                {
                    type = BackgroundType.Black;
                    tempId = 0;
                }
                else if (color == Colors.Transparent)
                {
                    if (tempId == 0)
                        type = BackgroundType.Transparent;
                    else if (tempId == 100)
                    {
                        type = BackgroundType.CustomPicture;
                    }
                    else
                        type = BackgroundType.Template;
                }
                else
                {
                    type = BackgroundType.CustomColor;
                }
            }
            else
            {
                type = BackgroundType.None;
                // With no colour the page switches to None and stores black when its colour was
                // white, and white otherwise.
                color = (DrawingPage.BackgroundColor == Colors.White) ? Colors.Black : Colors.White;
            }

            if (type != null)
            {
                // Writes the model directly and bypasses the BackgroundType setter, so its
                // template reset rules do not run; the notifications are raised here instead.
                DrawingPage.BackgroundType = type.Value;
                DrawingPage.BackgroundTemplateNumber = tempId;
                DrawingPage.BackgroundColor = color.Value;
                RaisePropertyChanged(() => BackgroundType);
                RaisePropertyChanged(() => BackgroundColor);
                RaisePropertyChanged(() => BackgroundSwitchColor);
                RaisePropertyChanged(() => CustomBackgroundColor);
                RaisePropertyChanged(() => MasterBackgroundColor);
                RaisePropertyChanged(() => MasterBackgroundTemplateNumber);
                if (BackgroundType == BackgroundType.CustomPicture)
                {
                    RaisePropertyChanged(() => BackgroundFileName);
                }
                else
                {
                    RaisePropertyChanged(() => BackgroundTemplateNumber);
                    RaisePropertyChanged(() => BackgroundSwitchTemplateNumber);
                }
                RaisePropertyChanged(() => BackgroundImage);
            }
        }

        #endregion

        #region zoom

        public void ResetZoomScale()
        {
            Magnification = 1.0f;
        }

        public void Zoom(double magnification)
        {
            // Clamps to the range 1.0 to MAX_MAGNIFICATION; 3.5 becomes 3.0 and 0.5 becomes 1.0.
            Magnification = Math.Max(Math.Min(magnification, MAX_MAGNIFICATION), 1.0f);
        }

        public void Zoom(double magnification, System.Drawing.Point location, DrawingForm form)
        {
            // Converts the cursor location to unmagnified page coordinates using the magnification
            // in effect before the change.
            int x = (int)((location.X + ViewportLocation.X) / Magnification);
            int y = (int)((location.Y + ViewportLocation.Y) / Magnification);
            Zoom(magnification);
            Rectangle bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            int width = bounds.Width;
            int height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            System.Drawing.Point point = default(System.Drawing.Point);

            const double per = ZOOM_PERCENT;
            // Points within ZOOM_PERCENT of a screen edge snap to that edge. On a 1920-wide
            // screen, x below 96 becomes 0 and x above 1824 becomes 1920.
            if (width * per > x)
            {
                x = 0;
            }
            else if (width * (1 - per) < x)
            {
                x = width;
            }
            if (height * per > y)
            {
                y = 0;
            }
            else if (height * (1 - per) < y)
            {
                y = height;
            }
            // The new scroll position keeps the page point under the cursor. For example, cursor
            // at 500, old zoom 1 and new zoom 2 give x = 500 and scroll 1000 − 500 = 500.
            point.X = (int)(x * Magnification - location.X);
            point.Y = (int)(y * Magnification - location.Y);
            form.Zoom((float)Magnification, point);
        }

        #endregion

        #region undo/redo

        public void Undo(bool isRedoable = true)
        {
            // Does nothing when there is nothing to undo. isRedoable is passed to the history,
            // which decides whether the undone entry can be redone.
            if (!_editHistory.CanUndo)
            {
                return;
            }
            IEditHistoryEntry entry = _editHistory.Undo(isRedoable);
            if (entry != null)
            {
                UndoRedoEditHistroy(entry, true);
            }
        }

        public void Redo(bool isUndoable = true)
        {
            if (!_editHistory.CanRedo)
            {
                return;
            }
            IEditHistoryEntry entry = _editHistory.Redo(isUndoable);
            if (entry != null)
            {
                UndoRedoEditHistroy(entry, false);
            }
        }

        /// <summary>
        /// Clears both undo and redo history; the null check guards against an unset manager.
        /// </summary>
        public void ResetUndoRedo()
        {
            if (_editHistory != null)
            {
                _editHistory.Reset();
            }
        }

        /// <summary>
        /// Replays one history entry forward (redo) or backward (undo). For Add and Remove entries,
        /// the list is the owning group's member list when the object has one, else the top-level
        /// list. Image objects are loaded or unloaded with them, and the board's loaded-image size
        /// is kept in step.
        /// </summary>
        private void UndoRedoEditHistroy(IEditHistoryEntry entry, bool undo)
        {
            if (entry.Type == EditHistoryType.AddDrawingObject)
            {
                AddDrawingObjectEditHistoryEntry btn = (AddDrawingObjectEditHistoryEntry)entry;
                if (undo)
                {
                    if (btn.DrawingObject.OwnerGroup != null)
                    {
                        btn.DrawingObject.OwnerGroup.DrawingObjects.Remove(btn.DrawingObject);
                    }
                    else
                    {
                        DrawingObjects.Remove(btn.DrawingObject);
                    }
                    if (btn.DrawingObject.Type == DrawingObjectType.Image)
                    {
                        ImageDrawingObjectViewModel imageVm = btn.DrawingObject as ImageDrawingObjectViewModel;
                        if (imageVm != null)
                        {
                            ((DrawingBoardViewModel)Parent).LoadedImageDataSize -= imageVm.ImageDataSize;
                            imageVm.UnloadImage();
                        }
                    }
                }
                else
                {
                    var collection = (btn.DrawingObject.OwnerGroup != null) ? btn.DrawingObject.OwnerGroup.DrawingObjects : DrawingObjects;
                    var rw = (btn.DrawingObject.OwnerGroup != null) ? btn.DrawingObject.OwnerGroup.DrawingObjectsRWLock : DrawingObjectsRWLock;
                    try
                    {
                        rw.AcquireWriterLock(Timeout.Infinite);

                        // A stored index is used only while it is still a valid insert position;
                        // otherwise the object is appended.
                        if (btn.Index != null && 0 <= btn.Index.Value && btn.Index.Value <= collection.Count)
                        {
                            collection.Insert(btn.Index.Value, btn.DrawingObject);
                        }
                        else
                        {
                            collection.Add(btn.DrawingObject);
                        }
                    }
                    finally
                    {
                        rw.ReleaseWriterLock();
                    }

                    if (btn.DrawingObject.Type == DrawingObjectType.Image)
                    {
                        ImageDrawingObjectViewModel imageVm = btn.DrawingObject as ImageDrawingObjectViewModel;
                        if (imageVm != null)
                        {
                            // Images are reloaded at their OriginalBounds size and their data size
                            // added back to the board's total.
                            imageVm.LoadImage(null, new System.Windows.Size(imageVm.OriginalBounds.Width, imageVm.OriginalBounds.Height));
                            ((DrawingBoardViewModel)Parent).LoadedImageDataSize += imageVm.ImageDataSize;
                        }
                    }
                }
            }
            else if (entry.Type == EditHistoryType.RemoveDrawingObject)
            {
                RemoveDrawingObjectEditHistoryEntry btn = (RemoveDrawingObjectEditHistoryEntry)entry;
                if (undo)
                {
                    var collection = (btn.DrawingObject.OwnerGroup != null) ? btn.DrawingObject.OwnerGroup.DrawingObjects : DrawingObjects;
                    var rw = (btn.DrawingObject.OwnerGroup != null) ? btn.DrawingObject.OwnerGroup.DrawingObjectsRWLock : DrawingObjectsRWLock;
                    try
                    {
                        rw.AcquireWriterLock(Timeout.Infinite);

                        if (btn.Index != null && 0 <= btn.Index.Value && btn.Index.Value <= collection.Count)
                        {
                            collection.Insert(btn.Index.Value, btn.DrawingObject);
                        }
                        else
                        {
                            collection.Add(btn.DrawingObject);
                        }
                    }
                    finally
                    {
                        rw.ReleaseWriterLock();
                    }

                    if (btn.DrawingObject.Type == DrawingObjectType.Image)
                    {
                        ImageDrawingObjectViewModel imageVm = btn.DrawingObject as ImageDrawingObjectViewModel;
                        if (imageVm != null)
                        {
                            imageVm.LoadImage(null, new System.Windows.Size(imageVm.OriginalBounds.Width, imageVm.OriginalBounds.Height));
                            ((DrawingBoardViewModel)Parent).LoadedImageDataSize += imageVm.ImageDataSize;
                        }
                    }
                }
                else
                {
                    if (btn.DrawingObject.OwnerGroup != null)
                    {
                        btn.DrawingObject.OwnerGroup.DrawingObjects.Remove(btn.DrawingObject);
                    }
                    else
                    {
                        DrawingObjects.Remove(btn.DrawingObject);
                    }
                    if (btn.DrawingObject.Type == DrawingObjectType.Image)
                    {
                        ImageDrawingObjectViewModel imageVm = btn.DrawingObject as ImageDrawingObjectViewModel;
                        if (imageVm != null)
                        {
                            ((DrawingBoardViewModel)Parent).LoadedImageDataSize -= imageVm.ImageDataSize;
                            imageVm.UnloadImage();
                        }
                    }
                }
            }
            else if (entry.Type == EditHistoryType.MoveDrawingObject)
            {
                MoveDrawingObjectEditHistoryEntry btn = (MoveDrawingObjectEditHistoryEntry)entry;
                if (undo)
                {
                    btn.DrawingObject.Bounds = new Rect(btn.OldPosition, btn.DrawingObject.Bounds.Size);
                }
                else
                {
                    btn.DrawingObject.Bounds = new Rect(btn.NewPosition, btn.DrawingObject.Bounds.Size);
                }
            }
            else if (entry.Type == EditHistoryType.MoveLineTipDrawingObject)
            {
                MoveLineTipDrawingObjectEditHistoryEntry btn = (MoveLineTipDrawingObjectEditHistoryEntry)entry;
                LineDrawingObjectViewModel line = btn.DrawingObject as LineDrawingObjectViewModel;
                if (line != null)
                {
                    if (undo)
                    {
                        if (btn.IsStartTip)
                        {
                            line.StartPosition = btn.OldPosition;
                        }
                        else
                        {
                            line.EndPosition = btn.OldPosition;
                        }
                    }
                    else
                    {
                        if (btn.IsStartTip)
                        {
                            line.StartPosition = btn.NewPosition;
                        }
                        else
                        {
                            line.EndPosition = btn.NewPosition;
                        }
                    }
                    // Line bounds are rebuilt from both endpoints after either tip moves.
                    line.Bounds = new Rect(line.StartPosition, line.EndPosition);
                }
            }
            else if (entry.Type == EditHistoryType.ScaleDrawingObject)
            {
                ResizeDrawingObjectEditHistoryEntry btn = (ResizeDrawingObjectEditHistoryEntry)entry;
                if (undo)
                {
                    btn.DrawingObject.Bounds = btn.OldBounds;
                }
                else
                {
                    btn.DrawingObject.Bounds = btn.NewBounds;
                }
            }
            else if (entry.Type == EditHistoryType.RotateDrawingObject)
            {
                RotateDrawingObjectEditHistoryEntry btn = (RotateDrawingObjectEditHistoryEntry)entry;
                if (undo)
                {
                    btn.DrawingObject.RotationAngle = btn.OldAngle;
                }
                else
                {
                    btn.DrawingObject.RotationAngle = btn.NewAngle;
                }
            }
            else if (entry.Type == EditHistoryType.GroupDrawingObject)
            {
                GroupDrawingObjectEditHistoryEntry btn = (GroupDrawingObjectEditHistoryEntry)entry;
                DrawingObjectGroupViewModel group = (DrawingObjectGroupViewModel)btn.DrawingObject;
                if (undo)
                {
                    // Undoing a group empties it and clears each member's RotationAngle2; redo
                    // refills it from the entry's member list.
                    foreach (DrawingObjectViewModel vm in group.DrawingObjects)
                    {
                        vm.RotationAngle2 = null;
                    }
                    group.DrawingObjects.Clear();
                }
                else
                {
                    foreach (DrawingObjectViewModel vm in btn.DrawingObjects)
                    {
                        group.DrawingObjects.Add(vm);
                    }
                }
            }
            else if (entry.Type == EditHistoryType.UngroupDrawingObject)
            {
                UngroupDrawingObjectEditHistoryEntry btn = (UngroupDrawingObjectEditHistoryEntry)entry;
                DrawingObjectGroupViewModel group = (DrawingObjectGroupViewModel)btn.DrawingObject;
                if (undo)
                {
                    // Ungroup is the mirror: undo refills the group from the entry and redo
                    // empties it.
                    foreach (DrawingObjectViewModel vm in btn.DrawingObjects)
                    {
                        group.DrawingObjects.Add(vm);
                    }
                }
                else
                {
                    foreach (DrawingObjectViewModel vm in group.DrawingObjects)
                    {
                        vm.RotationAngle2 = null;
                    }
                    group.DrawingObjects.Clear();
                }
            }
            else if (entry.Type == EditHistoryType.ModifyProperty)
            {
                ModifyPropertyEditHistoryEntry btn = (ModifyPropertyEditHistoryEntry)entry;
                Type type = btn.DrawingObject.GetType();
                // Property changes are replayed by reflection on the object's runtime type,
                // including non-public properties, with the stored old or new value.
                PropertyInfo p = type.GetProperty(btn.PropertyName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
                if (undo)
                {
                    p.SetValue(btn.DrawingObject, btn.OldValue, null);
                }
                else
                {
                    p.SetValue(btn.DrawingObject, btn.NewValue, null);
                }
            }
            else if (entry.Type == EditHistoryType.Group)
            {
                EditHistoryGroup btn = (EditHistoryGroup)entry;
                if (undo)
                {
                    // Group entries run backwards on undo and forwards on redo, so nested steps
                    // unwind in reverse order.
                    for (int i = btn.Count - 1; i >= 0; --i)
                    {
                        UndoRedoEditHistroy(btn[i], undo);
                    }
                }
                else
                {
                    for (int i = 0; i < btn.Count; ++i)
                    {
                        UndoRedoEditHistroy(btn[i], undo);
                    }
                }
            }
        }

        #endregion

        #region selected drawing object

        /// <summary>
        /// Scans top-level IsSelected flags, skipping objects being transformed. Without a pen
        /// every selected object is returned. With a pen, objects owned by that pen or by
        /// PenID.Empty are returned; objects owned by another pen, or with no owner, are skipped.
        /// </summary>
        public List<DrawingObjectViewModel> GetSelectedDrawingObjects(PenID? penId)
        {
            List<DrawingObjectViewModel> result = new List<DrawingObjectViewModel>();
            foreach (DrawingObjectViewModel vm in DrawingObjects)
            {
                if (vm.IsSelected && !vm.IsTransforming)
                {
                    if (penId != null)
                    {
                        if (vm.OwnerId != PenID.Empty)
                        {
                            if (vm.OwnerId != penId)
                            {
                                continue;
                            }
                            result.Add(vm);
                            continue;
                        }
                    }
                    result.Add(vm);
                }
            }
            return result;
        }

        public List<DrawingObjectViewModel> GetSelectedDrawingObject(PenID penId)
        {
            List<DrawingObjectViewModel> result;
            // Returns the stored list itself, so changes to it affect the per-pen selection; null
            // when the pen has none.
            if (_selectedObjDict.TryGetValue(penId, out result))
            {
                return result;
            }
            return null;
        }

        public void AddSelectedDrawingObject(PenID penId, DrawingObjectViewModel vm)
        {
            List<DrawingObjectViewModel> list;
            if (!_selectedObjDict.TryGetValue(penId, out list))
            {
                list = new List<DrawingObjectViewModel>();
                _selectedObjDict.Add(penId, list);
            }
            // Sets IsSelected and appends; adding the same object twice stores it twice.
            vm.IsSelected = true;
            list.Add(vm);
        }

        public void AddSelectedDrawingObject(PenID penId, IEnumerable<DrawingObjectViewModel> vms)
        {
            List<DrawingObjectViewModel> list;
            if (!_selectedObjDict.TryGetValue(penId, out list))
            {
                list = new List<DrawingObjectViewModel>();
                _selectedObjDict.Add(penId, list);
            }
            foreach (DrawingObjectViewModel vm in vms)
            {
                vm.IsSelected = true;
            }
            list.AddRange(vms);
        }

        public void RemoveSelectedDrawingObject(PenID penId, DrawingObjectViewModel vm)
        {
            List<DrawingObjectViewModel> list;
            if (_selectedObjDict.TryGetValue(penId, out list))
            {
                // Only pens with a list can deselect; for an unknown pen the object's IsSelected
                // is left as it is.
                vm.IsSelected = false;
                list.Remove(vm);
            }
        }

        public void RemoveSelectedDrawingObject(PenID penId, IEnumerable<DrawingObjectViewModel> vms)
        {
            List<DrawingObjectViewModel> list;
            if (_selectedObjDict.TryGetValue(penId, out list))
            {
                foreach (DrawingObjectViewModel vm in vms)
                {
                    vm.IsSelected = false;
                    list.Remove(vm);
                }
            }
        }

        public void RemoveAllSelectedDrawingObject(PenID? penId = null)
        {
            RemoveAllSelectedDrawingObject(penId, true);
        }

        public void RemoveAllSelectedDrawingObject(PenID? penId, bool editHistroy)
        {
            // Collects selected top-level objects in Normal state, limited to those owned by penId
            // when one is given, and removes them through RemoveDrawingObjects.
            List<DrawingObjectViewModel> vms = new List<DrawingObjectViewModel>();
            foreach (DrawingObjectViewModel vm in _drawingObjects)
            {
                if (vm.State != DrawingObjectState.Normal)
                {
                    continue;
                }
                if (vm.IsSelected)
                {
                    if (penId != null)
                    {
                        if (penId == vm.OwnerId)
                        {
                            vms.Add(vm);
                        }
                    }
                    else
                    {
                        vms.Add(vm);
                    }
                }
            }
            RemoveDrawingObjects(vms, editHistroy);
        }

        public void RemoveAllSelectedDrawingObject(IEnumerable<DrawingObjectViewModel> drawingObjects)
        {
            RemoveAllSelectedDrawingObject(drawingObjects, true);
        }

        public void RemoveAllSelectedDrawingObject(IEnumerable<DrawingObjectViewModel> drawingObjects, bool editHistroy)
        {
            List<DrawingObjectViewModel> vms = new List<DrawingObjectViewModel>();
            // Same filter over a caller-supplied sequence, without an owner check.
            foreach (DrawingObjectViewModel vm in drawingObjects)
            {
                if (vm.State != DrawingObjectState.Normal)
                {
                    continue;
                }
                if (vm.IsSelected)
                {
                    vms.Add(vm);
                }
            }
            RemoveDrawingObjects(vms, editHistroy);
        }

        public void ClearSelectedDrawingObject(PenID penId)
        {
            List<DrawingObjectViewModel> list;
            if (_selectedObjDict.TryGetValue(penId, out list))
            {
                // Deselects every object in the pen's list and empties it; the list itself stays
                // in the dictionary.
                foreach (DrawingObjectViewModel vm in list)
                {
                    vm.IsSelected = false;
                }
                list.Clear();
            }
        }

        #endregion

        #region Bitmap Image

        public string CreateTemplateImageFileName(int number, ScreenOrientation so)
        {
            string fileName;
            // Landscape orientations (0° and 180°) use the "_H" file and portrait the "_V" file,
            // with the number padded to two digits; template 3 gives "03_H.png" or "03_V.png".
            if (so == ScreenOrientation.Angle0 || so == ScreenOrientation.Angle180)
            {
                fileName = string.Format("{0:D2}_H.png", number);
            }
            else
            {
                fileName = string.Format("{0:D2}_V.png", number);
            }
            return Path.Combine(ApplicationModel.TemplateImageDirectoryPath, fileName);
        }

        /// <summary>
        /// Returns a cached GDI bitmap of the template at primary-monitor size, building it when
        /// the weak reference is empty or collected. Failures are swallowed and give null.
        /// </summary>
        public SafeBitmapHandle GetBitmapTemplateImage(int number)
        {
            string tempPath = CreateTemplateImageFileName(number, SystemInformation.ScreenOrientation);
            // The lowered path is hashed, so paths differing only in case share one cache entry.
            tempPath = tempPath.ToLower();
            int tempPathHash = tempPath.GetHashCode();
            WeakReference reference;
            if (!_tmpImageCache.TryGetValue(tempPathHash, out reference))
            {
                reference = new WeakReference(null);
                _tmpImageCache.Add(tempPathHash, reference);
            }
            SafeBitmapHandle handle = reference.Target as SafeBitmapHandle;
            if (handle == null)
            {
                try
                {
                    using (Bitmap cutBitmap = GetBitmapTemplateBitmap(number))
                    {
                        System.Drawing.Size size = PInvokeUtil.GetPrimaryMonitorBounds().Size;
                        Bitmap bitmap = new Bitmap(size.Width, size.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        using (Graphics g = Graphics.FromImage(bitmap))
                        {
                            // The template is stretched over a white canvas of the full monitor
                            // size.
                            g.FillRectangle(System.Drawing.Brushes.White, 0, 0, bitmap.Width, bitmap.Height);
                            g.DrawImage(cutBitmap, 0, 0, bitmap.Width, bitmap.Height);
                        }
                        // The GDI handle is wrapped before the managed bitmap is disposed; the
                        // cache keeps only a weak reference to the wrapper.
                        handle = new SafeBitmapHandle(bitmap.GetHbitmap(System.Drawing.Color.White));
                        bitmap.Dispose();
                        _tmpImageCache[tempPathHash] = new WeakReference(handle);
                    }
                }
                catch (Exception)
                {
                }
            }
            return handle;
        }

        /// <summary>
        /// Same caching as GetBitmapTemplateImage, keyed by the hash of the path as given, without
        /// lowering it.
        /// </summary>
        public SafeBitmapHandle GetBitmapSelectImage(string filepath)
        {
            int filepathHash = filepath.GetHashCode();
            WeakReference reference;
            if (!_tmpImageCache.TryGetValue(filepathHash, out reference))
            {
                reference = new WeakReference(null);
                _tmpImageCache.Add(filepathHash, reference);
            }
            SafeBitmapHandle handle = reference.Target as SafeBitmapHandle;
            if (handle == null)
            {
                try
                {
                    using (Bitmap cutBitmap = GetBitmapSelectBitmap(filepath))
                    {
                        System.Drawing.Size size = PInvokeUtil.GetPrimaryMonitorBounds().Size;
                        Bitmap bitmap = new Bitmap(size.Width, size.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                        using (Graphics g = Graphics.FromImage(bitmap))
                        {
                            g.FillRectangle(System.Drawing.Brushes.White, 0, 0, bitmap.Width, bitmap.Height);
                            System.Drawing.Size drawSize = cutBitmap.Size;
                            // Images that fit are centred unscaled. For example, 800×600 on a
                            // 1920×1080 monitor is drawn at (560, 240). A larger image is resized
                            // from its width or height overflow before centring.
                            if (size.Width < drawSize.Width)
                            {
                                drawSize.Width = cutBitmap.Width * size.Height / cutBitmap.Height;
                                drawSize.Height = size.Height;
                            }
                            else if (size.Height < drawSize.Height)
                            {
                                drawSize.Height = cutBitmap.Height * size.Width / cutBitmap.Width;
                                drawSize.Width = size.Width;
                            }
                            int x = (size.Width - drawSize.Width) / 2;
                            int y = (size.Height - drawSize.Height) / 2;
                            g.DrawImage(cutBitmap, x, y, drawSize.Width, drawSize.Height);
                        }
                        handle = new SafeBitmapHandle(bitmap.GetHbitmap(System.Drawing.Color.White));
                        bitmap.Dispose();
                        _tmpImageCache[filepathHash] = new WeakReference(handle);
                    }
                }
                catch (Exception)
                {
                }
            }
            return handle;
        }

        /// <summary>
        /// Loads the template and, when it is smaller than the main window's canvas, resizes it to
        /// fit. In landscape the canvas height is matched, so 1280×720 on a 1920×1080 canvas
        /// becomes 1920×1080. In portrait the canvas width is matched, so 720×1280 on a canvas 1080
        /// wide becomes 1080×1920.
        /// </summary>
        public Bitmap GetBitmapTemplateBitmap(int number)
        {
            string path = CreateTemplateImageFileName(number, SystemInformation.ScreenOrientation);
            path = path.ToLower();

            Bitmap bitmap = ImageUtil.LoadBitmap(path);
            System.Drawing.Size? size = null;
            MainWindowViewModel mainVm = AppService.GetViewModel<MainWindowViewModel>("WhiteBoard.View.MainWindowViewModel");
            ScreenOrientation so = SystemInformation.ScreenOrientation;
            if (so == ScreenOrientation.Angle0 || so == ScreenOrientation.Angle180)
            {
                if (bitmap.Width < mainVm.CanvasBounds.Width || bitmap.Height < mainVm.CanvasBounds.Height)
                {
                    double w = ((double)bitmap.Width * (double)mainVm.CanvasBounds.Height) / ((double)bitmap.Height);
                    size = new System.Drawing.Size((int)w, (int)mainVm.CanvasBounds.Height);
                }
            }
            else
            {
                if (bitmap.Height < mainVm.CanvasBounds.Width || bitmap.Width < mainVm.CanvasBounds.Height)
                {
                    double h = ((double)bitmap.Height * (double)mainVm.CanvasBounds.Width) / ((double)bitmap.Width);
                    size = new System.Drawing.Size((int)mainVm.CanvasBounds.Width, (int)h);
                }
            }
            if(size != null)
            {
                // The unscaled bitmap is disposed once the resized one exists; the caller owns the
                // returned bitmap.
                Bitmap bitmap2 = ImageUtil.ResizeBitmap(bitmap, size.Value);
                bitmap.Dispose();
                bitmap = bitmap2;
            }
            return bitmap;
        }

        public void ClearTemplateBitmapCache()
        {
            // Clears the static cache for every page, so later requests rebuild their bitmaps.
            _tmpImageCache.Clear();
        }

        public Bitmap GetBitmapSelectBitmap(string filepath)
        {
            // The caller owns and must dispose the returned bitmap.
            Bitmap bitmap = (Bitmap)System.Drawing.Image.FromFile(filepath);
            return bitmap;
        }
        #endregion

        #region Images

        /// <summary>
        /// Counts images at top level and one level inside groups.
        /// </summary>
        public int GetImageObjectCount()
        {
            int result = 0;
            foreach (DrawingObjectViewModel obj in DrawingObjects)
            {
                if (obj.Type == DrawingObjectType.Image)
                {
                    ++result;
                }
                else if (obj.Type == DrawingObjectType.Group)
                {
                    foreach (DrawingObjectViewModel memberObj in ((DrawingObjectGroupViewModel)obj).DrawingObjects)
                    {
                        if (memberObj.Type == DrawingObjectType.Image)
                        {
                            result++;
                        }
                    }
                }
            }
            return result;
        }

        public bool IsImageObjectMaxCount()
        {
            // True once the page holds MAX_LOAD_IMAGE_COUNT images or more, counting images inside
            // groups.
            if (GetImageObjectCount() >= MAX_LOAD_IMAGE_COUNT)
            {
                return true;
            }
            return false;
        }

        public void UnloadAllImages()
        {
            foreach (DrawingObjectViewModel obj in DrawingObjects)
            {
                UnloadImage(obj);
            }
        }

        /// <summary>
        /// Subtracts the image's data size from the board's total before unloading it, also for
        /// images one level inside a group. Requires Parent to be a DrawingBoardViewModel.
        /// </summary>
        private void UnloadImage(DrawingObjectViewModel obj)
        {
            if (obj.Type == DrawingObjectType.Image)
            {
                ImageDrawingObjectViewModel vm = (ImageDrawingObjectViewModel)obj;
                ((DrawingBoardViewModel)Parent).LoadedImageDataSize -= vm.ImageDataSize;
                vm.UnloadImage();
            }
            else if (obj.Type == DrawingObjectType.Group)
            {
                foreach (DrawingObjectViewModel memberObj in ((DrawingObjectGroupViewModel)obj).DrawingObjects)
                {
                    if (memberObj.Type == DrawingObjectType.Image)
                    {
                        ImageDrawingObjectViewModel vm = (ImageDrawingObjectViewModel)memberObj;
                        ((DrawingBoardViewModel)Parent).LoadedImageDataSize -= vm.ImageDataSize;
                        vm.UnloadImage();
                    }
                }
            }
        }

        private void UnloadImage(IEnumerable<DrawingObjectViewModel> objs)
        {
            foreach (DrawingObjectViewModel obj in objs)
            {
                UnloadImage(obj);
            }
        }

        #endregion

        /// <summary>
        /// One record of an erase session. For a whole-object erase, Original is the removed object
        /// and Modified is null. For a partial erase, Original is the pre-erase clone and Modified
        /// the live stroke cut in place. OriginalIndex is where the object stood in its list when
        /// first hit; it is -1 when not given.
        /// </summary>
        private class ErasingObject
        {
            public DrawingObjectViewModel Original;
            public DrawingObjectViewModel Modified;
            public int OriginalIndex;

            public ErasingObject(DrawingObjectViewModel original)
                : this(original, -1, null)
            {
            }
            public ErasingObject(DrawingObjectViewModel original, int orgIndex)
                : this(original, orgIndex, null)
            {
            }
            public ErasingObject(DrawingObjectViewModel original, int orgIndex, DrawingObjectViewModel modified)
            {
                Original = original;
                Modified = modified;
                OriginalIndex = orgIndex;
            }
        }
    }
}
