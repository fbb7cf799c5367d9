/*
 * Builds and runs the context menu for one or more selected drawing objects on a DrawingForm.
 * SetTargetDrawingObject stores the targets in _drawObjs and shows the menu. When the items are
 * initialized, a selection with any object whose State is nonzero gets only the four lock choices;
 * otherwise it gets the full edit menu with clipboard, recognition, lock and grouping items. Each
 * click handler passes _drawObjs on to the drawing form or its page. While the menu is open, the
 * main window's capture, recorder and education-tools panels are disabled, and they are enabled
 * again on close.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.View.DrawingObject;
using WhiteBoard.View.Resource.String.Menu;
using WhiteBoard.View.Utility;
using WpfApplicationFramework;

namespace WhiteBoard.View
{
	/// <summary>
	/// 書き込みオブジェクトに対するコンテキスト メニュー
	/// </summary>
	class DrawingObjectContextMenu : ContextMenuBase
	{
		/// <summary>
		/// Objects the menu acts on. Every handler and both item builders read this list, and
		/// SetTargetDrawingObject replaces it with a new list rather than editing this one.
		/// </summary>
		private List<DrawingObjectViewModel> _drawObjs = new List<DrawingObjectViewModel>();

		#region 構築
		public DrawingObjectContextMenu(DrawingForm drawForm)
			: base(drawForm)
		{
		}
		#endregion

		#region ContextMenuBase オーバーライド

		protected override void OnInitializeMenuItems()
		{
			// One locked object is enough to switch the whole selection to the lock-only menu.
			if (IsSelectedObjectLocked()) {
				InitializeLockMenu();
			} else {
				InitializeMenuItems();
			}
		}
		protected override void OnOpened(EventArgs e)
		{
			base.OnOpened(e);

			// タッチコンテキストメニュー動作時に各種パネルが検出処理等に介入するのを防ぐ
			_drawForm.MainWindow.EnableCapturePanel(false);
			_drawForm.MainWindow.EnableRecorderPanel(false);
			_drawForm.MainWindow.EnableEducationToolsPanel(false);
		}
		protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
		{
			// The panels are enabled again before the base close handling runs, which mirrors the
			// order in OnOpened.
			_drawForm.MainWindow.EnableCapturePanel(true);
			_drawForm.MainWindow.EnableRecorderPanel(true);
			_drawForm.MainWindow.EnableEducationToolsPanel(true);
			base.OnClosed(e);
		}

		#endregion

		#region コンテキスト メニュー イベント
		/// <summary>
		/// [切り取り] メニュー
		/// </summary>
		private void ContextMenu_Cut(object sender, EventArgs e)
		{
			_drawForm.CutToClipboard(_drawObjs);
		}

		/// <summary>
		/// [コピー] メニュー
		/// </summary>
		private void ContextMenu_Copy(object sender, EventArgs e)
		{
			_drawForm.CopyToClipboard(_drawObjs);
		}

		/// <summary>
		/// [貼り付け] メニュー
		/// </summary>
		private void ContextMenu_Paste(object sender, EventArgs e)
		{
			// Pastes at the top-left corner of the selection's bounding box, truncated to whole
			// pixels; for example, bounds starting at (12.7, 40.2) paste at (12, 40).
			var bounds = _drawForm.GetSelectObjectsRect(_drawObjs);
			var drawPoint = new System.Drawing.Point((int)bounds.X, (int)bounds.Y);
			_drawForm.PasteFromClipboard(drawPoint, this.PenID);
		}

		/// <summary>
		/// [削除] メニュー
		/// </summary>
		private void ContextMenu_Delete(object sender, EventArgs e)
		{
			_drawForm.DrawingPage.RemoveAllSelectedDrawingObject(_drawObjs);
		}

		/// <summary>
		/// [複製] メニュー
		/// </summary>
		private void ContextMenu_Duplicate(object sender, EventArgs e)
		{
			// Goes through the clipboard: copies the selection, then pastes it with no paste
			// point, unlike ContextMenu_Paste.
			_drawForm.CopyToClipboard(_drawObjs);
			_drawForm.PasteFromClipboard(null, this.PenID);
		}

		/// <summary>
		/// [クリップボードにコピー] メニュー
		/// </summary>
		private void ContextMenu_CopyToClipboard(object sender, EventArgs e)
		{
			try {
				_drawForm.CopyToClipboard(_drawObjs);
			} catch (Exception) {
			} finally {
			}
		}

		/// <summary>
		/// [ロック] - [全て] メニュー
		/// </summary>
		private void ContextMenu_DisableEdit(object sender, EventArgs e)
		{
			_drawForm.SetObjectsState(_drawObjs, DrawingObjectState.DisableEdit);
		}

		/// <summary>
		/// [ロック] - [移動] メニュー
		/// </summary>
		private void ContextMenu_EnableMove(object sender, EventArgs e)
		{
			_drawForm.SetObjectsState(_drawObjs, DrawingObjectState.EnableMove);
		}

		/// <summary>
		/// [ロック] - [移動および回転] メニュー
		/// </summary>
		private void ContextMenu_EnableMoveAndRotate(object sender, EventArgs e)
		{
			_drawForm.SetObjectsState(_drawObjs, DrawingObjectState.EnableMoveAndRotate);
		}

		/// <summary>
		/// [ロック] - [解除] メニュー
		/// </summary>
		private void ContextMenu_ReleaseLock(object sender, EventArgs e)
		{
			_drawForm.SetObjectsState(_drawObjs, DrawingObjectState.DisableNone);
		}

		/// <summary>
		/// [グループ化する] メニュー
		/// </summary>
		private void ContextMenu_Grouping(object sender, EventArgs e)
		{
			_drawForm.DrawingPage.GroupDrawingObject(_drawObjs);
		}

		/// <summary>
		/// [グループ化を解除する] メニュー
		/// </summary>
		private void ContextMenu_Ungrouping(object sender, EventArgs e)
		{
			// Only group objects in the selection are ungrouped; any other objects are left as
			// they are.
			foreach (var drawObj in _drawObjs) {
				if (drawObj.Type == DrawingObjectType.Group) {
					_drawForm.DrawingPage.UngroupDrawingObject(drawObj);
				}
			}
		}

		/// <summary>
		/// [文字認識] メニュー
		/// </summary>
		private void ContextMenu_CharRecognition(object sender, EventArgs e)
		{
			PenID? penId = null;
			// The pen passed to recognition ends up as the owner of the last object in the
			// selection.
			foreach (var drawObj in _drawObjs) {
				penId = drawObj.OwnerId;
			}
			_drawForm.RecognizeHandwriting(_drawObjs, penId.Value);
		}

		/// <summary>
		/// [テキスト編集] メニュー
		/// </summary>
		private void ContextMenu_TextEdit(object sender, EventArgs e)
		{
			// Starts a text edit with the menu's own pen for each text object in the selection;
			// the item itself is added only when the selection is a single text object.
			foreach (var drawObj in _drawObjs) {
				if (drawObj.Type == DrawingObjectType.Text) {
					_drawForm.MainWindow.StartTextEdit((TextDrawingObjectViewModel)drawObj, this.PenID, null);
				}
			}
		}
		#endregion


		private void InitializeMenuItems()
		{
			// Icons are loaded from Resource\Image\Icon under the entry assembly's directory.
			string _strImageDirPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), @"Resource\Image\Icon");
			// The items are copied out before Clear so that each old item and its image can still
			// be disposed, because the menu is rebuilt on every initialization.
			var oldItems = new ToolStripItem[this.Items.Count];
			this.Items.CopyTo(oldItems, 0);
			this.Items.Clear();
			foreach (var oldItem in oldItems) {
				if (oldItem.Image != null) oldItem.Image.Dispose();
				oldItem.Dispose();
			}
			this.DefaultDropDownDirection = ToolStripDropDownDirection.Left;

			//
			// コンテキスト メニュー項目
			//
			this.Items.Add(new ToolStripMenuItem(DrawingObjectMenu.Cut, null, new EventHandler(ContextMenu_Cut)) { Image = ImageUtil.LoadBitmap(Path.Combine(_strImageDirPath, "Cut.png")), ShowShortcutKeys = true, ShortcutKeyDisplayString = "Ctrl+X" });
			this.Items.Add(new ToolStripMenuItem(DrawingObjectMenu.Copy, null, new EventHandler(ContextMenu_Copy)) { Image = ImageUtil.LoadBitmap(Path.Combine(_strImageDirPath, "Copy.png")), ShowShortcutKeys = true, ShortcutKeyDisplayString = "Ctrl+C" });
			ToolStripMenuItem pasteItem
				= new ToolStripMenuItem(DrawingObjectMenu.Paste, null, new EventHandler(ContextMenu_Paste)) { Image = ImageUtil.LoadBitmap(Path.Combine(_strImageDirPath, "Paste.png")), ShowShortcutKeys = true, ShortcutKeyDisplayString = "Ctrl+V" };
			// With an empty clipboard, the paste item is disabled and its icon is swapped for the
			// "_d" bitmap; the first bitmap is disposed only after the swap.
			if (_drawForm.GetClipBoardObjectCount() == 0) {
				pasteItem.Enabled = false;
				var oldPasteImage = pasteItem.Image;
				pasteItem.Image = ImageUtil.LoadBitmap(Path.Combine(_strImageDirPath, "Paste_d.png"));
				if (oldPasteImage != null) oldPasteImage.Dispose();
			}
			this.Items.Add(pasteItem);
			this.Items.Add(new ToolStripMenuItem(DrawingObjectMenu.Delete, null, new EventHandler(ContextMenu_Delete)) { Image = ImageUtil.LoadBitmap(Path.Combine(_strImageDirPath, "Delete.png")), ShowShortcutKeys = true, ShortcutKeyDisplayString = "Del" });
			this.Items.Add(new ToolStripMenuItem(DrawingObjectMenu.Duplicate, null, new EventHandler(ContextMenu_Duplicate)));
			this.Items.Add(new ToolStripSeparator());
			{
				// Counts objects that can go to handwriting recognition: every stroke, and a group
				// only when IsCharRecognizable returns true. For example, two strokes and one
				// non-recognizable group give 2, so the item is shown.
				int count = 0;
				foreach (var drawObj in _drawObjs) {
					if (drawObj.Type == DrawingObjectType.Group) {
						var gobj = (DrawingObjectGroupViewModel)drawObj;
						if (gobj.IsCharRecognizable()) {
							++count;
						}

					} else if (drawObj.Type == DrawingObjectType.Stroke) {
						++count;
					}
				}
				if (count > 0) {
					var _Recog_item = new ToolStripMenuItem(DrawingObjectMenu.CharRecognition, null, new EventHandler(ContextMenu_CharRecognition)) { Image = ImageUtil.LoadBitmap(Path.Combine(_strImageDirPath, "CharRecognition.png")), Enabled = true };
					// The item stays visible but disabled when the recognition language list is
					// empty.
					if (Model.Settings.SettingModel.AppProperties.CharRecognition.LanguageList.Length == 0) {
						_Recog_item.Enabled = false;
					}
					this.Items.Add(_Recog_item);
					this.Items.Add(new ToolStripSeparator());
				}
				// Text editing is offered only when the selection is exactly one text object.
				if (_drawObjs.Count == 1 && _drawObjs[0].Type == DrawingObjectType.Text) {
					this.Items.Add(new ToolStripMenuItem(DrawingObjectMenu.TextEdit, null, new EventHandler(ContextMenu_TextEdit)));
					this.Items.Add(new ToolStripSeparator());
				}
				var _Lock_item = new ToolStripMenuItem(DrawingObjectMenu.Lock);
				this.Items.Add(_Lock_item);
				{
					// Check marks follow the first selected object only. This builder runs only
					// when every selected object's State is 0, so the masked state here is 0 and
					// the Release item gets the check.
					var drawObj = _drawObjs[0];
					var lockItem = new ToolStripMenuItem(DrawingObjectMenu.LockMenu.All, null, new EventHandler(ContextMenu_DisableEdit));
					_Lock_item.DropDownItems.Add(lockItem);
					// Each lock item is checked when the State masked with DisableEdit equals that
					// item's value.
					if ((drawObj.State & DrawingObjectState.DisableEdit) == DrawingObjectState.DisableEdit) {
						lockItem.Checked = true;
					}

					lockItem = new ToolStripMenuItem(DrawingObjectMenu.LockMenu.MoveEnable, null, new EventHandler(ContextMenu_EnableMove));
					_Lock_item.DropDownItems.Add(lockItem);
					if ((drawObj.State & DrawingObjectState.DisableEdit) == DrawingObjectState.EnableMove) {
						lockItem.Checked = true;
					}

					lockItem = new ToolStripMenuItem(DrawingObjectMenu.LockMenu.MoveAndRotateEnable, null, new EventHandler(ContextMenu_EnableMoveAndRotate));
					_Lock_item.DropDownItems.Add(lockItem);
					if ((drawObj.State & DrawingObjectState.DisableEdit) == DrawingObjectState.EnableMoveAndRotate) {
						lockItem.Checked = true;
					}

					lockItem = new ToolStripMenuItem(DrawingObjectMenu.LockMenu.None, null, new EventHandler(ContextMenu_ReleaseLock));
					_Lock_item.DropDownItems.Add(lockItem);
					if ((drawObj.State & DrawingObjectState.DisableEdit) == 0) {
						lockItem.Checked = true;
					}
					// Submenus open to the left by default; if this submenu's bounds start at a
					// negative X, it opens to the right instead.
					if (_Lock_item.DropDown.Bounds.X < 0) _Lock_item.DropDownDirection = ToolStripDropDownDirection.Right;
				}

				this.Items.Add(new ToolStripSeparator());
				{
					var _Grouping_item = new ToolStripMenuItem(DrawingObjectMenu.Grouping, null, new EventHandler(ContextMenu_Grouping));
					// Grouping needs at least two objects. The icon is picked after the enabled
					// state is set, so a disabled item shows the "_d" image.
					if (_drawObjs.Count < 2) _Grouping_item.Enabled = false;
					_Grouping_item.Image = ImageUtil.LoadBitmap(Path.Combine(_strImageDirPath, _Grouping_item.Enabled ? "Group.png" : "Group_d.png"));
					this.Items.Add(_Grouping_item);

					var _Ungrouping_item = new ToolStripMenuItem(DrawingObjectMenu.Ungrouping, null, new EventHandler(ContextMenu_Ungrouping));
					// Ungrouping is allowed only for a single group object, and then only if every
					// member passes the size checks below and the group's path fits the visible
					// area.
					if (_drawObjs.Count != 1 || _drawObjs[0].Type != DrawingObjectType.Group) _Ungrouping_item.Enabled = false;
					else {
						var gobj = (DrawingObjectGroupViewModel)_drawObjs[0];
						try {
							// A timeout of -1 waits for the reader lock indefinitely, and the
							// finally block releases it even if a check throws.
							gobj.DrawingObjectsRWLock.AcquireReaderLock(-1);
							foreach (var drawObj in gobj.DrawingObjects) {
								// Minimum width and height a member must have: 40 by default and
								// 20 for ellipses, rectangles and triangles, while lines skip the
								// check entirely.
								int _ItemWidth = 40;
								if (drawObj.Type == DrawingObjectType.Shape) {
									var shape = (ShapeDrawingObjectViewModel)drawObj;
									if (shape.ShapeType == ShapeType.Line) continue;
									else if (shape.ShapeType == ShapeType.Ellipse || shape.ShapeType == ShapeType.Rectangle || shape.ShapeType == ShapeType.Triangle) _ItemWidth = 20;
								}
								else if (drawObj.Type == DrawingObjectType.Text) {
									var text = (TextDrawingObjectViewModel)drawObj;
									// The font size is scaled by the change in the text's height.
									// For example, FontSize 24 with a height of 50.6 against an
									// original 100.3 gives 24 × 50/100 = 12, which disables
									// ungrouping if the first entry of the font-size list is 16.
									// Text members skip the bounds check below.
									double size = text.FontSize * (Math.Floor(text.Bounds.Height) / Math.Floor(text.OriginalBounds.Height));
									int minFontSize = Model.Settings.SettingModel.AppProperties.CharRecognition.FontSizeList[0];
									if (size < minFontSize) {
										_Ungrouping_item.Enabled = false;
										break;
									}
									continue;
								}
								// Bounds are rounded up before the comparison: a member 39.2 wide
								// counts as 40 and passes the default limit, while one 38.9 wide
								// counts as 39 and disables the item.
								if (Math.Ceiling(drawObj.Bounds.Width) < _ItemWidth || Math.Ceiling(drawObj.Bounds.Height) < _ItemWidth) {
									_Ungrouping_item.Enabled = false;
									break;
								}
							}
							if (_Ungrouping_item.Enabled) {
								var _BufferSize = _drawForm.BackBuffer.Size;
								// A rectangle the size of the back buffer is shifted by the
								// negated viewport location and grown by 2 on each side. For
								// example, a 1920×1080 buffer with viewport location (100, 50)
								// gives (-102, -52, 1924, 1084). The group's path bounds, at the
								// current location and scale, must lie fully inside it.
								var _Viewport = new RectangleF(0, 0, _BufferSize.Width, _BufferSize.Height);
								_Viewport.Offset(-_drawForm.Viewport.Location.X, -_drawForm.Viewport.Location.Y);
								_Viewport.Inflate(2, 2);
								using (var _Path = gobj.GetGraphicsPath(_drawForm.Viewport.Location.ToWindowsPoint(), _drawForm.DrawingScale)) {
									var _Bounds = _Path.GetBounds();
									if (!_Viewport.Contains(_Bounds)) _Ungrouping_item.Enabled = false;
								}
							}
						} finally {
							gobj.DrawingObjectsRWLock.ReleaseReaderLock();
						}
					}
					// The icon is chosen only after every check, so it matches the final enabled
					// state.
					_Ungrouping_item.Image = ImageUtil.LoadBitmap(Path.Combine(_strImageDirPath, _Ungrouping_item.Enabled ? "Ungroup.png" : "Ungroup_d.png"));
					this.Items.Add(_Ungrouping_item);
				}
			}
		}
		#region 個々のメニューを初期化

		/// <summary>
		/// Builds a flat menu with just the four lock choices, used when the selection contains a
		/// locked object.
		/// </summary>
		private void InitializeLockMenu()
		{
			this.Items.Clear();
			this.DefaultDropDownDirection = ToolStripDropDownDirection.Left;
			// Check marks appear only for a single-object selection; with several objects every
			// lock item stays unchecked, though the state is still read from the first object.
			bool chk = true;
			if (_drawObjs.Count != 1) chk = false;
			var drawObj = _drawObjs[0];
			var lockItem = new ToolStripMenuItem(DrawingObjectMenu.LockMenu.All, null, new EventHandler(ContextMenu_DisableEdit));
			if ((drawObj.State & DrawingObjectState.DisableEdit) == DrawingObjectState.DisableEdit) {
				lockItem.Checked = chk;
			}
			this.Items.Add(lockItem);

			lockItem = new ToolStripMenuItem(DrawingObjectMenu.LockMenu.MoveEnable, null, new EventHandler(ContextMenu_EnableMove));
			if ((drawObj.State & DrawingObjectState.DisableEdit) == DrawingObjectState.EnableMove) {
				lockItem.Checked = chk;
			}
			this.Items.Add(lockItem);

			lockItem = new ToolStripMenuItem(DrawingObjectMenu.LockMenu.MoveAndRotateEnable, null, new EventHandler(ContextMenu_EnableMoveAndRotate));
			if ((drawObj.State & DrawingObjectState.DisableEdit) == DrawingObjectState.EnableMoveAndRotate) {
				lockItem.Checked = chk;
			}
			this.Items.Add(lockItem);

			lockItem = new ToolStripMenuItem(DrawingObjectMenu.LockMenu.None, null, new EventHandler(ContextMenu_ReleaseLock));
			if ((drawObj.State & DrawingObjectState.DisableEdit) == 0) {
				lockItem.Checked = chk;
			}
			this.Items.Add(lockItem);
		}
		#endregion

		/// <summary>
		/// Targets one object and shows the menu at pos. A touch pen takes the Show overload with
		/// null and false in place of the drawing form.
		/// </summary>
		public void SetTargetDrawingObject(DrawingObjectViewModel drawObj, System.Drawing.Point pos, PenID? penId)
		{
			this._drawObjs = new List<DrawingObjectViewModel>();
			this._drawObjs.Add(drawObj);
			if (penId != null && penId.Value.IsTouch) {
				this.Show(pos, penId, null, false);
			} else {
				this.Show(pos, penId, _drawForm);
			}
		}
		public void SetTargetDrawingObject(IEnumerable<DrawingObjectViewModel> drawObjs, System.Drawing.Point pos, PenID? penId)
		{
			// Copies the sequence into a new list, so later changes to the caller's collection
			// don't change the menu's targets.
			this._drawObjs = new List<DrawingObjectViewModel>(drawObjs);
			if (penId != null && penId.Value.IsTouch) {
				this.Show(pos, penId, null, false);
			} else {
				this.Show(pos, penId, _drawForm);
			}
		}
		/// <summary>
		/// Returns true at the first object with a nonzero State; an empty selection returns false.
		/// </summary>
		private bool IsSelectedObjectLocked()
		{
			foreach (var drawObj in _drawObjs) {
				if (drawObj.State != 0) return true;
			}
			return false;
		}
	}
}
