/*
 * Builds a right-click menu for the drawing form that holds one Paste command. While the menu is
 * open, it turns off the main window's capture, recorder and education-tool panels. The
 * _panelDisabled flag pairs each disable in OnOpened with one re-enable in OnClosed, so repeated
 * open events don't stack and a close with nothing disabled changes nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using WhiteBoard.Model.DrawingObject;

using WhiteBoard.View;
using WhiteBoard.View.Dialog;
using WhiteBoard.View.Utility;
using WhiteBoard.View.Resource.String;
using WhiteBoard.View.DrawingObject;

namespace WhiteBoard.View
{
  class DrawingFormContextMenu : ContextMenuBase
  {
    private bool _panelDisabled = false;

    public DrawingFormContextMenu(DrawingForm drawForm)
      : base(drawForm)
    {
    }

    protected override void OnInitializeMenuItems()
    {
      string iconDir = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), @"Resource\Image\Icon");

      // Images of items from a previous build are disposed before the list is cleared, since those
      // items are dropped here.
      foreach (ToolStripItem oldItem in Items)
      {
        if (oldItem.Image != null)
          oldItem.Image.Dispose();
      }
      Items.Clear();
      DefaultDropDownDirection = ToolStripDropDownDirection.Left;

      //テキスト・図形・画像コピー
      ToolStripMenuItem pasteItem = new ToolStripMenuItem(Resource.String.Menu.DrawingObjectMenu.Paste, null,
        new EventHandler(ContextMenu_Paste));
      pasteItem.Image = ImageUtil.LoadBitmap(Path.Combine(iconDir, "Paste.png"));
      pasteItem.ShowShortcutKeys = true;
      pasteItem.ShortcutKeyDisplayString = "Ctrl+V";

      // With no objects on the clipboard, the item is disabled and its icon is swapped for the _d
      // variant; the first bitmap is disposed so it isn't leaked.
      if (_drawForm.GetClipBoardObjectCount() == 0)
      {
        pasteItem.Enabled = false;
        Image enabledImage = pasteItem.Image;
        pasteItem.Image = ImageUtil.LoadBitmap(Path.Combine(iconDir, "Paste_d.png"));
        if (enabledImage != null)
          enabledImage.Dispose();
      }
      Items.Add(pasteItem);
    }

    protected override void OnOpened(EventArgs e)
    {
      base.OnOpened(e);
      if (!_panelDisabled)
      {
        _drawForm.MainWindow.EnableCapturePanel(false);
        _drawForm.MainWindow.EnableRecorderPanel(false);
        _drawForm.MainWindow.EnableEducationToolsPanel(false);
        _panelDisabled = true;
      }
    }

    protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
    {
      if (_panelDisabled)
      {
        _drawForm.MainWindow.EnableCapturePanel(true);
        _drawForm.MainWindow.EnableRecorderPanel(true);
        _drawForm.MainWindow.EnableEducationToolsPanel(true);
        _panelDisabled = false;
      }
      base.OnClosed(e);
    }

    private void ContextMenu_Paste(object sender, EventArgs e)
    {
      // Pastes at the menu's own top-left position, Left and Top.
      _drawForm.PasteFromClipboard(new System.Drawing.Point(Left, Top), PenID, false);
    }
  }
}
