/*
 * Exports whiteboard content and supports related UI chores for the main window view model.
 * SavePowerPoint turns one drawing object into a PowerPoint shape through PowerPointControl,
 * converting model tip and pen styles into their PPt counterparts and passing the shared
 * _canvasBounds to each Add call. OutputTextFile writes a page's text objects to a UTF-8 .txt file
 * in reading order, and SaveText writes them to a PDF through HPdf. Both name their output with
 * CreateUniqueFilePath, which SelectOutputFilePath also uses to suggest a save name. The remaining
 * methods finish pending drawing and grouping, repeat touch commands across pens, refresh the
 * magnifier on Windows XP and reload the pressure conversion table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

using System.Windows.Threading;

using WhiteBoard.View.Dialog;
using WhiteBoard.View.DrawingObject;
using WhiteBoard.View.Messaging;

using WhiteBoard.Model.Application;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Service.Office;
using WhiteBoard.Model.Settings;

using WpfApplicationFramework;
using WpfApplicationFramework.Messaging.Message.IO;
using WpfApplicationFramework.Service;
using WpfApplicationFramework.View;

namespace WhiteBoard.View
{
    internal partial class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Places one drawing object on the slide for pageIndex and returns the shape name that the
        /// chosen PowerPointControl Add call reports through its out parameter. Every branch
        /// assigns name, so the incoming argument never reaches the caller. Unsupported object or
        /// shape types return null.
        /// </summary>
        private string SavePowerPoint(PowerPointControl pptControl, DrawingObjectViewModel drawObj, int pageIndex, string name)
        {
            if (drawObj.Type == DrawingObjectType.Stroke)
            {
                IStrokeDrawingObject obj = drawObj.DrawingObject as IStrokeDrawingObject;

                // Strokes are exported from their original geometry plus the move and resize
                // applied since. For example, an original 100x50 box at (10,10) now shown as
                // 200x50 at (30,10) gives offset (20,0) and scale (2,1). A zero original width or
                // height gives an infinite or NaN factor, because double division does not throw.
                var offset = drawObj.Bounds.Location - drawObj.OriginalBounds.Location;
                var scale = new System.Windows.Size(drawObj.Bounds.Width / drawObj.OriginalBounds.Width, drawObj.Bounds.Height / drawObj.OriginalBounds.Height);

                // Board page indices are converted by ToAbsoluteSlideIndex before any Add call.
                // Each branch repeats this conversion.
                int absIndex = pptControl.ToAbsoluteSlideIndex(pageIndex);

                // Model tip styles map one to one onto PPtTipStyle. Any value not listed falls
                // back to None.
                PPtTipStyle startStyle = PPtTipStyle.None;
                switch (obj.StartTipStyle)
                {
                    case TipStyle.None:
                        startStyle = PPtTipStyle.None;
                        break;
                    case TipStyle.Diamond:
                        startStyle = PPtTipStyle.Diamond;
                        break;
                    case TipStyle.Circle:
                        startStyle = PPtTipStyle.Circle;
                        break;
                    case TipStyle.Triangle:
                        startStyle = PPtTipStyle.Triangle;
                        break;
                    case TipStyle.SharpTriangle:
                        startStyle = PPtTipStyle.SharpTriangle;
                        break;
                    default:
                        startStyle = PPtTipStyle.None;
                        break;
                }

                // The end tip uses the same mapping as the start tip, again defaulting to None.
                PPtTipStyle endStyle = PPtTipStyle.None;
                switch (obj.EndTipStyle)
                {
                    case TipStyle.None:
                        endStyle = PPtTipStyle.None;
                        break;
                    case TipStyle.Diamond:
                        endStyle = PPtTipStyle.Diamond;
                        break;
                    case TipStyle.Circle:
                        endStyle = PPtTipStyle.Circle;
                        break;
                    case TipStyle.Triangle:
                        endStyle = PPtTipStyle.Triangle;
                        break;
                    case TipStyle.SharpTriangle:
                        endStyle = PPtTipStyle.SharpTriangle;
                        break;
                    default:
                        endStyle = PPtTipStyle.None;
                        break;
                }

                // Unlisted pen styles fall back to Solid, so the export always gets a valid dash
                // pattern.
                PPtPenStyle penStyle = PPtPenStyle.Solid;
                switch (obj.Style)
                {
                    case PenStyle.Solid:
                        penStyle = PPtPenStyle.Solid;
                        break;
                    case PenStyle.Dash:
                        penStyle = PPtPenStyle.Dash;
                        break;
                    case PenStyle.DashDot:
                        penStyle = PPtPenStyle.DashDot;
                        break;
                    case PenStyle.DashDotDot:
                        penStyle = PPtPenStyle.DashDotDot;
                        break;
                    case PenStyle.Dot:
                        penStyle = PPtPenStyle.Dot;
                        break;
                    default:
                        penStyle = PPtPenStyle.Solid;
                        break;
                }

                // The stroke's rotation is passed along with the offset and scale, so
                // PowerPointControl receives the full transform of the view model.
                pptControl.AddStrokes(absIndex, obj.Strokes, offset, scale, drawObj.RotationAngle, _canvasBounds, out name, startStyle: startStyle, endStyle: endStyle, penStyle: penStyle);
            }
            else if (drawObj.Type == DrawingObjectType.Shape)
            {
                // ShapeType decides both which interface the object is cast to and which
                // PowerPointControl method receives it.
                IShapeDrawingObject obj = drawObj.DrawingObject as IShapeDrawingObject;
                if (obj.ShapeType == ShapeType.Line)
                {
                    ILineDrawingObject line = obj as ILineDrawingObject;

                    // The shape branches use a WPF DrawingAttributes only to carry color,
                    // thickness and the highlighter flag into the Add call.
                    var attribute = new DrawingAttributes()
                                        {
                                            Color = line.Color,
                                            Width = line.Thickness,
                                            IsHighlighter = line.IsHighlighter
                                        };
                    
                    int absIndex = pptControl.ToAbsoluteSlideIndex(pageIndex);

                    // A line carries its own tip and pen styles. They are mapped exactly as in the
                    // stroke branch.
                    PPtTipStyle startStyle = PPtTipStyle.None;
                    switch (line.StartTipStyle)
                    {
                        case TipStyle.None:
                            startStyle = PPtTipStyle.None;
                            break;
                        case TipStyle.Diamond:
                            startStyle = PPtTipStyle.Diamond;
                            break;
                        case TipStyle.Circle:
                            startStyle = PPtTipStyle.Circle;
                            break;
                        case TipStyle.Triangle:
                            startStyle = PPtTipStyle.Triangle;
                            break;
                        case TipStyle.SharpTriangle:
                            startStyle = PPtTipStyle.SharpTriangle;
                            break;
                        default:
                            startStyle = PPtTipStyle.None;
                            break;
                    }

                    PPtTipStyle endStyle = PPtTipStyle.None;
                    switch (line.EndTipStyle)
                    {
                        case TipStyle.None:
                            endStyle = PPtTipStyle.None;
                            break;
                        case TipStyle.Diamond:
                            endStyle = PPtTipStyle.Diamond;
                            break;
                        case TipStyle.Circle:
                            endStyle = PPtTipStyle.Circle;
                            break;
                        case TipStyle.Triangle:
                            endStyle = PPtTipStyle.Triangle;
                            break;
                        case TipStyle.SharpTriangle:
                            endStyle = PPtTipStyle.SharpTriangle;
                            break;
                        default:
                            endStyle = PPtTipStyle.None;
                            break;
                    }

                    PPtPenStyle penStyle = PPtPenStyle.Solid;
                    switch (line.Style)
                    {
                        case PenStyle.Solid:
                            penStyle = PPtPenStyle.Solid;
                            break;
                        case PenStyle.Dash:
                            penStyle = PPtPenStyle.Dash;
                            break;
                        case PenStyle.DashDot:
                            penStyle = PPtPenStyle.DashDot;
                            break;
                        case PenStyle.DashDotDot:
                            penStyle = PPtPenStyle.DashDotDot;
                            break;
                        case PenStyle.Dot:
                            penStyle = PPtPenStyle.Dot;
                            break;
                        default:
                            penStyle = PPtPenStyle.Solid;
                            break;
                    }

                    // A line is sent by its two endpoints. Unlike strokes, no offset or scale from
                    // the view model is applied.
                    pptControl.AddLine(absIndex, line.StartPosition, line.EndPosition, attribute, _canvasBounds, out name, startStyle, endStyle, penStyle);
                }
                else if (obj.ShapeType == ShapeType.Rectangle)
                {
                    IRectangleDrawingObject rect = obj as IRectangleDrawingObject;

                    var attribute = new DrawingAttributes()
                                        {
                                            Color = rect.Color,
                                            Width = rect.Thickness,
                                            IsHighlighter = rect.IsHighlighter
                                        };

                    int absIndex = pptControl.ToAbsoluteSlideIndex(pageIndex);

                    // Rectangles use their own Bounds and RotaionAngle instead of the view model's
                    // offset and scale. Ellipses and the generic shapes below do the same.
                    pptControl.AddRectangle(absIndex, rect.Bounds, attribute, rect.RotaionAngle, _canvasBounds, out name);
                }
                else if (obj.ShapeType == ShapeType.Ellipse)
                {
                    IEllipseDrawingObject ellipse = obj as IEllipseDrawingObject;

                    var attribute = new DrawingAttributes()
                                        {
                                            Color = ellipse.Color,
                                            Width = ellipse.Thickness,
                                            IsHighlighter = ellipse.IsHighlighter
                                        };

                    int absIndex = pptControl.ToAbsoluteSlideIndex(pageIndex);

                    pptControl.AddEllipse(absIndex, ellipse.Bounds, attribute, ellipse.RotaionAngle, _canvasBounds, out name);
                }
                else if (obj.ShapeType == ShapeType.Triangle)
                {
                    var attribute = new DrawingAttributes()
                                        {
                                            Color = obj.Color,
                                            Width = obj.Thickness,
                                            IsHighlighter = obj.IsHighlighter
                                        };

                    int absIndex = pptControl.ToAbsoluteSlideIndex(pageIndex);

                    // Triangle, OvalCallout and RightTriangle need only IShapeDrawingObject
                    // members, so they skip the extra cast and share AddShape with a PPTShapeType.
                    pptControl.AddShape(absIndex, obj.Bounds, PPTShapeType.Triangle, attribute, obj.RotaionAngle, _canvasBounds, out name);
                }
                else if (obj.ShapeType == ShapeType.OvalCallout)
                {
                    var attribute = new DrawingAttributes()
                                        {
                                            Color = obj.Color,
                                            Width = obj.Thickness,
                                            IsHighlighter = obj.IsHighlighter
                                        };

                    int absIndex = pptControl.ToAbsoluteSlideIndex(pageIndex);

                    pptControl.AddShape(absIndex, obj.Bounds, PPTShapeType.OvalCallout, attribute, obj.RotaionAngle, _canvasBounds, out name);
                }
                else if (obj.ShapeType == ShapeType.RightTriangle)
                {
                    var attribute = new DrawingAttributes()
                                        {
                                            Color = obj.Color,
                                            Width = obj.Thickness,
                                            IsHighlighter = obj.IsHighlighter
                                        };
                    int absIndex = pptControl.ToAbsoluteSlideIndex(pageIndex);

                    pptControl.AddShape(absIndex, obj.Bounds, PPTShapeType.RightTriangle, attribute, obj.RotaionAngle, _canvasBounds, out name);
                }
                else
                {
                    // Shape types without a branch export nothing, and the null name tells the
                    // caller so.
                    name = null;
                }
            }
            else if (drawObj.Type == DrawingObjectType.Text)
            {
                ITextDrawingObject obj = drawObj.DrawingObject as ITextDrawingObject;

                // Text attributes are rebuilt for the Office service. The color is converted with
                // ToDrawingColor to the System.Drawing form that the model's Color property is not
                // in.
                WhiteBoard.Model.Service.Office.TextDrawingAttribute att = new WhiteBoard.Model.Service.Office.TextDrawingAttribute()
                                               {
                                                   Text = obj.Text,
                                                   Color = obj.Color.ToDrawingColor(),
                                                   FontFamilyName = obj.FontFamilyName,
                                                   FontSize = obj.FontSize,
                                                   FontStyle = obj.FontStyle
                                               };
                int absIndex = pptControl.ToAbsoluteSlideIndex(pageIndex);

                pptControl.AddText(absIndex, obj.Bounds, att, obj.RotaionAngle, _canvasBounds, out name);
            }
            else
            {
                // Object types other than stroke, shape and text produce no slide shape.
                name = null;
            }
            return name;
        }

        /// <summary>
        /// Opens a file-selection dialog through the Messenger. Returns the first chosen path, or
        /// null when nothing is chosen.
        /// </summary>
        private string SelectPowerPointFile()
        {
            // When the user setting asks for it, the tablet input panel is started before the
            // dialog appears.
            if (SettingModel.UserProperties.General.ShowTabletPCInputPanel)
            {
                TabTipsManager.StartTabTips();
            }

            // A remembered directory that no longer exists is replaced by the default document
            // directory. The replacement is stored in the field, so later calls start there too.
            if (Directory.Exists(_initialPPTDirectory) == false)
            {
                _initialPPTDirectory = ApplicationModel.DefaultDocumentDirectoryPath;
            }

            // The filter offers .ppt and .pptx under one localized label, for example
            // "<label>(*.ppt,*.pptx)|*.ppt;*.pptx".
            string[] filePaths = this.Messenger.Raise(new OpenFileSelectionMessage
                                                          {
                                                              Title = "PowerPoint",
                                                              Filter =
                                                                  "{0}(*.ppt,*.pptx)|*.ppt;*.pptx".AsFormat(
                                                                      WhiteBoard.View.Resource.String.Word.PPTFile),
                                                              AddExtension = true,
                                                              CheckPathExists = false,
                                                              DefaultExtension = ".ppt",
                                                              FilterIndex = 0,
                                                              InitialDirectory = _initialPPTDirectory
                                                          });
            // A null result and an empty array are both treated as a cancelled selection.
            if (filePaths == null || filePaths.Length == 0)
            {
                return null;
            }

            return filePaths[0];
        }

        /// <summary>
        /// Writes the text objects of one page to a new UTF-8 .txt file in the document directory.
        /// Returns an array holding that path, or an empty array when the page has no text. Throws
        /// InvalidOperationException when no board is current.
        /// </summary>
        private string[] OutputTextFile(int pageIndex)
        {
            var vm = CurrentBoard;
            if (vm == null)
            {
                throw new InvalidOperationException();
            }

            List<string> results = new List<string>();

            // The document directory is created on demand, before any path is built inside it.
            string dirPath = SettingModel.UserProperties.General.DocumentDirectoryPath;
            if (Directory.Exists(dirPath) == false)
            {
                Directory.CreateDirectory(dirPath);
            }

            string filePath = string.Empty;

            try
            {
                // CreateUniqueFilePath only computes a free name. No file exists until the
                // FileStream below opens, so a page without text leaves nothing on disk.
                filePath = CreateUniqueFilePath(dirPath, ".txt");

                // pageIndex is used unchecked as the index into DrawingPages.
                IList<IDrawingObject> objs = vm.DrawingBoard.DrawingPages[pageIndex].DrawingObjects;
                List<ITextDrawingObject> texts = new List<ITextDrawingObject>();
                // An object is kept only when its Type is Text and it also implements
                // ITextDrawingObject.
                foreach (IDrawingObject obj in objs)
                {
                    if (obj.Type != DrawingObjectType.Text)
                    {
                        continue;
                    }

                    var text = obj as ITextDrawingObject;
                    if (text == null)
                    {
                        continue;
                    }

                    texts.Add(text);
                }
                if (texts.Count == 0)
                {
                    return results.ToArray();
                }

                // Insertion sort into reading order, by Y and then by X. Because only strictly
                // greater neighbours are shifted, ties keep their page order. For example,
                // (50,10), (5,10), (0,0) become (0,0), (5,10), (50,10).
                ITextDrawingObject value = null;
                for (int i = 1; i < texts.Count; ++i)
                {
                    value = texts[i];
                    int index = i;
                    while (index > 0)
                    {
                        if (texts[index - 1].Bounds.Y > value.Bounds.Y)
                        {
                            texts[index] = texts[index - 1];
                            index--;
                            continue;
                        }
                        else if (texts[index - 1].Bounds.Y == value.Bounds.Y)
                        {
                            if (texts[index - 1].Bounds.X > value.Bounds.X)
                            {
                                texts[index] = texts[index - 1];
                                index--;
                                continue;
                            }
                        }

                        break;
                    }

                    texts[index] = value;
                }

                // FileMode.CreateNew throws IOException instead of overwriting if a file with this
                // name appeared after the path was chosen.
                using (FileStream fs = new FileStream(filePath, FileMode.CreateNew))
                using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8))
                {
                    // Texts are grouped into lines by vertical distance. basePos holds the Y of
                    // the first text on the current line. A text more than 20 units below it
                    // starts a new line, and any other text joins the line after a tab. For Y
                    // values 0, 15 and 25, the 15 joins the first line (0+20 is not less than 15).
                    // The 25 starts a new line and becomes the new basePos.
                    double basePos = texts[0].Bounds.Y;
                    string lineText = string.Empty;

                    for (int i = 0; i < texts.Count; ++i)
                    {
                        ITextDrawingObject text = texts[i];
                        if (i != 0)
                        {
                            if (basePos + 20 < text.Bounds.Y)
                            {
                                // Each line ends with CRLF whatever the platform.
                                sw.Write(lineText + "\r\n");
                                lineText = string.Empty;
                                basePos = text.Bounds.Y;
                            }
                            else
                            {
                                // The tab is added only after existing content. A line whose
                                // earlier texts are all empty strings gets no leading tab.
                                if (lineText != string.Empty)
                                {
                                    lineText += "\t";
                                }
                            }
                        }

                        lineText += text.Text;
                    }

                    // The last line is never followed by a new text, so it is flushed here unless
                    // it is empty.
                    if (lineText != string.Empty)
                    {
                        sw.Write(lineText + "\r\n");
                    }

                    sw.Close();
                }

                // The path is added only after the writer has finished without an exception.
                results.Add(filePath);
            }
            catch (OutOfMemoryException exp)
            {
                throw;
            }
            catch (Exception exp)
            {
                throw;
            }
            finally
            {
                GC.Collect();
                GC.WaitForFullGCComplete();
            }

            return results.ToArray();
        }

        /// <summary>
        /// Writes text objects to a new PDF in the document directory and returns its path. A
        /// negative pageIndex exports every page of the current board, and any other value exports
        /// that single page. Returns null when there is nothing to write, and throws
        /// InvalidOperationException when no board is current.
        /// </summary>
        private string SaveText(int pageIndex)
        {
            var vm = CurrentBoard;
            if (vm == null)
            {
                throw new InvalidOperationException();
            }

            // In all-pages mode, the method returns early when the board reports no text objects
            // at all, so no PDF document is built.
            if (pageIndex < 0 && vm.GetDrawingObjectCount(DrawingObjectType.Text) == 0)
            {
                return null;
            }

            string path;
            try
            {
                // The .pdf name follows the same timestamp rule as the text export.
                path = CreateUniqueFilePath(SettingModel.UserProperties.General.DocumentDirectoryPath, ".pdf");

                using (HPdf.HPdfDoc pdfDoc = new HPdf.HPdfDoc())
                {
                    if (pageIndex < 0)
                    {
                        // In all-pages mode, the bool result is ignored. Pages without text simply
                        // add no PDF page.
                        foreach (DrawingPageViewModel page in vm.Pages)
                        {
                            SaveText(pdfDoc, page.DrawingPage);
                        }
                    }
                    else
                    {
                        IDrawingPage page = vm.DrawingBoard.DrawingPages[pageIndex];
                        // For a single page without text, the method returns before SaveToFile.
                        // The using block disposes the document, and no file is written.
                        if (SaveText(pdfDoc, page) == false)
                        {
                            return null;
                        }
                    }
                    // The file is written only after every requested page has been added.
                    pdfDoc.SaveToFile(path);
                }
            }
            catch (OutOfMemoryException exp)
            {
                throw;
            }
            catch (Exception exp)
            {
                throw;
            }
            finally
            {
                // Besides a full collection, the finally block also waits for pending finalizers.
                // The document's Dispose has already run by this point.
                GC.Collect();
                GC.WaitForFullGCComplete();
                GC.WaitForPendingFinalizers();
            }

            return path;
        }

        /// <summary>
        /// Adds one PDF page sized to the primary screen and prints each text object of the page at
        /// its board position. Returns false, without adding a page, when the page holds no text.
        /// </summary>
        private bool SaveText(HPdf.HPdfDoc pdfDoc, IDrawingPage page)
        {
            List<ITextDrawingObject> texts = new List<ITextDrawingObject>();
            // Unlike OutputTextFile, this filter relies only on the cast and does not check Type.
            foreach (IDrawingObject obj in page.DrawingObjects)
            {
                var text = obj as ITextDrawingObject;
                if (text != null)
                {
                    texts.Add(text);
                }
            }
            if (texts.Count == 0)
            {
                return false;
            }

            // Primary screen bounds set both the page size and the base for flipping Y below.
            System.Drawing.Rectangle rect = System.Windows.Forms.Screen.PrimaryScreen.Bounds;

            HPdf.HPdfPage pdfPage = pdfDoc.AddPage();

            pdfPage.SetWidth(rect.Width);
            pdfPage.SetHeight(rect.Height);

            // One Helvetica font is fetched for the whole page. Only each object's size and color
            // change per text, and FontFamilyName and FontStyle are not applied.
            HPdf.HPdfFont font = pdfDoc.GetFont("Helvetica", null);
            pdfPage.BeginText();
            try
            {
                foreach (ITextDrawingObject text in texts)
                {
                    // Color channels are scaled from 0–255 to 0–1. For example, R=255 gives 1.0
                    // and R=128 gives about 0.502.
                    pdfPage.SetRGBFill((float)(text.Color.R) / 255.0f, (float)(text.Color.G) / 255.0f, (float)(text.Color.B) / 255.0f);
                    pdfPage.SetFontAndSize(font, (float)text.FontSize);
                    // The board's Y grows downward, so it is measured up from rect.Bottom. On a
                    // screen 1080 high starting at 0, a text at Y=100 is drawn at 980.
                    pdfPage.TextOut((float)text.Bounds.X, (float)(rect.Bottom - text.Bounds.Y), text.Text);
                }
            }
            finally
            {
                // EndText runs in finally, so the text block is closed even when an output call
                // throws.
                pdfPage.EndText();
            }

            return true;
        }

        /// <summary>
        /// Forces any in-progress drawing and selection to finish through Messenger messages, and
        /// clears the selection when unselect is true. It then cancels a pending menu touch,
        /// scrolling and region capture on the main form. Finally it runs the grouping decision,
        /// which itself calls CompleteDrawingObjects after these messages.
        /// </summary>
        public void ObjectForceComplete(bool unselect)
        {
            this.Messenger.Raise(new ForceCompleteDrawingObjectMessage("DrawingObject"));
            this.Messenger.Raise(new ForceCompleteSelectionMessage("DrawingObject"));
            if (unselect)
            {
                this.Messenger.Raise(new DrawingObjectAllUnselectMessage("DrawingObject"));
            }

            _mainForm.MainWindow.CancelMenuTouchDown();
            _mainForm.ForceCompleteScroll();
            _mainForm.CancelRegionCapture();

            this.AutoGroupingObjectDecide();
        }

        /// <summary>
        /// Always completes drawing objects first. Grouping timeouts fire only when stroke auto
        /// grouping is enabled. A null penId fires them for every pen in Pens.GetPens(). A given
        /// penId fires them only if that pen is in the list, and at most once.
        /// </summary>
        public void AutoGroupingObjectDecide(PenID? penId = null)
        {
            _mainForm.CompleteDrawingObjects();
            if (SettingModel.UserProperties.General.IsStrokeAutoGroupingEnabled == false)
            {
                return;
            }

            if (penId != null)
            {
                foreach (PenInfo pen in Pens.GetPens())
                {
                    // Comparing the nullable penId with pen.Id uses the lifted operator. An id not
                    // in the list fires nothing.
                    if (penId == pen.Id)
                    {
                        _mainForm.MainWindow.DrawingForm.GroupingTimeoutEvent(pen.Id);
                        break;
                    }
                }
            }
            else
            {
                foreach (PenInfo pen in Pens.GetPens())
                {
                    _mainForm.MainWindow.DrawingForm.GroupingTimeoutEvent(pen.Id);
                }
            }
        }

        /// <summary>
        /// Repeats cmd for every other touch pen. Before each call, parameters[0] is overwritten in
        /// place with that pen's id, so afterwards the collection holds the last pen's id. Pens
        /// that are not touch, and calls for a non-touch penId, do nothing.
        /// </summary>
        public void TouchCommandRecursiveCall(PenID penId, ICommand cmd, CommandParameterCollection parameters)
        {
            if (penId.IsTouch && _touchCommandRecursiveCall)
            {
                // The flag is cleared during the loop, so a cmd.Execute that calls back into this
                // method returns at once instead of fanning out again.
                _touchCommandRecursiveCall = false;
                foreach (PenInfo pen in Pens)
                {
                    if (pen.Id.IsTouch && pen.Id != penId)
                    {
                        parameters[0] = pen.Id;
                        cmd.Execute(parameters);
                    }
                }
                _touchCommandRecursiveCall = true;
            }
        }

        /// <summary>
        /// Only on Windows XP, schedules one magnifier update one second later. On other systems
        /// the method does nothing.
        /// </summary>
        private void UpdateMagnifierDialog()
        {
            if (System.Environment.OSVersion.IsWindowsXP())
            {
                // WindowsXP の Magnification API では Window.SizeChanged の取得が遅いので、
                // 1秒遅らせて再設定を行うタイマーを設置。SizeChanged は矩形をまたがなくても遅い時は遅い。
                DispatcherTimer recalculateTimer = new DispatcherTimer(
                    TimeSpan.FromMilliseconds(1000), DispatcherPriority.Background, (sender, e) =>
                    {
                        // The dialog may have been closed before the timer fires, so it is checked
                        // for null at that moment.
                        if (this._mainForm.MainWindow.MagnifierDialog != null)
                        {
                            this._mainForm.MainWindow.MagnifierDialog.Update();
                        }

                        ((DispatcherTimer)sender).Stop();
                    },
                    this.Dispatcher);

                // The timer stops itself in its own callback after the first tick, so it fires
                // once.
                recalculateTimer.Start();
            }
        }

        /// <summary>
        /// Reloads the pressure conversion table each time settings are applied.
        /// </summary>
        private void SettingApplied(object sender, EventArgs e)
        {
            SetConvertPressureTable();
            return;
        }

        /// <summary>
        /// Looks next to the entry assembly for a pressure table file and loads it into the
        /// pen/touch monitor service. ConvertPressure2.txt wins when both files exist, because it
        /// is checked second. With neither file present, the table is cleared. Without the service
        /// the method does nothing, and any exception from loading or clearing is caught and
        /// ignored.
        /// </summary>
        internal void SetConvertPressureTable()
        {
            IPenTouchMonitor mon = ServiceProvider.Default.GetService<IPenTouchMonitor>("WhiteBoard.Model.Service.PenTouchMonitor");
            if (mon == null)
            {
                return;
            }

            string myPath = System.Reflection.Assembly.GetEntryAssembly().Location;
            string myDir = Path.GetDirectoryName(myPath);

            // 筆圧補正テーブルを探して読み込む
            string loadPath = "";
            string path1 = string.Format(@"{0}\{1}", myDir, @"ConvertPressure1.txt");
            if (File.Exists(path1))
            {
                loadPath = path1;
            }
            string path2 = string.Format(@"{0}\{1}", myDir, @"ConvertPressure2.txt");
            if (File.Exists(path2))
            {
                loadPath = path2;
            }

            try
            {
                if (string.IsNullOrEmpty(loadPath) == false)
                {
                    mon.LoadPressureConvertionTable(loadPath);
                }
                else
                {
                    mon.ClearPressureConvertionTable();
                }
            }
            catch (Exception exp)
            {
            }
        }

        /// <summary>
        /// Uses the current local time for the name.
        /// </summary>
        public static string CreateUniqueFilePath(string dirPath, string ext)
        {
            return CreateUniqueFilePath(dirPath, ext, null);
        }

        /// <summary>
        /// Builds a path named "wb" plus a four-digit year and two-digit month, day, hour and
        /// minute, followed by ext, which should include its dot. If that file exists, _001, _002
        /// and so on are tried until a free name is found. D3 sets only a minimum width, so number
        /// 1000 still works. Existence is only checked, and the name is not reserved.
        /// </summary>
        public static string CreateUniqueFilePath(string dirPath, string ext, DateTime? dateTime)
        {
            DateTime date = dateTime ?? DateTime.Now;
            string filePathName = @"wb{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}".AsFormat(date.Year, date.Month, date.Day, date.Hour, date.Minute);
            
            string fileName = @"{0}{1}".AsFormat(filePathName, ext);
            string filePath = Path.Combine(dirPath, fileName);
            if (File.Exists(filePath))
            {
                int no = 1;
                do
                {
                    fileName = @"{0}_{1:D3}{2}".AsFormat(filePathName, no++, ext);
                    filePath = Path.Combine(dirPath, fileName);
                }
                while (File.Exists(filePath));
            }

            return filePath;
        }

        /// <summary>
        /// Shows a save dialog and returns the chosen path, or null on cancel. The suggested name
        /// is defaultFileName if given, otherwise a unique timestamp name in the initial directory
        /// with the first extension.
        /// </summary>
        private string SelectOutputFilePath(string dlgTitle, string fileText, string[] fileExts, string latestDir, DateTime? dateTime = null, string defaultFileName = null)
        {
            // A null latestDir falls back to the document directory from the user settings.
            string initialDir = latestDir ?? SettingModel.UserProperties.General.DocumentDirectoryPath;

            if (SettingModel.UserProperties.General.ShowTabletPCInputPanel)
            {
                TabTipsManager.StartTabTips();
            }

            // An empty extension list yields an empty suggested extension, and nothing is appended
            // to the chosen name.
            string fileExt = fileExts.Count() > 0 ? fileExts[0] : "";

            // For example, fileText "Image" with {".png", ".jpg"} builds the filter
            // "Image(*.png,*.jpg)|*.png;*.jpg".
            var saveFileDialog = new System.Windows.Forms.SaveFileDialog()
            {
                Title = dlgTitle,
                Filter = "{0}({1})|{2}".AsFormat(fileText,
                           string.Join(",", fileExts.Select(x => "*" + x).ToArray()),
                           string.Join(";", fileExts.Select(x => "*" + x).ToArray()
                               )),
                AddExtension = true,
                CheckFileExists = false,
                CheckPathExists = false,
                FilterIndex = 0,
                InitialDirectory = initialDir,
                RestoreDirectory = true,
                FileName = string.IsNullOrEmpty(defaultFileName) ? Path.GetFileName(CreateUniqueFilePath(initialDir, fileExt, dateTime)) : defaultFileName
            };

            // The proxy shows the dialog at DialogDisplayPosition, with the main window passed to
            // ShowDialog.
            var proxy = new PositionableDialogProxy(saveFileDialog)
            {
                DisplayPosition = this.DialogDisplayPosition
            };
            var dialogResult = proxy.ShowDialog(_mainForm.MainWindow);
            if (dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                var ext = Path.GetExtension(saveFileDialog.FileName);
                foreach (string x in fileExts)
                {
                    // Extensions are compared ignoring case, so "a.PNG" is accepted for ".png".
                    // "a.txt" becomes "a.txt.png" when .png is the first extension.
                    if (String.Compare(ext, x, true) == 0)
                    {
                        return saveFileDialog.FileName;
                    }
                }
                return saveFileDialog.FileName + fileExt;
            }

            return null;
        }
    }
}
