using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using System.Printing;
using System.Printing.Interop;
using System.Windows.Interop;
using System.Windows.Documents;
using System.Windows.Markup;

using WpfApplicationFramework;
using System.Windows.Media;
using Model = WhiteBoard.Model;
using System.Threading;
using Microsoft.Win32;
using WhiteBoard;
using WhiteBoard.View.Utility;
using WhiteBoard.View.Resource;
using WhiteBoard.Model.Application;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using Point = System.Drawing.Point;
using Pen = System.Drawing.Pen;
using Brush = System.Drawing.Brush;
using Color = System.Drawing.Color;
using Rectangle = System.Drawing.Rectangle;
using RectangleF = System.Drawing.RectangleF;
using Rect = System.Windows.Rect;
using Size = System.Windows.Size;


namespace WhiteBoard.View {
    using DrawingObject;
    
    
    /// <summary>
    /// 描画画面フォームのクラス
    /// </summary>
    internal partial class DrawingForm : DrawingFormBase {
        #region メソッド
        
        /// <summary>
        /// ファイルリストからの貼り付けを処理します
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="penId"></param>
        /// <param name="fileList"></param>
        private void PasteFromClipboard(System.Nullable<Point> pos, System.Nullable<PenID> penId, string[] fileList) {
            //画像の読み込みで画像メモリ容量が超えたならば真
            bool overLoadedImageError = false;
            //メモリ不足で画像の読み込みが失敗したならば真
            bool outOfMemoryError = false;
            //画像の読み込みで読み込んだ画像メモリ容量の合計
            long loadedImageDataSize = 0;
            //読み込んだビットマップのリスト
            List<System.Drawing.Bitmap> bitmapList = new List<System.Drawing.Bitmap>();
            //画像サイズが大き過ぎて読み込めなかったものが1つでもあったら真
            bool overLoadedImageSize = false;

            // The canvas size is the same one the bitmap overload later resizes against, so the
            // memory total summed here matches the sizes that will actually be loaded.
            System.Windows.Rect canvasBounds = ((MainWindowViewModel)_mainWindow.DataContext).CanvasBounds;
            System.Windows.Size travelCanvasSize = canvasBounds.Size;

            // Every file is attempted in order; a file that is too large or cannot be read only
            // sets a flag, while exceeding the memory budget stops the loop, leaving later files
            // unread.
            for (int i = 0; i < fileList.Length; i++) {
                try {
                    //受け取った画像ファイルのビットマップを作成する
                    System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(fileList[i]);
                    //最大画像サイズを超えた場合
                    if (bitmap.Width > ApplicationModel.MaximumImageSize.Width
                            || bitmap.Height > ApplicationModel.MaximumImageSize.Height) {
                        // The bitmap is disposed here because it never reaches bitmapList; the
                        // flag makes the resolution error appear once after all pasting is done.
                        overLoadedImageSize = true;
                        bitmap.Dispose();
                        continue;
                    }
                    // 以下の処理で、LoadImageメソッド内を替えなくて済むように、リサイズしたサイズを予め計算しておく
                    System.Windows.Size resizedSize = ImageDrawingObjectViewModel.CalculateResizedSize((double)bitmap.Width, (double)bitmap.Height, travelCanvasSize);

                    // 画像メモリ容量の合計を計算する
                    loadedImageDataSize += ImageDrawingObjectViewModel.CalculateImageDataSize((int)resizedSize.Width, (int)resizedSize.Height);
                    // 画像の読み込みで画像メモリ容量が足りないとき
                    if (!DrawingBoard.CheckLoadedImageDataSize(loadedImageDataSize)) {
                        // loadedImageDataSize already includes this image, so the budget is
                        // exceeded by the cumulative total; images already in bitmapList before
                        // this one are still pasted.
                        overLoadedImageError = true;
                        bitmap.Dispose();
                        break;
                    }
                    // From here the list holds the bitmap; it is later either disposed in the
                    // PowerPoint branch or passed to the bitmap overload, which disposes it after
                    // resizing.
                    bitmapList.Add(bitmap);
                } catch (System.OutOfMemoryException) {
                    // A failed Bitmap constructor leaves nothing to dispose; the flag is set and
                    // the loop continues with the next file.
                    outOfMemoryError = true;
                } catch (Exception) {
                    //処理できないファイルは無視して、次のファイルを処理
                }
            }
            
            //ファイルの前処理がすべて完了してから貼り付け処理をします
            if (bitmapList.Count > 0) {
                // On a PowerPoint board images may not be pasted, so every loaded bitmap is
                // disposed and the method returns before the size, memory and capacity flags are
                // reported.
                if (_drawBoard.DrawingBoard.Type == DrawingBoardType.PowerPoint) {
                    this.ShowErrorMessageBoxDrawingForm(Resource.String.Message.Error.PowerPointImagePasteProhibit_040);
                    foreach (System.Drawing.Bitmap loadedBitmap in bitmapList) {
                        loadedBitmap.Dispose();
                    }
                    return;
                }
                // One group for all images means a single undo removes the whole paste; passing a
                // non-null group also makes the bitmap overload add its object with false as the
                // second argument and leave history registration to this method.
                EditHistory.EditHistoryGroup historyGroup = new EditHistory.EditHistoryGroup();
                // The i-th image is shifted by i × COPY_OBJ_MOVE_DISTANCE on both axes from pos,
                // so for i = 2 it lands at pos plus twice the distance in X and Y and does not
                // cover the earlier ones.
                for (int i = 0; i < bitmapList.Count; i++) {
                    //貼り付け座標がnullの場合は画面中心を貼り付け先にする
                    if (!pos.HasValue) {
                        // pos is filled in only on the first pass, with the centre of the primary
                        // screen (1920×1080 gives 960,540), and every later image reuses it as its
                        // base.
                        pos = new Point(Screen.PrimaryScreen.Bounds.Width / 2,
                                        Screen.PrimaryScreen.Bounds.Height / 2);
                    }
                    //ほかの画像にかぶらないように、コピー貼り付けの場合はずらす
                    this.PasteFromClipboard(new Point(pos.Value.X + i * COPY_OBJ_MOVE_DISTANCE,
                                                      pos.Value.Y + i * COPY_OBJ_MOVE_DISTANCE),
                                            penId, bitmapList[i], historyGroup);
                }
                // The group is registered once, after all images have been handed to the bitmap
                // overload.
                _drawPage.AddEditHistory(historyGroup);
            }
            //読み込めなかったものが一つでもあれば、エラー表示
            if (overLoadedImageSize) {
                // Errors are reported only after the paste, one message per kind that occurred, in
                // the order resolution, out of memory, capacity.
                this.ShowErrorMessageBoxDrawingForm(Resource.String.Message.Error.PictureResolutionTooLarge_045);
            }
            if (outOfMemoryError) {
                this.ShowErrorMessageBoxDrawingForm(Resource.String.Message.Error.FileLoadFailed_OutOfMemory_025);
            }
            if (overLoadedImageError) {
                this.ShowErrorMessageBoxDrawingForm(Resource.String.Message.Error.ImagePasteCapacityOver_047);
            }
        }
        
