/*
 * Starts a pen's selection on the drawing form, or opens a context menu instead. The first
 * overload rejects a pen that already has a selection, hands groups held by touch ID 0 to this
 * pen, and checks whether the start point hits a group's context-menu button. If not, it builds a
 * SelectionInfo and calls the second overload twice at most: first skipping images, then only
 * images. The second overload scans layers from the top to find the touched object and handle.
 * Depending on the result the first overload opens a menu or registers the selection and fixes
 * ownership, then signals `_drawEvent`, clears the pen's selection trail under the writer lock and
 * counts users of the redraw timer.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows;

using WhiteBoard.Model;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WhiteBoard.View.DrawingObject;
using WpfApplicationFramework;
using Point = System.Drawing.Point;

namespace WhiteBoard.View {
	using DrawingObjectViewModel = DrawingObject.DrawingObjectViewModel;
	using ImageDrawingObjectViewModel = DrawingObject.ImageDrawingObjectViewModel;
	using StrokeDrawingObjectViewModel = DrawingObject.StrokeDrawingObjectViewModel;

	internal partial class DrawingForm : DrawingFormBase {
		#region Method

		#region StartSelection

		// 選択開始
		private bool StartSelection( PenInfo penInfo, Point startPos, int startTime, DrawingObjectViewModel touchDownDrawingObject = null ) {
			// A pen holds at most one active selection, so a second start for the same pen returns
			// false and leaves the existing one alone.
			SelectionInfo selectInfo = GetSelectionInfo( penInfo.Id );

			if ( selectInfo != null ) {
				return false;
			}

			// Both group loops run under the lock on `_groupInfoDict`, so group owners and button
			// bounds can't change while they are read.
			lock ( _groupInfoDict ) {
				// タッチのペンID 0 が所有するグループの所有者を当ペンIDに変更する
				foreach ( GroupInfo groupInfo in _groupInfoDict.Values ) {
					// Groups owned by touch ID 0 pass to this pen, together with each selected
					// object in them.
					if ( groupInfo.PenID.Type == PenIDType.Touch && groupInfo.PenID.ID == 0 ) {
						groupInfo.PenID = penInfo.Id;

						foreach ( DrawingObjectViewModel drawObj in groupInfo.SelectedObjects ) {
							drawObj.OwnerId = penInfo.Id;
						}
					}
				}

				// 選択中の図形のグループのコンテキストメニューの表示ボタンが押されたか
				foreach ( GroupInfo groupInfo in _groupInfoDict.Values ) {
					if ( !groupInfo.IsTransforming ) {
						using ( GraphicsPath path = new GraphicsPath() ) {
							using ( Matrix matrix = new Matrix() ) {
								// The matrix moves the button rectangle from drawing coordinates,
								// using the viewport offset and `_drawScale`, so it can be tested
								// against `startPos`.
								matrix.Translate( -_viewport.X, -_viewport.Y );
								matrix.Scale( _drawScale, _drawScale );
								path.AddRectangle( groupInfo.ContextMenuButtonBounds );
								path.Transform( matrix );

								// A hit on any non-transforming group's button opens the menu at
								// the bottom-left of the transformed button and returns false, so
								// no selection starts.
								if ( path.IsVisible( startPos ) ) {
									Rect pathBounds = path.GetBounds().ToRect();

									Point targetPoint = pathBounds.BottomLeft.ToDrawingPoint();
									_drawObjContextMenu.SetTargetDrawingObject( groupInfo.SelectedObjects, targetPoint, penInfo.Id );

									return false;
								}
							}
						}
					}
				}
			}

			// The pen's margin is divided by `_drawScale` to turn it into drawing units: a margin
			// of 10 at scale 2 becomes 5.
			selectInfo = new SelectionInfo( penInfo.Id ) {
				IsGesture = penInfo.IsGesture,
				IsObjectBoundsHitTest=penInfo.IsObjectBoundsHitTest,
				ObjectSelectionMargin = penInfo.ObjectSelectionMargin / _drawScale,
			};

			// Non-image objects are searched first, and images only if nothing else was touched,
			// so other objects win over an image at the same point.
			if ( !StartSelection( selectInfo, startPos, false ) ) {
				StartSelection( selectInfo, startPos, true );
			}

			// A caller-supplied object replaces the one found by the search, but the handle found
			// by the search is kept.
			if ( touchDownDrawingObject != null ) {
				selectInfo.TouchDownDrawingObject = touchDownDrawingObject;
			}

			// `flag` tells whether a selection starts; `writeDrawingObject` tells whether
			// `_drawEvent` must be signalled.
			bool flag = true;
			bool writeDrawingObject = false;

			// コンテキストメニューの表示ハンドルが押された場合はコンテキストメニューを表示する
			if ( selectInfo.TouchDownDrawingObject != null ) {
				if ( !selectInfo.TouchDownDrawingObject.IsTransforming ) {
					SelectionHandleInfo selectHandle = selectInfo.TouchDownSelectionHandle;

					// Touching the ShowContextMenu handle opens the menu instead of selecting. The
					// handle rectangle is also rotated about the object's center by
					// `RotationAngle`, so the anchor sits on the handle as drawn.
					if ( selectHandle.Type == SelectionHandleType.ShowContextMenu ) {
						using ( GraphicsPath path = new GraphicsPath() ) {
							using ( Matrix matrix = new Matrix() ) {
								var drawObj = selectInfo.TouchDownDrawingObject;

								matrix.Translate( -_viewport.X, -_viewport.Y );
								matrix.Scale( _drawScale, _drawScale );
								matrix.RotateAt( (float) drawObj.RotationAngle, drawObj.Bounds.Center().ToDrawingPointF() );
								path.AddRectangle( selectInfo.TouchDownSelectionHandle.Bounds.ToRectangleF() );
								path.Transform( matrix );

								Point targetPoint = path.GetBounds().ToRect().BottomLeft.ToDrawingPoint();
								_drawObjContextMenu.SetTargetDrawingObject( drawObj, targetPoint, penInfo.Id );
							}
						}

						flag = false;
						writeDrawingObject = true;
					}
				}
			}

			// 選択の開始
			if ( flag ) {
				// Registering the SelectionInfo and setting `IsSelecting` marks this pen as
				// selecting.
				selectInfo.DragStartPosition = startPos;
				_selectInfoDict.Add( selectInfo.PenID, selectInfo );
				penInfo.IsSelecting = true;

				if ( selectInfo.TouchDownDrawingObject != null ) {
					// For touch input with gestures off, touching an object owned by another pen
					// first drops this pen's own selection.
					if ( penInfo.Id.IsTouch && !SettingModel.UserProperties.Gesture.IsEnabled ) {
						if ( selectInfo.TouchDownDrawingObject.OwnerId != penInfo.Id ) {
							// 当ペンが選択している手書き要素を非選択にする
							var drawingObjects = _drawPage.GetSelectedDrawingObjects( penInfo.Id );

							foreach ( var drawingObject in drawingObjects ) {
								if ( drawingObject.OwnerId == penInfo.Id ) {
									drawingObject.IsSelected = false;
									drawingObject.OwnerId = null;
								}
							}
						}
					}

					// A touch that hits no handle on a movable object replaces the pen's selection
					// with that object and turns the touch into a Move over the object's bounds.
					if ( selectInfo.TouchDownSelectionHandle.Type == SelectionHandleType.None &&
						 ( selectInfo.TouchDownDrawingObject.State & DrawingObjectState.DisableMove ) == 0 ) {
						// 当ペンが選択している手書き要素を非選択にし、タッチした手書き要素を選択して移動を開始する
						var drawingObjects = _drawPage.GetSelectedDrawingObjects( penInfo.Id );

						foreach ( var drawingObject in drawingObjects ) {
							if ( drawingObject.OwnerId == penInfo.Id ) {
								drawingObject.IsSelected = false;
								drawingObject.OwnerId = null;
							}
						}

						selectInfo.TouchDownSelectionHandle = new SelectionHandleInfo( SelectionHandleType.Move, selectInfo.TouchDownDrawingObject.Bounds );
						selectInfo.TouchDownDrawingObject.IsSelected = true;
					}

					// Ownership passes to this pen even when a handle was hit, so the following
					// drag acts on the touched object.
					selectInfo.TouchDownDrawingObject.OwnerId = selectInfo.PenID;
					writeDrawingObject = true;
				} else {
					// A touch on empty space with gestures off deselects touch-owned objects whose
					// owner has no SelectionInfo or whose `DragEndPosition` is null.
					if ( penInfo.Id.IsTouch && !SettingModel.UserProperties.Gesture.IsEnabled ) {
						// タッチで選択中でない手書き要素を非選択にする
						var drawingObjects = _drawPage.GetSelectedDrawingObjects( null );

						foreach ( var drawingObject in drawingObjects ) {
							if ( drawingObject.OwnerId != null && drawingObject.OwnerId.Value.IsTouch ) {
								SelectionInfo ownerSelectInfo = GetSelectionInfo( drawingObject.OwnerId.Value );

								if ( ownerSelectInfo == null || ownerSelectInfo.DragEndPosition == null ) {
									drawingObject.IsSelected = false;
									drawingObject.OwnerId = null;
									writeDrawingObject = true;
								}
							}
						}
					}
				}
			}

			// Set only when selection, ownership or the menu changed.
			if ( writeDrawingObject ) {
				_drawEvent.Set();
			}

			// 選択軌跡のクリア
			try {
				// The timeout of -1 waits without limit. The pen's old trail is removed so the new
				// selection starts empty, and `finally` always releases the lock.
				_selectPointsDictRWLock.AcquireWriterLock( -1 );

				_selectPointsDict.Remove( penInfo.Id );
			}
			finally {
				_selectPointsDictRWLock.ReleaseWriterLock();
			}

			// 再描画タイマスタート
			if ( flag ) {
				// The counter tracks selections that use the redraw timer, and only the first one
				// starts it. For example, a counter of 0 starts the timer and becomes 1; a second
				// pen raises it to 2 without a restart.
				if ( _redrawTimerCounter <= 0 ) {
					_redrawTimer.Start();
					_redrawTimerCounter = 0;
				}
				_redrawTimerCounter++;
			}
			// Also true when a handle opened the context menu; false comes only from an existing
			// selection or a group button hit.
			return true;
		}

		/// <summary>
		/// 選択開始
		/// 開始位置にある手書き要素をタッチした手書き要素とする。
		/// </summary>
		/// <param name="selectInfo"></param>
		/// <param name="startPos"></param>
		/// <param name="checkImage"></param>
		/// <returns></returns>
		private bool StartSelection( SelectionInfo selectInfo, Point startPos, bool checkImage ) {
			// The number of objects this pen has selected; more than one makes the handle test
			// below use multi-selection handles.
			int selectedDrawingObjectCount = _drawPage.DrawingObjects.GetSelectedCount( selectInfo.PenID );
			IList<DrawingObjectViewModel> drawingObjects = _drawPage.DrawingObjects;

			// When the pen has a selected image, a reordered copy puts unselected objects first
			// and selected ones last, each keeping layer order. Because the scan runs backwards,
			// selected images are tested first: layers [A selected, B, C] become [B, C, A], so A
			// is visited first.
			if ( checkImage && _drawPage.DrawingObjects.GetSelectedCount( selectInfo.PenID, DrawingObjectType.Image ) > 0 ) {
				List<KeyValuePair<int, DrawingObjectViewModel>> drawingObjectList = new List<KeyValuePair<int, DrawingObjectViewModel>>();

				for ( int i = 0 ; i < _drawPage.DrawingObjects.Count ; i++ ) {
					drawingObjectList.Add( new KeyValuePair<int, DrawingObjectViewModel>( i, _drawPage.DrawingObjects[i] ) );
				}

				drawingObjectList.Sort( ( x, y ) => {
					if ( x.Value.IsSelected && !y.Value.IsSelected ) {
						return 1;
					}
					if ( !x.Value.IsSelected && y.Value.IsSelected ) {
						return -1;
					}
					if ( x.Key < y.Key ) {
						return -1;
					}
					if ( x.Key > y.Key ) {
						return 1;
					}
					return 0;
				} );

				// Only this local copy is reordered; `_drawPage.DrawingObjects` keeps its order.
				drawingObjects = new List<DrawingObjectViewModel>();

				foreach ( KeyValuePair<int, DrawingObjectViewModel> drawingObject in drawingObjectList ) {
					drawingObjects.Add( drawingObject.Value );
				}
			}

			// 上のレイヤから、開始位置にある選択中の手書き要素のハンドルを検索する
			for ( int i = drawingObjects.Count - 1 ; i >= 0 ; i-- ) {
				// Transforming objects, auto-grouping strokes and objects of the other kind for
				// this pass are skipped.
				DrawingObjectViewModel drawingObject = drawingObjects[i];
				if ( drawingObject.IsTransforming ) {
					continue;
				}
				if ( drawingObject.Type == DrawingObjectType.Stroke && ((StrokeDrawingObjectViewModel) drawingObject).IsAutoGrouping ) {
					continue;
				}
				if ( checkImage ) {
					if ( drawingObject.Type != DrawingObjectType.Image ) {
						continue;
					}
				} else {
					if ( drawingObject.Type == DrawingObjectType.Image ) {
						continue;
					}
				}

				// Gesture pens skip the handle search; otherwise a selected object under
				// `startPos` yields its handle through `selectHandle`.
				if ( !selectInfo.IsGesture && drawingObject.IsSelected && drawingObject.GetSelectionHandle( startPos.ToWindowsPoint(), _viewport.Location.ToWindowsPoint(), _drawScale, selectedDrawingObjectCount > 1, out SelectionHandleInfo selectHandle, null ) ) {
					// If the single selected object is an image touched in its move area, the
					// topmost image whose move area is under the point becomes the target with
					// handle None. This lets the first overload reselect it as a Move.
					if ( selectedDrawingObjectCount == 1 && drawingObject.Type == DrawingObjectType.Image && selectHandle.Type == SelectionHandleType.Move ) {
						for ( int j = _drawPage.DrawingObjects.Count - 1 ; j >= 0 ; j-- ) {
							var drawingObject2 = _drawPage.DrawingObjects[j];

							if ( drawingObject2.Type == DrawingObjectType.Image && drawingObject2.GetSelectionHandle( startPos.ToWindowsPoint(), _viewport.Location.ToWindowsPoint(), _drawScale, selectedDrawingObjectCount > 1, out SelectionHandleInfo selectHandle2, null ) ) {
								if ( selectHandle2.Type == SelectionHandleType.Move ) {
									drawingObject = drawingObject2;
									selectHandle.Type = SelectionHandleType.None;
									break;
								}
							}
						}
					}

					selectInfo.TouchDownDrawingObject = drawingObject;
					selectInfo.TouchDownSelectionHandle = selectHandle;

					break;
				}

				// 画像は未選択でも開始位置に重なっていれば対象とする
				if ( !drawingObject.IsSelected && checkImage ) {
					if ( selectInfo.IsObjectBoundsHitTest ) {
						if ( !drawingObject.HitTestBounds( startPos.ToWindowsPoint(), _viewport.Location.ToWindowsPoint(), _drawScale ) ) {
							continue;
						}

						selectInfo.TouchDownDrawingObject = drawingObject;
						break;
					}

					if ( drawingObject.HitTest( startPos.ToWindowsPoint(), _viewport.Location.ToWindowsPoint(), _drawScale, selectInfo.ObjectSelectionMargin ) ) {
						selectInfo.TouchDownDrawingObject = drawingObject;

						break;
					}
				}
			}

			// 選択中の手書き要素のハンドルがなければ、未選択の手書き要素を検索する
			if ( selectInfo.TouchDownDrawingObject == null ) {
				for ( int i = _drawPage.DrawingObjects.Count - 1 ; i >= 0 ; i-- ) {
					DrawingObjectViewModel drawingObject = _drawPage.DrawingObjects[i];

					if ( drawingObject.IsTransforming ) {
						continue;
					}
					if ( drawingObject.Type == DrawingObjectType.Stroke && ((StrokeDrawingObjectViewModel) drawingObject).IsAutoGrouping ) {
						continue;
					}
					if ( checkImage ) {
						if ( drawingObject.Type != DrawingObjectType.Image ) {
							continue;
						}
					} else {
						if ( drawingObject.Type == DrawingObjectType.Image ) {
							continue;
						}
					}

					// 未選択かつフェード中でない最上部の手書き要素を対象とする
					if ( drawingObject.IsSelected || drawingObject.IsFade ) {
						continue;
					}

					if ( selectInfo.IsObjectBoundsHitTest ) {
						if ( !drawingObject.HitTestBounds( startPos.ToWindowsPoint(), _viewport.Location.ToWindowsPoint(), _drawScale ) ) {
							continue;
						}

						selectInfo.TouchDownDrawingObject = drawingObject;
						break;
					}
					else {
						if ( drawingObject.HitTest( startPos.ToWindowsPoint(), _viewport.Location.ToWindowsPoint(), _drawScale, selectInfo.ObjectSelectionMargin ) ) {
							selectInfo.TouchDownDrawingObject = drawingObject;

							break;
						}
					}
				}
			}

			// False tells the caller to retry the search with images.
			return selectInfo.TouchDownDrawingObject != null;
		}

		#endregion

		#endregion
	}
}