        /// <summary>
        /// 共有データの貼り付けを処理します
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="penId"></param>
        /// <param name="drawObjs"></param>
        private void PasteFromClipboard(Point pos, PenID penId, IList<DrawingObjectViewModel> drawObjs) {
            // Undoデータのグループ
            EditHistory.EditHistoryGroup historyGroup = new EditHistory.EditHistoryGroup();
            // Undo登録データを作成後に、選択表示しなくなるように最初に選択を解除しておく
            this.UnselectAll();

            // groupInfo collects every pasted object under penId so that, at the end, they become
            // the pen's single current selection.
            GroupInfo groupInfo = new GroupInfo(penId);
            // ペーストする前に選択枠の矩形を算出
            Rect rect = GetSelectObjectsRect(drawObjs);

            //マウス座標をBackBuffer座標系に変換
            pos = new Point((int)((pos.X + _viewport.X) / _drawScale), (int)((pos.Y + _viewport.Y) / _drawScale));

            // 選択している図形の範囲の中心がpos（マウス座標）になるように調整
            int offsetX = (int)(pos.X - rect.X - rect.Width / 2d);
            // pos is now in back-buffer coordinates: pos (400,300), viewport (100,50) and scale 2
            // give (250,175); with rect (100,100,200,100) the offsets become 250−100−100 = 50 and
            // 175−100−50 = 25, which puts the rectangle's centre on pos.
            int offsetY = (int)(pos.Y - rect.Y - rect.Height / 2d);

            //マウス座標から選択している図形の非選択枠の中心までのオフセットを求める
            //中心から図形の座標までのオフセットを求める
            //マウス座標＋マウス座標から図形座標までのオフセットが図形の座標になる様に移動
            //画面の範囲君内ならそのまま移動

            //マウス座標からはみ出るなら
            //画面左のとき
            //画面右のとき


            // 図形が範囲内であるかどうか
            if (pos.X + rect.Width / 2d > Screen.PrimaryScreen.Bounds.Width) {
                // If centring would push the rectangle past the primary screen's right edge, the
                // offset is chosen so that its right edge sits exactly on the screen width.
                offsetX = (int)(Screen.PrimaryScreen.Bounds.Width - rect.Width - rect.X);
            } else if (0 > (pos.X - rect.Width / 2d)) {
                // If centring would push it past the left edge, the offset moves its left edge to
                // 0; the vertical checks below work the same way with height.
                offsetX = (int)(-rect.X);
            }
            if (pos.Y + rect.Height / 2d > Screen.PrimaryScreen.Bounds.Height) {
                offsetY = (int)(Screen.PrimaryScreen.Bounds.Height - rect.Height - rect.Y);
            } else if (0 > (pos.Y - rect.Height / 2d)) {
                offsetY = (int)(-rect.Y);
            }

            // オフセット処理するために、表示スケールを考慮しない矩形を取得する
            RectangleF rectNotConsiderScale = DrawingObjectViewModel.GetDrawingObjectBounds(drawObjs, _drawScale);

            // 共有データのビットマップを作成して描画オブジェクトを作成
            foreach (DrawingObjectViewModel drawObj in drawObjs) {
                // 画像メモリ容量
                long? imageDataSize = ImageDrawingObjectViewModel.CalculateImageDataSize(drawObj);
                // 画像の読み込みで画像メモリ容量が足りないとき
                if (imageDataSize != null && !DrawingBoard.CheckLoadedImageDataSize(imageDataSize.Value)) {
                    // The check is per object. Objects added before this one stay on the page, and
                    // returning here skips the history registration and the selection-dictionary
                    // update at the end.
                    this.ShowErrorMessageBoxDrawingForm(Resource.String.Message.Error.ImagePasteCapacityOver_047);
                    return;
                }
                // Rect is a value type, so the copy is shifted and written back to drawObj.Bounds
                // after any inner objects and line endpoints have been moved.
                Rect bounds = drawObj.Bounds;

                bounds.X += offsetX;
                bounds.Y += offsetY;

                //マウス座標へ移動させる
                //図形ならば座標を直接書き換え
                if (drawObj.Type == DrawingObjectType.Shape) {
                    // A line keeps its endpoints apart from its Bounds, so they must be shifted by
                    // the same offset or the line would draw at its old place.
                    LineDrawingObjectViewModel lineObj = drawObj as LineDrawingObjectViewModel;
                    if (lineObj != null) {
                        lineObj.StartPosition = new System.Windows.Point(
                                lineObj.StartPosition.X + offsetX,
                                lineObj.StartPosition.Y + offsetY);
                        lineObj.EndPosition = new System.Windows.Point(
                                lineObj.EndPosition.X + offsetX,
                                lineObj.EndPosition.Y + offsetY);
                    }
                } else if (drawObj.Type == DrawingObjectType.Group) {
                    // For a group, every member's bounds and, for lines, its endpoints are shifted
                    // here, while the group's own bounds are shifted through bounds below.
                    foreach (DrawingObjectViewModel innerObj in ((DrawingObjectGroupViewModel)drawObj).DrawingObjects) {
                        if (innerObj.Type == DrawingObjectType.Shape) {
                            LineDrawingObjectViewModel lineObj = innerObj as LineDrawingObjectViewModel;
                            if (lineObj != null) {
                                lineObj.StartPosition = new System.Windows.Point(
                                        lineObj.StartPosition.X + offsetX,
                                        lineObj.StartPosition.Y + offsetY);
                                lineObj.EndPosition = new System.Windows.Point(
                                        lineObj.EndPosition.X + offsetX,
                                        lineObj.EndPosition.Y + offsetY);
                            }
                        }
                        Rect innerObjBounds = innerObj.Bounds;
                        innerObj.Bounds = new Rect(
                                innerObjBounds.X + offsetX,
                                innerObjBounds.Y + offsetY,
                                innerObjBounds.Width,
                                innerObjBounds.Height);
                    }
                }
                drawObj.Bounds = bounds;

                // オフセットのための移動をする
                // 以下の処理では、貼り付けたら表示の大きさに拡大されるようにスケールを考慮した座標を引数として渡すため統一する。
                Point fromPoint = Point.Empty;
                Point toPoint = Point.Empty;

                int scaleOffsetX = toPoint.X - fromPoint.X;
                int scaleOffsetY = toPoint.Y - fromPoint.Y;
                float offsetToX = rectNotConsiderScale.X + scaleOffsetX;
                float offsetToY = rectNotConsiderScale.Y + scaleOffsetY;

                // This clamps the unscaled position into the back buffer; e.g. X = −30, width 100,
                // buffer width 1000 gives Min(Max(−30,0),900) = 0.
                offsetToX = Math.Min(Math.Max(offsetToX, 0), this._backBuffer.Size.Width - rectNotConsiderScale.Width);
                offsetToY = Math.Min(Math.Max(offsetToY, 0), this._backBuffer.Size.Height - rectNotConsiderScale.Height);

                // toPoint becomes the shift from the unscaled position to its clamped position; in
                // the example 0 + (0 − (−30)) = 30, and it is 0 when the bounds already fit.
                toPoint = new Point((int)(offsetToX + (fromPoint.X - rectNotConsiderScale.X))
                                    , (int)(offsetToY + (fromPoint.Y - rectNotConsiderScale.Y)));
                // The move is applied through TransformDrawingObject with the Move handle type,
                // passing the selection rectangle computed before the offsets.
                this.TransformDrawingObject(drawObj, SelectionHandleType.Move, fromPoint, toPoint, rect.ToRectangleF());

                //一つの描画オブジェクトを選択状態にする
                this.ClearObjectDifference(drawObj);
                // Each pasted object is selected, owned by the pen, added to groupInfo and the
                // page, and recorded in the history group, in that order.
                drawObj.IsSelected = true;

                //作成した描画オブジェクトのIDの保存を一つ保存
                drawObj.OwnerId = groupInfo.PenID;

                //同じ描画オブジェクトのIDを保存
                groupInfo.SelectedObjects.Add(drawObj);

                //描画オブジェクトををBackBufferかWindowのContentsに追加
                _drawPage.AddDrawingObject(drawObj, false);
                
                // Undoデータを登録
                historyGroup.Add(new EditHistory.AddDrawingObjectEditHistoryEntry(drawObj));
            }
            // Only if at least one object was pasted is the selection dictionary replaced by this
            // one group, so that the pasted objects are the only selection, and the history group
            // registered.
            if (historyGroup.Count > 0) {
                //選択状態の描画オブジェクトを管理する辞書をリセットする
                _groupInfoDict.Clear();
                _groupInfoDict.Add(groupInfo.PenID, groupInfo);

                _drawPage.AddEditHistory(historyGroup);
            }
        }

        // 描画オブジェクトを貼り付けます（座標の指定がない場合は貼り付けるたびにずらす）
        private void PasteFromClipboard(System.Nullable<Point> pos, System.Nullable<PenID> penId, IList<DrawingObjectViewModel> drawObjs) {
            // Without a position every call increments _copyCount, so repeated pastes step further
            // away: on the third paste the offset is 3 × COPY_OBJ_MOVE_DISTANCE.
            if (!pos.HasValue) {
                _copyCount++;
            }


            // Undoデータのグループ
            EditHistory.EditHistoryGroup historyGroup = new EditHistory.EditHistoryGroup();
            // Undo登録データを作成後に、選択表示しなくなるように最初に選択を解除しておく
            this.UnselectAll();

            // A null pen ID falls back to PenID.Empty, which also becomes the owner of every
            // pasted object and the key in _groupInfoDict.
            GroupInfo groupInfo = new GroupInfo(penId ?? PenID.Empty);
            // ペーストする前に選択枠の矩形を算出
            Rect rect = GetSelectObjectsRect(drawObjs);
            // 共有データのビットマップを作成して描画オブジェクトを作成
            foreach (DrawingObjectViewModel drawObj in drawObjs) {
                // 画像メモリ容量
                long? imageDataSize = ImageDrawingObjectViewModel.CalculateImageDataSize(drawObj);
                // 画像の読み込みで画像メモリ容量が足りないとき
                if (imageDataSize != null && !DrawingBoard.CheckLoadedImageDataSize(imageDataSize.Value)) {
                    this.ShowErrorMessageBoxDrawingForm(Resource.String.Message.Error.ImagePasteCapacityOver_047);
                    return;
                }
                Rect bounds = drawObj.Bounds;

                //貼り付けの座標の指定がなかったら
                int offsetX = COPY_OBJ_MOVE_DISTANCE * _copyCount;
                // The offset comes from the shared rect and _copyCount, so every object in one
                // paste moves by the same amount.
                int offsetY = COPY_OBJ_MOVE_DISTANCE * _copyCount;

                //貼り付け座標が指定してあるならば
                if (pos.HasValue) {
                    // With a position, the selection's top-left corner goes to pos plus one
                    // COPY_OBJ_MOVE_DISTANCE step on each axis.
                    offsetX = (int)(pos.Value.X - rect.X + COPY_OBJ_MOVE_DISTANCE);
                    offsetY = (int)(pos.Value.Y - rect.Y + COPY_OBJ_MOVE_DISTANCE);
                }

                //貼り付けてほかの図形が画面に収まらない位置に行くなら
                //ずらさずに元の位置に貼り付ける
                if (Screen.PrimaryScreen.Bounds.Width < (rect.X + rect.Width + offsetX)
                    || Screen.PrimaryScreen.Bounds.Height < (rect.Y + rect.Height + offsetY)) {
                    // If the shifted rectangle would end past the primary screen's right or bottom
                    // edge, the objects keep their original position and _copyCount restarts, so
                    // the next paste without a position begins the stagger again from zero.
                    offsetX = 0;
                    offsetY = 0;
                    _copyCount = 0;
                }

                // Bounds, line endpoints and group members are shifted the same way as in the
                // position-centred overload, but without a TransformDrawingObject step.
                bounds.X += offsetX;
                bounds.Y += offsetY;

                //貼り付けの座標分移動させる
                //図形ならば座標を直接書き換え
                if (drawObj.Type == DrawingObjectType.Shape) {
                    LineDrawingObjectViewModel lineObj = drawObj as LineDrawingObjectViewModel;
                    if (lineObj != null) {
                        lineObj.StartPosition = new System.Windows.Point(
                                lineObj.StartPosition.X + offsetX,
                                lineObj.StartPosition.Y + offsetY);
                        lineObj.EndPosition = new System.Windows.Point(
                                lineObj.EndPosition.X + offsetX,
                                lineObj.EndPosition.Y + offsetY);
                    }
                } else if (drawObj.Type == DrawingObjectType.Group) {
                    foreach (DrawingObjectViewModel innerObj in ((DrawingObjectGroupViewModel)drawObj).DrawingObjects) {
                        if (innerObj.Type == DrawingObjectType.Shape) {
                            LineDrawingObjectViewModel lineObj = innerObj as LineDrawingObjectViewModel;
                            if (lineObj != null) {
                                lineObj.StartPosition = new System.Windows.Point(
                                        lineObj.StartPosition.X + offsetX,
                                        lineObj.StartPosition.Y + offsetY);
                                lineObj.EndPosition = new System.Windows.Point(
                                        lineObj.EndPosition.X + offsetX,
                                        lineObj.EndPosition.Y + offsetY);
                            }
                        }
                        Rect innerObjBounds = innerObj.Bounds;
                        innerObj.Bounds = new Rect(
                                innerObjBounds.X + offsetX,
                                innerObjBounds.Y + offsetY,
                                innerObjBounds.Width,
                                innerObjBounds.Height);
                    }
                }
                drawObj.Bounds = bounds;


                //一つの描画オブジェクトを選択状態にする
                drawObj.IsSelected = true;

                //作成した描画オブジェクトのIDの保存を一つ保存
                drawObj.OwnerId = groupInfo.PenID;

                //同じ描画オブジェクトのIDを保存
                groupInfo.SelectedObjects.Add(drawObj);

                //描画オブジェクトををBackBufferかWindowのContentsに追加
                _drawPage.AddDrawingObject(drawObj, false);
                
                // Undoデータを登録
                historyGroup.Add(new EditHistory.AddDrawingObjectEditHistoryEntry(drawObj));
            }
            if (historyGroup.Count > 0) {
                //選択状態の描画オブジェクトを管理する辞書をリセットする
                _groupInfoDict.Clear();
                _groupInfoDict.Add(groupInfo.PenID, groupInfo);

                _drawPage.AddEditHistory(historyGroup);
            }
        }
        
        /// <summary>
        /// テキストの描画オブジェクトを貼り付けます
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="penId"></param>
        /// <param name="text"></param>
        private void PasteFromClipboard(System.Nullable<Point> pos, System.Nullable<PenID> penId, string text) {
            // The text object takes its font family, size and style from the defaults and starts
            // unselected; its size is measured below.
            TextDrawingObjectViewModel pasteDrawingObject
                    = new TextDrawingObjectViewModel {
                        Text = text,
                        FontFamilyName = TextDrawingObjectViewModel.GetDefaultFontFamilyName(),
                        FontSize = SettingModel.UserProperties.CharRecognition.DefaultFontSize,
                        FontStyle = SettingModel.UserProperties.CharRecognition.DefaultFontStyle,
                        IsSelected = false,
                        OwnerId = penId,
                    };
            
            // The primary screen bounds are the limit both for the default position and for the
            // text's maximum size before it is laid out again.
            Rectangle limitRect = Screen.PrimaryScreen.Bounds;
            
            // Whether anything is selected decides both the extra step at a given position and
            // whether the text is centred on that position later.
            var selectedObject = this.GetSelectedObjects();
            //貼り付け座標がnullの場合は画面中心を貼り付け先にする
            if (!pos.HasValue) {
                // With no position the text goes to the screen centre minus half of its current
                // bounds.
                pos = new Point((int)((limitRect.Width - pasteDrawingObject.Bounds.Width) / 2),
                                (int)((limitRect.Height - pasteDrawingObject.Bounds.Height) / 2));
            } else if(selectedObject.Count > 0) {
                // With a position and a current selection the text is shifted one
                // COPY_OBJ_MOVE_DISTANCE step so it does not sit exactly on the point.
                pos = new Point((pos.Value.X + COPY_OBJ_MOVE_DISTANCE),
                    ((pos.Value.Y)+ COPY_OBJ_MOVE_DISTANCE));
            }

            // 貼り付ける前のテキストオブジェクトのサイズを取得
            Rect newRect = pasteDrawingObject.CalculateBounds(this.BackBuffer.DeviceContext, new System.Windows.Point(pos.Value.X, pos.Value.Y));

            // 貼り付け前のテキストオブジェクトの表示サイズが表示領域を超えている場合
            // テキストの高さ調整
            if(newRect.Width > limitRect.Width || newRect.Height > limitRect.Height) {
                // 仮置きでレイアウトのために矩形作成
                Rect imsiRect = new Rect(newRect.X, newRect.Y, limitRect.Width, limitRect.Height);
                // Text larger than the screen is laid out again inside a screen-sized rectangle; a
                // result with zero or negative width or height means nothing is pasted.
                newRect = pasteDrawingObject.LayoutText(this.BackBuffer.DeviceContext, imsiRect);
                if(newRect.Width <= 0 || newRect.Height <= 0) {
                    return;
                }
            }

            // オフセットのための移動をする
            // 以下の処理では、貼り付けたら表示の大きさに拡大されるようにスケールを考慮した座標を引数として渡すため統一する。
            newRect.X = (newRect.X + _viewport.X) / _drawScale;
            newRect.Y = (newRect.Y + _viewport.Y) / _drawScale;

            if(selectedObject.Count <= 0) {
                //テキスト中心座標にする
                newRect.X -= newRect.Width / 2;
                newRect.Y -= newRect.Height / 2;
            }
            //ビューポートを拡大率で描画先表示に合ったサイズに調整
            System.Drawing.Size bufferSize = this.BackBuffer.Size;
            // viewportRight and viewportBottom are the buffer size minus the viewport offset; e.g.
            // width 3840 and viewport X 1000 give 2840.
            int viewportRight = bufferSize.Width - _viewport.X;
            int viewportBottom = this.BackBuffer.Size.Height - _viewport.Y;

            //ビューポート右端とテキストの右端が、ビューポートの外になるなら
            if (newRect.X + newRect.Width > viewportRight) {
                // Text past the right edge is pulled left so that its right edge sits exactly on
                // viewportRight; text starting left of 0 is moved to 0.
                newRect.X = viewportRight - newRect.Width;
                pasteDrawingObject.OriginalBounds = newRect;
                pasteDrawingObject.Bounds = newRect;
            } else if(0 > newRect.X) {
                newRect.X = 0;
                pasteDrawingObject.OriginalBounds = newRect;
                pasteDrawingObject.Bounds = newRect;
            }

            //ビューポート下端とテキストの下端が、ビューポートの外になるなら
            if (newRect.Y + newRect.Height > viewportBottom) {
                // The bottom clamp mirrors the right clamp; a negative Y is only set to 0 here,
                // and the final assignment below writes every adjusted value into both Bounds and
                // OriginalBounds.
                newRect.Y = viewportBottom - newRect.Height;
                pasteDrawingObject.OriginalBounds = newRect;
                pasteDrawingObject.Bounds = newRect;
            } else if (0 > newRect.Y) {
                newRect.Y = 0;
            }

            //位置座標を更新
            pasteDrawingObject.Bounds = newRect;
            pasteDrawingObject.OriginalBounds = newRect;
            
            // The pen ID is set on the underlying drawing object as well, and the object is added
            // under a lock on _drawPage; this overload does not select the text or record history.
            if (pasteDrawingObject != null) {
                pasteDrawingObject.DrawingObject.PenID = penId;
                lock (_drawPage) {
                    _drawPage.AddDrawingObject(pasteDrawingObject);
                }
            }
        }
        
        /// <summary>
        /// Bitmap型の画像を貼り付けます
        /// </summary>
        /// <param name="pos">画像の中心座標(Whiteboardの解像度での座標)</param>
        /// <param name="penId">画像の描画オブジェクトを作成するペンのID</param>
        /// <param name="bitmap">貼り付け画像</param>
        /// <param name="historyGroup">Undo管理用</param>
        private void PasteFromClipboard(
                System.Nullable<Point> pos,
                System.Nullable<PenID> penId,
                System.Drawing.Bitmap bitmap,
                EditHistory.EditHistoryGroup historyGroup = null) {
            //オリジナルのサイズが最大画像サイズを超えた場合はエラーを出して。処理を終了
            if (bitmap.Width > ApplicationModel.MaximumImageSize.Width
                    || bitmap.Height > ApplicationModel.MaximumImageSize.Height) {
                // The bitmap is checked for size here too, because this overload can be called
                // directly as well as from the file-list overload.
                this.ShowErrorMessageBoxDrawingForm(Resource.String.Message.Error.PictureResolutionTooLarge_045);
                return;
            }

            ImageDrawingObjectViewModel pasteDrawingObject
                    = new ImageDrawingObjectViewModel();
            Rect canvasBounds = ((MainWindowViewModel)_mainWindow.DataContext).CanvasBounds;
            Size travelCanvasSize = canvasBounds.Size;

            // リサイズ表示する比率を求める
            Size resizeSize = ImageDrawingObjectViewModel.CalculateResizedSize(bitmap.Width, bitmap.Height, travelCanvasSize);
            // The bitmap is resized to fit the canvas and the caller's bitmap is disposed, so a
            // caller must not use its bitmap after this call.
            System.Drawing.Bitmap resizedImg = ImageUtil.ResizeBitmap(bitmap, (int)resizeSize.Width, (int)resizeSize.Height);
            bitmap.Dispose();
            bitmap = resizedImg;

            // 画像の読み込みで扱う画像メモリ容量の合計を計算する
            long loadedImageDataSize = ImageDrawingObjectViewModel.CalculateImageDataSize(bitmap);
            // 画像の読み込みで画像メモリ容量が足りないとき
            if (!DrawingBoard.CheckLoadedImageDataSize(loadedImageDataSize)) {
                // The memory check uses the resized bitmap, which is disposed if it does not fit.
                this.ShowErrorMessageBoxDrawingForm(Resource.String.Message.Error.ImagePasteCapacityOver_047);
                bitmap.Dispose();
                return;
            }

            // 描画オブジェクトにビットマップをセット
            // 描画オブジェクトのコントロールは縮小表示
            pasteDrawingObject.LoadImage(bitmap, travelCanvasSize, true);
            // The shared loaded-image total grows by this object's ImageDataSize only after
            // LoadImage has succeeded.
            DrawingBoard.LoadedImageDataSize += pasteDrawingObject.ImageDataSize;

            //貼り付け座標がnullの場合は画面中心を貼り付け先にする
            if (!pos.HasValue) {
                // With no position the image goes to the screen centre minus half its displayed
                // bounds.
                Rectangle limitRect = Screen.PrimaryScreen.Bounds;
                pos = new Point((int)(limitRect.Width - pasteDrawingObject.Bounds.Width) / 2,
                                (int)(Screen.PrimaryScreen.Bounds.Height - pasteDrawingObject.Bounds.Height) / 2);
            } else if(GetSelectedObjects().Count > 0) {
                // With a position and an existing selection the image is shifted by one
                // COPY_OBJ_MOVE_DISTANCE step.
                pos = new Point((pos.Value.X + COPY_OBJ_MOVE_DISTANCE),
                    ((pos.Value.Y)+ COPY_OBJ_MOVE_DISTANCE));
            }

            //貼り付け前のサイズを取得しておく
            Rect newRect = pasteDrawingObject.Bounds;

            //貼り付け座標枚分移動
            //貼り付け座標はBackBuffer座標に変換
            double x = (pos.Value.X + _viewport.X) / _drawScale;
            // The position is converted to back-buffer coordinates, e.g. (400 + 100) / 2 = 250.
            double y = (pos.Value.Y + _viewport.Y) / _drawScale;

            if(GetSelectedObjects().Count <= 0) {
                //画像中心座標にする
                x -= pasteDrawingObject.OriginalImageSize.Width / 2;
                y -= pasteDrawingObject.OriginalImageSize.Height / 2;
            }

            //ビューポートを拡大率で描画先表示に合ったサイズに調整
            System.Drawing.Size bufferSize = this.BackBuffer.Size;
            int viewportRight = bufferSize.Width - _viewport.X;
            int viewportBottom = this.BackBuffer.Size.Height - _viewport.Y;

            //ビューポート右端と画像の右端が、ビューポートの外になるなら
            if (x + pasteDrawingObject.OriginalImageSize.Width > viewportRight) {
                x = viewportRight - pasteDrawingObject.OriginalImageSize.Width;
            } else if(0 > x) {
                x = 0;
            }

            //ビューポート下端と画像の下端が、ビューポートの外になるなら
            if (y + pasteDrawingObject.OriginalImageSize.Height > viewportBottom) {
                y = viewportBottom - pasteDrawingObject.OriginalImageSize.Height;
            } else if (0 > y) {
                y = 0;
            }
            newRect.X = x;
            newRect.Y = y;
            // The rectangle takes the original image size, so it can differ from the bounds read
            // before the conversion.
            newRect.Size = pasteDrawingObject.OriginalImageSize;

            //新しいサイズをキャンバスの範囲内に調整
            newRect = this._mainWindow.BoundsRevision(newRect);
            
            //位置座標を更新
            pasteDrawingObject.Bounds = newRect;
            // OriginalBounds is copied from Bounds after the main window's BoundsRevision has
            // adjusted the rectangle.
            pasteDrawingObject.OriginalBounds = pasteDrawingObject.Bounds;
            
            // Undoデータを登録
            if (historyGroup != null) {
                // When a group is supplied the caller registers it; without one, the object is
                // added with true as the second argument.
                historyGroup.Add(new EditHistory.AddDrawingObjectEditHistoryEntry(pasteDrawingObject));
            }

            _drawPage.AddDrawingObject(pasteDrawingObject, (historyGroup == null));
        }
        
        /// <summary>
        /// 消去処理の開始
        /// </summary>
        /// <param name="penInfo"></param>
        /// <param name="pos"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        private bool StartErasing(PenInfo penInfo, Point pos, int time) {
            
            // IsDrawing must be set before DoErasing is called, because DoErasing ignores points
            // from a pen whose IsDrawing is false.
            penInfo.IsDrawing = true;
            _drawPage.StartEraseDrawingObject(penInfo.Id);
            
            try {
                //消去座標リストロック開始
                _erasePointsDictRWLock.AcquireWriterLock(-1);
                
                List<System.Windows.Point> erasePoints;
                //該当するペンIDの項目が無い場合
                if (!_erasePointsDict.TryGetValue(penInfo.Id, out erasePoints)) {
                    //データを作成して辞書に登録
                    erasePoints = new List<System.Windows.Point>();
                    // A new entry counts as one more erasing pen; the redraw timer is started only
                    // when the count was at or below 0, so several pens share one running timer.
                    _erasePointsDict.Add(penInfo.Id, erasePoints);
                    //再描画タイマーの起動回数が0、つまり再描画タイマー停止中の場合
                    if (_redrawTimerCounter <= 0) {
                        //再描画タイマーを再起動
                        _redrawTimer.Start();
                        _redrawTimerCounter = 0;
                    }
                    //再描画タイマーの起動回数を加算
                    _redrawTimerCounter++;
                }

                //最初のポイントを登録
                lock (erasePoints) {
                    // If an entry already existed, its old points are discarded so the new stroke
                    // starts only at pos.
                    erasePoints.Clear();
                    erasePoints.Add(pos.ToWindowsPoint());
                }
                
            } finally {
                //消去座標リストロック終了
                _erasePointsDictRWLock.ReleaseWriterLock();
            }

            return true;
        }
        
        /// <summary>
        /// 消去処理の終了
        /// </summary>
        /// <param name="penInfo"></param>
        /// <param name="pos"></param>
        /// <param name="time"></param>
        /// <param name="cancel"></param>
        /// <returns></returns>
        private bool EndErasing(PenInfo penInfo,
                                System.Nullable<Point> pos,
                                int time,
                                bool cancel = false) {
            List<System.Windows.Point> erasePoints;
            try {
                // 消去座標リストロック開始
                _erasePointsDictRWLock.AcquireWriterLock(-1);
                // The counter is decreased only when an entry existed, so calling EndErasing
                // without a StartErasing does not stop a timer that other pens still need.
                if (_erasePointsDict.TryGetValue(penInfo.Id, out erasePoints)) {
                    // 再描画タイマーの起動回数カウントを減算
                    _redrawTimerCounter--;

                    // 再描画タイマーの起動回数が0以下の場合
                    if (_redrawTimerCounter <= 0) {
                        // 再描画タイマーを停止する
                        _redrawTimer.Stop();
                        // The counter is clamped at 0 so it cannot drift negative.
                        _redrawTimerCounter = 0;
                    }
                }
                // 消去座標リストから消しゴムデータを削除
                _erasePointsDict.Remove(penInfo.Id);
            } finally {
                // 消去座標リストロック終了
                _erasePointsDictRWLock.ReleaseWriterLock();
            }
            
            // データに値が入っていて、キャンセルフラグが立っていなければ
            if (erasePoints != null && pos.HasValue && !cancel) {
                lock (erasePoints) {
                    // A point one pixel right and down of pos is added, so the list holds at least
                    // two points and can form a segment.
                    erasePoints.Add(new System.Windows.Point(pos.Value.X + 1, pos.Value.Y + 1));

                    // 消しゴムのサイズ
                    Size eraserSize = new Size(penInfo.EraserThickness, penInfo.EraserThickness);
                    if (penInfo.IsButtonEraseMode) {
                        // In button-erase mode the second thickness is used; in touch-erase mode
                        // EraserSize is divided by the draw scale, e.g. 40×40 at scale 2 gives
                        // 20×20 in buffer coordinates.
                        eraserSize = new Size(penInfo.EraserThickness2, penInfo.EraserThickness2);
                        if (penInfo.IsTouchEraseMode) {
                            // バックバッファの座標系へ変換して保存した矩形を描画スケール値で割って表示スケールで描画した時に大きさを揃える。
                            eraserSize = new Size(penInfo.EraserSize.Width / _drawScale, penInfo.EraserSize.Height / _drawScale);
                        }
                    }

                    bool hasErasedData = false;
                    // _eraseProcessLock serialises this final erase with the background thread's
                    // erase calls on the same page.
                    lock (_eraseProcessLock) {
                        // 消しゴムデータを渡す
                        hasErasedData = _drawPage.EraseDrawingObject(penInfo.Id, erasePoints, eraserSize, _viewport.Location.ToWindowsPoint(), _drawScale);
                    }
                    // A redraw is signalled also when the background thread has set _redraw, so
                    // its erasures are shown even if this final call erased nothing.
                    if (hasErasedData || _redraw) {
                        // 描画オブジェクトの領域を再描画
                        _drawEvent.Set();
                    }
                }
            }
            
            try {
                if (_drawPage != null) {
                    // 描画オブジェクトの削除の終了を通知
                    lock (_eraseProcessLock) {
                        _drawPage.EndEraseDrawingObject(penInfo.Id);
                    }
                }
            } catch(Exception e) {
                // IsDrawing is cleared before the exception is rethrown, so a failure does not
                // leave the pen in the erasing state.
                penInfo.IsDrawing = false;
                throw e;
            }
            
            penInfo.IsDrawing = false;
            // Touch pens have a cursor drawn by _cursorDrawingForm, which is removed when the
            // stroke ends.
            if (penInfo.Id.IsTouch) {
                _cursorDrawingForm.EraseCursor(penInfo.Id);
            }

            return true;
        }
        
        /// <summary>
        /// 消去処理の実処理
        /// </summary>
        /// <param name="penInfo"></param>
        /// <param name="pos"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        private bool DoErasing(PenInfo penInfo, Point pos, int time) {
            // Returns false and records nothing when no stroke is active for this pen.
            if (penInfo.IsDrawing) {
                //消去座標を追加する
                if (_drawPage != null) {
                    List<System.Windows.Point> erasePoints;

                    // The reader lock only guards the dictionary lookup; the point list has its
                    // own lock, so readers and the erase thread can work at the same time.
                    try {
                        //消去座標リストロック開始
                        _erasePointsDictRWLock.AcquireReaderLock(-1);

                        // 座標リストを取得
                        _erasePointsDict.TryGetValue(penInfo.Id, out erasePoints);

                    } finally {
                        //消去座標リストロック終了
                        _erasePointsDictRWLock.ReleaseReaderLock();
                    }

                    // erasePoints is null when EndErasing has already removed the entry, and the
                    // point is then dropped.
                    if (erasePoints != null) {
                        //座標リストに値を追加する場合は排他処理
                        lock (erasePoints) {
                            erasePoints.Add(pos.ToWindowsPoint());
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// データが登録されているかぎり消去処理を繰り返す処理
        /// </summary>
        private void EraseThreadProc() {
            try {
                // keyList is reused on every pass to hold a copy of the pen IDs, so the dictionary
                // lock is not held while erasing.
                List<PenID> keyList = new List<PenID>();
                //スレッドの終了が指示されるまで実行
                while (!_endEraseThread) {
                    //消去座標リストロック取得
                    _erasePointsDictRWLock.AcquireReaderLock(-1);
                    //データが無い場合

                    if (_erasePointsDict.Count == 0) {
                        //消去座標リスト開放
                        _erasePointsDictRWLock.ReleaseReaderLock();
                        //待機する
                        System.Threading.Thread.Sleep(1);
                        // With no active pens the thread sleeps about 1 ms and checks again; the
                        // reader lock is released first so writers are not blocked during the
                        // sleep.
                        continue;
                    }
                    keyList.Clear();
                    keyList.AddRange(_erasePointsDict.Keys);
                    //消去座標リスト開放
                    _erasePointsDictRWLock.ReleaseReaderLock();

                    List<System.Windows.Point> erasePoints;
                    foreach (PenID penID in keyList) {
                        // The stop flag is checked before each pen so that shutdown does not wait
                        // for the remaining pens.
                        if (_endEraseThread) {
                            return;
                        }

                        try {
                            //消去座標リストロック取得
                            _erasePointsDictRWLock.AcquireReaderLock(-1);
                            //該当するペンIDの項目が無い場合
                            if (!_erasePointsDict.TryGetValue(penID, out erasePoints)) {
                                //項目をひとつ進める
                                continue;
                            }
                        } finally {
                            //消去座標リスト開放
                            _erasePointsDictRWLock.ReleaseReaderLock();
                        }

                        try {
                            List<System.Windows.Point> erasePointsThreadLocal;
                            lock (erasePoints) {
                                //削除ポイントが2個以上(点じゃなく線)ならば
                                if (erasePoints.Count <= 1) {
                                    // A single point is not yet a segment and is left for the next
                                    // pass or for EndErasing.
                                    continue;
                                }
                                //座標リストを複製する
                                erasePointsThreadLocal = new List<System.Windows.Point>(erasePoints);
                                //座標リストから始点を削除する（座標が隣り合う点同士の間隔にならない様に）
                                if (erasePoints.Count > 1) {
                                    // All points except the last are removed, so [a,b,c,d] is
                                    // erased as a whole and [d] remains as the start of the next
                                    // segment, keeping the erased path continuous.
                                    erasePoints.RemoveRange(0, erasePoints.Count - 1);
                                }
                            }
                            
                            // The eraser size is chosen the same way as in EndErasing from the
                            // pen's current settings.
                            PenInfo penInfo = Pens.GetPen(penID);
                            
                            // 消しゴムのサイズ
                            Size eraserSize = new Size(penInfo.EraserThickness, penInfo.EraserThickness);
                            if (penInfo.IsButtonEraseMode) {
                                eraserSize = new Size(penInfo.EraserThickness2, penInfo.EraserThickness2);
                                if (penInfo.IsTouchEraseMode) {
                                    // 保存した矩形を描画スケール値で割って表示スケールで描画した時に大きさを揃える。
                                    eraserSize = new Size(penInfo.EraserSize.Width / _drawScale, penInfo.EraserSize.Height / _drawScale);
                                }
                            }


                            lock (_eraseProcessLock) {
                                // _redraw is only ORed here, so once any erase succeeds it stays
                                // true for EndErasing to see.
                                _redraw |= _drawPage.EraseDrawingObject(
                                            penInfo.Id,
                                            erasePointsThreadLocal,
                                            eraserSize,
                                            _viewport.Location.ToWindowsPoint(),
                                            _drawScale);
                            }

                        } catch {
                            //エラーを無視して進む
                        }
                    }
                }
            } catch(Exception ){
            }
        }


        /// <summary>
        /// 保存しておいた描画オブジェクトの選択状態を取得
        /// </summary>
        /// <param name="penId"></param>
        /// <returns></returns>
        internal SelectionInfo GetSelectionInfo(PenID penId) {
            SelectionInfo selInfo;
            // Returns null when no selection has been stored for this pen.
            if (!_selectInfoDict.TryGetValue(penId, out selInfo)) {
                return null;
            }
            return selInfo;
        }
        #endregion
    }
}
