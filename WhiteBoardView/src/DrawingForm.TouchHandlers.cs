/*
 * Routes pen and touch input for the drawing form and keeps the form in step with its view models,
 * settings and the auto-grouping of strokes. Each touch event first goes to the cursor drawing
 * form. Next it meets a chain of guards: desktop board, palm-eraser region, button erase, button
 * select, tip state, active scroll and running manipulation. It is then sent to the Start/End/Do
 * routine for the pen's current tool, or to the object drawing form. Completed strokes from the
 * object drawing form are added to the page, and strokes from one pen can be held in a group that
 * a per-pen timer closes. Most branches that change what is shown call `_drawEvent.Set()` to wake
 * the drawing thread.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WhiteBoard.Properties;
using WhiteBoard.View.DrawingObject;
using WhiteBoard.View.EditHistory;
using WpfApplicationFramework;
using WpfApplicationFramework.Model.Settings;

#endregion

namespace WhiteBoard.View 
{
	#region class DrawingForm

	/// <summary>
	/// 描画フォームのクラスです。
	/// </summary>
	internal partial class DrawingForm : DrawingFormBase
	{
		#region protectedメソッド

		/// <summary>
		/// ペンのタッチ時の処理を行います。
		/// </summary>
		/// <param name="penInfo">ペン情報</param>
		/// <param name="e">イベントパラメータ</param>
		/// <returns>処理を行えば true、行わなければ false</returns>
		protected override bool OnTouchDown(PenInfo penInfo, PenTouchEventArgs e)
		{
			// The cursor drawing form gets the first chance at every touch down; if it takes the
			// event, nothing below runs.
			if (_cursorDrawingForm?.TouchDown(this, e) ?? false)
			{
				return true; // オブジェクト描画フォームで処理が行われた場合
			}
			// Clears any deferred text insertion on each new touch down, after the cursor form has
			// declined the event. The text-insert branch below may set it again.
			_manipCtrl.TextInsertPenID = PenID.Empty;

			// On the desktop board the event is reported as handled, so no tool logic runs.
			if (DrawingBoard.Type == DrawingBoardType.Desktop)
			{
				return true; // デスクトップスクリーンの場合
			}
			// A finger landing inside the palm-eraser invalid region is refused before any eraser
			// or tool handling.
			if ((penInfo.Id.IsTouch) && (ContainPalmEraserInvalidRegion(e.Location)))
			{
				return false; // パームイレーサーの無効領域の場合
			}
			// While the pen is already in button-erase mode, every further touch down is refused
			// through the else branch below.
			if (!penInfo.IsButtonEraseMode)
			{
				// ボタンイレーザー（消しゴムモード）
				if ((penInfo.Id.IsPen) && (!e.TipSwitch) && (e.EraserSwitch))
				{
                    // A pen whose eraser button is pressed without the tip closes auto-grouping
                    // for that pen ID before erasing starts.
                    MainWindowViewModel viewModel = (MainWindowViewModel)_mainWindow.DataContext;
                    viewModel.AutoGroupingObjectDecide(penInfo.Id);
					if (_scrollPenID.HasValue) return false; // 画面スクロール操作が行われている場合

					// Button-erase mode is entered only if StartErasing accepts the point.
					// OnTouchUp leaves the mode once the eraser switch is released.
					if (StartErasing(penInfo, e.Location, e.Timestamp))
					{
						penInfo.IsButtonEraseMode = true;
						return true;
					}
				}

				// パームイレーサ操作
				else if ((penInfo.Id.IsTouch) && (e.ContactSize.HasValue) && (SettingModel.UserProperties.Gesture.IsPalmEraserEnabled))
				{
					// The contact must pass three checks, each scaled by the palm-eraser factors.
					// For example, with a width setting of 40 and `_palmEraserSizeFactorX` of 1.5,
					// the width must be at least 60. The area check compares width×height with the
					// area setting times both factors.
					System.Drawing.Size touch = e.ContactSize.Value;
					int touchSize = touch.Width * e.ContactSize.Value.Height;
					float factor = this._palmEraserSizeFactorX * this._palmEraserSizeFactorY;
                    if (IsSupportPalmEraser(e))
                    {
                        if (e.ContactSize.Value.Width >= Settings.Default.PalmEraserAreaWidth * this._palmEraserSizeFactorX)
                        {
                            if (e.ContactSize.Value.Height >= Settings.Default.PalmEraserAreaHeight * this._palmEraserSizeFactorY)
                            {
                                if (touchSize >= Settings.Default.PalmEraserAreaSize * factor)
                                {
                                    // タッチイレーザーは自動グループ化しない
                                    MainWindowViewModel viewModel = (MainWindowViewModel)_mainWindow.DataContext;
                                    // Passing null closes auto-grouping without naming a pen, so a
                                    // palm erase never joins a stroke group.
                                    viewModel.AutoGroupingObjectDecide(null);

                                    // 画面スクロール操作が行われている場合
                                    if (_scrollPenID.HasValue) return false;

                                    // 他のマニピュレーションが行われている場合
                                    if (this._manipCtrl.CurrentManipulationType != ManipulationControl.ManipulationType.None) return false;

                                    // A palm erase sets both flags. IsTouchEraseMode makes
                                    // OnTouchMove resize the eraser to the contact, and OnTouchUp
                                    // clears both flags.
                                    if (StartErasing(penInfo, e.Location, e.Timestamp))
                                    {
                                        penInfo.IsButtonEraseMode = true;
                                        penInfo.IsTouchEraseMode = true;
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
			}
			// ボタンイレーザー操作中の場合
			else
			{
				// Reached only when IsButtonEraseMode was already set.
				return false;
			}

			// ボタンオブジェクト選択（選択モード）
			if ((!e.TipSwitch) && (e.ObjectSelectSwitch) && (!penInfo.IsButtonSelectMode))
			{
				if (_scrollPenID.HasValue) return false; // 画面スクロール操作が行われている場合
				if (penInfo.IsDrawing) return false; // 描画中の場合

				// Saves the pen's current settings before switching it to the Select tool.
				// OnTouchUp restores them through `_prevPenInfo.SetPrevious` when the select
				// button is released.
				this._prevPenInfo.AddPenInfo(penInfo);
				penInfo.SetDrawingTool(DrawingTool.Select, penInfo.ShapeType, false); // 選択ツールに変更

				penInfo.IsButtonSelectMode = true; // ボタン選択モード
				return true;
			}

			// ペン操作でない場合
			if (!e.TipSwitch)
			{
				// A touch down without the tip switch that matched none of the button cases above
				// is not handled.
				return false; // 処理しない
			}

			// 画面スクロール操作が行われている場合
			if (_scrollPenID.HasValue)
			{
				return false; // 処理しない
			}

			bool isTimeout = false;
			// A non-null result means the selected-object button logic took the event, and its
			// value becomes the return value. A timeout reported through `isTimeout` also wakes
			// the drawing thread.
			bool? result = DoSelectedObjectButtonOperation(penInfo, e.Location, ref isTimeout);
			if (result.HasValue)
			{
				if (isTimeout) this._drawEvent.Set(); // 描画スレッドのスタート
				return result.Value;
			}

			// タッチ選択ハンドルのヒットテスト
			DrawingObjectViewModel touchHitObj = null;
			SelectionHandleInfo hitHandleInfo = new SelectionHandleInfo();
			// A finger on a selection handle turns on touch-select mode for this pen. This sends
			// it to the selection branch below whatever its tool is. The hit object and handle
			// type are kept for the move case.
			if ((penInfo.Id.IsTouch) && (this.IsTouchSelectionHandle(penInfo, e.Location, out touchHitObj, out hitHandleInfo)))
			{
				penInfo.IsTouchSelectMode = true;
			}
            // A pen holding a drawing tool clears every selection when its tip comes down without
            // the select switch. With the switch held, and nothing else in progress, it starts a
            // selection instead of drawing.
            if ((penInfo.Id.IsPen) && (penInfo.Tool != DrawingTool.Select) && (penInfo.Tool != DrawingTool.RegionCapture))
            {
                if (!e.ObjectSelectSwitch)
                {
                    UnselectAll(penInfo.Id);
                }
                else if ((e.ObjectSelectSwitch) && (!penInfo.IsDrawing) && (!penInfo.IsButtonSelectMode) && (this._manipCtrl.CurrentManipulationType == ManipulationControl.ManipulationType.None))
                {
                    if (StartSelection(penInfo, e.Location, e.Timestamp, null)) return true;
                }
            }

            // ツールがオブジェクト選択、またはタッチ選択パネルが選択中である場合
			if ((penInfo.Tool == DrawingTool.Select) || (penInfo.IsTouchSelectMode))
			{
				if (_manipCtrl.CurrentManipulationType != ManipulationControl.ManipulationType.None)
					return false; // 他のマニピュレーションが行われている場合

				// While a manipulation is enabled and started, the current selection is copied
				// into `_manipCtrl.SelectedObjects` before a new selection begins.
				if ((_manipCtrl.IsManipulationEnabled) && (_manipCtrl.IsManipulationStarted))
				{
					_manipCtrl.SelectedObjects.Clear();
					_manipCtrl.SelectedObjects.AddRange(this.GetSelectedObjects());
				}

				DrawingObjectViewModel hitObj = null;
				// The hit object is passed only for a finger that grabbed a Move handle while its
				// tool is not Select, so StartSelection can move that object. In every other case
				// it gets null.
				if ((penInfo.Id.IsTouch) && (penInfo.Tool != DrawingTool.Select) &&
					(penInfo.IsTouchSelectMode) && (touchHitObj != null) &&
					(hitHandleInfo.Type == SelectionHandleType.Move))
				{
					hitObj = touchHitObj; // 選択オブジェクトを移動
				}
				if (StartSelection(penInfo, e.Location, e.Timestamp, hitObj))
				{
					return true; // 描画フォームで処理が行われた場合
				}
			}
			// ツールが消しゴムである場合
			else if (penInfo.Tool == DrawingTool.Eraser)
			{
				// タッチの場合（マニピュレーションが行えるため）
				if (penInfo.Id.IsTouch)
				{
					// Fingers can drive manipulations, so a touch eraser refuses to start while
					// one runs. With gestures enabled, a touch that clears a touch selection ends
					// here without erasing.
					if (this._manipCtrl.CurrentManipulationType != ManipulationControl.ManipulationType.None)
						return false; // 他のマニピュレーションが行われている場合

					// タッチスクロールの場合は選択中オブジェクトを選択解除しない
					if ((SettingModel.UserProperties.Gesture.IsEnabled) && (UnselectTouchSelection()))
					{
						return false; // 処理しない
					}
				}

				if (StartErasing(penInfo, e.Location, e.Timestamp))
				{
					return true; // 描画フォームで処理が行われた場合
				}
			}
			// ツールがスクロール（移動）である場合
			else if (penInfo.Tool == DrawingTool.Scroll) 
			{
				// タッチの場合（マニピュレーションが行えるため）
				if ((penInfo.Id.IsTouch) && (this._manipCtrl.CurrentManipulationType != ManipulationControl.ManipulationType.None))
				{
					return false; // 他のマニピュレーションが行われている場合
				}

				if (StartScrolling(penInfo, e.Location, e.Timestamp)) return true; // 描画フォームで処理が行われた場合
			}
			// ツールが範囲キャプチャー（領域）である場合
			else if (penInfo.Tool == DrawingTool.RegionCapture)
			{
				if (StartRegionCapture(penInfo, e.Location, e.Timestamp))
				{
					return true; // 描画フォームで処理が行われた場合
				}
			}
			// ツールがオート表（オート作表）である場合
			else if (penInfo.Tool == DrawingTool.AutoChart)
			{
				if (StartAutoChart(penInfo, e.Location, e.Timestamp))
				{
					return true; // 描画フォームで処理が行われた場合
				}
			}
			// ツールがテキスト挿入である場合
			else if (penInfo.Tool == DrawingTool.TextInsert)
			{
				// タッチの場合（マニピュレーションが行えるため）
				if (penInfo.Id.IsTouch)
				{
					if (this._manipCtrl.CurrentManipulationType != ManipulationControl.ManipulationType.None)
						return false; // 他のマニピュレーションが行われている場合

					// タッチスクロールの場合は選択中オブジェクトを選択解除しない
					if ((SettingModel.UserProperties.Gesture.IsEnabled) && (UnselectTouchSelection()))
					{
						return false; // 処理しない
					}
				}

				// During a started manipulation, text insertion is not begun here. The pen ID and
				// location are stored in `_manipCtrl` instead, and the method falls through to
				// return false.
				if ((_manipCtrl.IsManipulationEnabled) && (_manipCtrl.IsManipulationStarted))
				{
					_manipCtrl.TextInsertPenID = penInfo.Id;
					_manipCtrl.TextInsertLocation = e.Location;
				}
				else
				{
					this.StartTextInsertion(penInfo.Id, e.Location);
				}
			}
			// ツールがオブジェクトの描画である場合
			else
			{
				// Removes the pen's pending grouping timeout before a new drawing begins.
				// CreateAutoGroupingTimer makes the same call before adding a timer.
				RemoveTimeoutEvent(penInfo.Id);

				if (penInfo.Id.IsTouch)
				{
					if (this._manipCtrl.CurrentManipulationType != ManipulationControl.ManipulationType.None)
						return false; // 他のマニピュレーションが行われている場合

					// タッチスクロールの場合は選択中オブジェクトを選択解除しない
					if ((SettingModel.UserProperties.Gesture.IsEnabled) && (UnselectTouchSelection()))
					{
						return false; // 処理しない
					}
				}

				// 入力情報をオブジェクト描画フォームに引き渡し
				if (_objDrawingForm?.TouchDown(this, e) ?? false)
				{
					return true; // オブジェクト描画フォームで処理が行われた場合
				}
			}

			// Also reached after text insertion, so a started insertion still reports false.
			return false;
		}

		/// <summary>
		/// ペンのタッチアップ時の処理を行います。
		/// </summary>
		/// <param name="penInfo">ペン情報</param>
		/// <param name="e">イベントパラメータ</param>
		/// <returns>処理を行えば true、行わなければ false</returns>
		protected override bool OnTouchUp(PenInfo penInfo, PenTouchEventArgs e)
		{
			// Touch up mirrors OnTouchDown: the cursor form first, then the desktop board, button
			// modes, tip state and finally the tool routines.
			if (_cursorDrawingForm?.TouchUp(this, e) ?? false)
			{
				return true; // オブジェクト描画フォームで処理が行われた場合
			}
			if (DrawingBoard.Type == DrawingBoardType.Desktop)
			{
				return true; // デスクトップスクリーンの場合
			}
			// In button-erase mode, releasing the tip alone does nothing. The mode ends only when
			// the eraser switch is off and EndErasing accepts the point; until then false is
			// returned and the mode stays set.
			if (penInfo.IsButtonEraseMode)
			{
				if (_scrollPenID.HasValue) return false; // 画面スクロール操作が行われている場合

				if (!e.EraserSwitch)
				{
					if (EndErasing(penInfo, e.Location, e.Timestamp, false))
					{
						penInfo.IsButtonEraseMode = false;
						penInfo.IsTouchEraseMode = false;
						return true;
					}
				}

				return false;
			}
			// The pen's select button was released with the tip up. If the pen still holds the
			// Select tool, the selection is finished and the saved pen settings come back.
			// Otherwise the selection is forced complete, all objects are unselected and the mode
			// is cleared.
			if ((penInfo.Id.IsPen) && (!penInfo.IsDrawing) && (!e.ObjectSelectSwitch) && (!e.TipSwitch) && (penInfo.IsButtonSelectMode))
			{
				if (penInfo.Tool == DrawingTool.Select)
				{
					if (_scrollPenID.HasValue) return false; // 画面スクロール操作が行われている場合

					this.EndSelection(penInfo, e.Location, e.Timestamp);
					penInfo.IsButtonSelectMode = false;

					// The return value of the restore becomes the result of the whole touch up.
					return _prevPenInfo.SetPrevious(Pens, penInfo.Id);
				}

				ForceCompleteSelection(penInfo.Id);
                UnselectAll(penInfo.Id);
                penInfo.IsButtonSelectMode = false;
			}

			// ペン操作でない場合
			if (e.TipSwitch)
			{
				// A tip still down means this is not a real lift, so no tool is ended.
				return false;
			}

			// ツールがオブジェクト選択、またはタッチ選択パネルが選択中である場合
			if ((penInfo.Tool == DrawingTool.Select) || (penInfo.IsTouchSelectMode))
			{
				if (_scrollPenID.HasValue) return false; // 画面スクロール操作が行われている場合

				// An ongoing move, resize or rotation of objects keeps the selection open. Other
				// manipulation types do not block EndSelection.
				if ((_manipCtrl.CurrentManipulationType == ManipulationControl.ManipulationType.ObjectTranslation) ||
					(_manipCtrl.CurrentManipulationType == ManipulationControl.ManipulationType.ObjectResizing) ||
					(_manipCtrl.CurrentManipulationType == ManipulationControl.ManipulationType.ObjectRotation))
				{
					return false; // 他のマニピュレーションが行われている場合
				}
				if (this.EndSelection(penInfo, e.Location, e.Timestamp))
				{
					return true; // 描画フォームで処理が行われた場合
				}
			}

			// ツールが消しゴムである場合
			else if (penInfo.Tool == DrawingTool.Eraser)
			{
				if (_scrollPenID.HasValue) return false; // 画面スクロール操作が行われている場合

				if (EndErasing(penInfo, e.Location, e.Timestamp, false)) 
				{
					return true; // 描画フォームで処理が行われた場合
				}
			}

			// ツールがスクロール（移動）である場合
			else if (penInfo.Tool == DrawingTool.Scroll) 
			{
				if (this._manipCtrl.CurrentManipulationType != ManipulationControl.ManipulationType.None)
					return false; // 他のマニピュレーションが行われている場合

				if (EndScrolling(penInfo, e.Location, e.Timestamp)) return true; // 描画フォームで処理が行われた場合
			}

			// ツールが範囲キャプチャー（領域）である場合
			else if (penInfo.Tool == DrawingTool.RegionCapture)
			{
				if (_scrollPenID.HasValue) return false; // 画面スクロール操作が行われている場合
				
				if (EndRegionCapture(penInfo, e.Location, e.Timestamp))
				{
					return true; // 描画フォームで処理が行われた場合
				}
			}
			// ツールがオート表（オート作表）である場合
			else if (penInfo.Tool == DrawingTool.AutoChart)
			{
				if (_scrollPenID.HasValue) return false; // 画面スクロール操作が行われている場合

				if (EndAutoChart(penInfo, e.Location, e.Timestamp))
				{
					return true; // 描画フォームで処理が行われた場合
				}
			}
			else
			{
				if (_scrollPenID.HasValue) return false; // 画面スクロール操作が行われている場合

				// 入力情報をオブジェクト描画フォームに引き渡し
				if (_objDrawingForm?.TouchUp(this, e) ?? false)
				{
					return true; // オブジェクト描画フォームで処理が行われた場合
				}
			}
			return false;
		}

		/// <summary>
		/// ペンの移動時の処理を行います。
		/// </summary>
		/// <param name="penInfo">ペン情報</param>
		/// <param name="e">イベントパラメータ</param>
		/// <returns>処理を行えば true、行わなければ false</returns>
		protected override bool OnTouchMove(PenInfo penInfo, PenTouchEventArgs e)
		{
			// The cursor drawing form sees moves only while no manipulation is running.
			if (this._manipCtrl.CurrentManipulationType == ManipulationControl.ManipulationType.None)
			{
				if (this._cursorDrawingForm?.TouchMove(this, e) ?? false)
				{
					return true; // オブジェクト描画フォームで処理が行われた場合
				}
			}
            if (DrawingBoard.Type == DrawingBoardType.Desktop)
			{
				return true; // デスクトップスクリーンの場合
			}

			// A finger that grows past the palm-eraser thresholds in mid-stroke is switched to
			// erasing. Touch erase mode must not already be set, so the switch happens only once.
			if ((!penInfo.IsTouchEraseMode) && (penInfo.Id.IsTouch) &&
				(e.ContactSize.HasValue) && (SettingModel.UserProperties.Gesture.IsPalmEraserEnabled))
			{
                System.Drawing.Size touch = e.ContactSize.Value;
                int touchSize = touch.Width * e.ContactSize.Value.Height;
                float factor = this._palmEraserSizeFactorX * this._palmEraserSizeFactorY;
                if (IsSupportPalmEraser(e))
                {
                    if (e.ContactSize.Value.Width >= Settings.Default.PalmEraserAreaWidth * this._palmEraserSizeFactorX)
                    {
                        if (e.ContactSize.Value.Height >= Settings.Default.PalmEraserAreaHeight * this._palmEraserSizeFactorY)
                        {
                            if (touchSize >= Settings.Default.PalmEraserAreaSize * factor)
                            {
                                // タッチイレーザーは自動グループ化しない
                                var viewModel = (MainWindowViewModel)this._mainWindow.DataContext;
                                viewModel.AutoGroupingObjectDecide(null);

                                // 画面スクロール操作が行われている場合
                                if (_scrollPenID.HasValue) return false;

                                // 他のマニピュレーションが行われている場合
                                if (this._manipCtrl.CurrentManipulationType != ManipulationControl.ManipulationType.None) return false;

                                // TipSwitch is cleared so OnTouchUp treats the event as a lift and
                                // ends the current tool. It is restored before OnTouchDown, which
                                // goes through this same event object and starts erasing via the
                                // palm branch.
                                e.TipSwitch = false;
                                bool result = OnTouchUp(penInfo, e);
                                e.TipSwitch = true;
                                // If the simulated lift was not handled, no new touch down is made
                                // and the move goes on through the tool branches below.
                                if (result) return OnTouchDown(penInfo, e);
                            }
                        }
                    }
                }
            }

			// ツールがオブジェクト選択、またはタッチ選択パネルが選択中である場合
			if ((penInfo.Tool == DrawingTool.Select) || (penInfo.IsTouchSelectMode))
			{
				// In a selection without an erase mode, every path returns here. With an erase
				// mode set, control falls to the eraser block, which uses `if` rather than `else
				// if`.
				if ((!penInfo.IsButtonEraseMode) && (!penInfo.IsTouchEraseMode))
				{
					if (_scrollPenID.HasValue) return false; // 画面スクロール操作が行われている場合

					if (this._manipCtrl.CurrentManipulationType != ManipulationControl.ManipulationType.None)
						return false; // 他のマニピュレーションが行われている場合

					// A move from the touch-selection pen during a started manipulation marks that
					// the manipulation needs an undo.
					if ((this._manipCtrl.IsManipulationStarted) &&
						(penInfo.Id == PenInfo.GetTouchSelectionPenID()))
					{
						this._manipCtrl.IsNeedUndo = true;
					}
					if (DoSelection(penInfo, e.Location, e.Timestamp))
					{
						return true; // 描画フォームで処理が行われた場合
					}
					return false;
				}
			}

			// ツールが消しゴムである場合
			if ((penInfo.Tool == DrawingTool.Eraser) || (penInfo.IsButtonEraseMode) || (penInfo.IsTouchEraseMode))
			{
				// Handles the Eraser tool and also either erase mode, whatever tool is set.
				if (_scrollPenID.HasValue) return false; // 画面スクロール操作が行われている場合

				if (this._manipCtrl.CurrentManipulationType != ManipulationControl.ManipulationType.None)
					return false; // 他のマニピュレーションが行われている場合

				if (penInfo.IsTouchEraseMode)
				{
					if (e.ContactSize.HasValue)
					{
						// In touch-erase mode the eraser takes the size of the contact. A zero or
						// negative width or height leaves that side at its old size; for example,
						// a 0×30 contact on a 20×20 eraser gives 20×30.
						var eraserSize = penInfo.EraserSize;
                        if (e.ContactSize.Value.Width > 0) eraserSize.Width = e.ContactSize.Value.Width;
                        if (e.ContactSize.Value.Height > 0) eraserSize.Height = e.ContactSize.Value.Height;
						penInfo.EraserSize = eraserSize;
					}
				}

				// マニピュレーション中
				if ((this._manipCtrl.IsManipulationStarted) &&
					(penInfo.Id == PenInfo.GetTouchSelectionPenID()))
				{
					this._manipCtrl.IsNeedUndo = true;
				}
				if (DoErasing(penInfo, e.Location, e.Timestamp))
				{
					return true; // 描画フォームで処理が行われた場合
				}
			}
			// ツールがスクロール（移動）である場合
			else if (penInfo.Tool == DrawingTool.Scroll) 
			{
				if (this._manipCtrl.CurrentManipulationType != ManipulationControl.ManipulationType.None)
					return false; // 他のマニピュレーションが行われている場合

				if ((this._manipCtrl.IsManipulationStarted) &&
					(penInfo.Id == PenInfo.GetTouchSelectionPenID()))
				{
					// Records the viewport location once, at the first scroll move of a
					// touch-selection manipulation. Later moves keep the value already stored.
					if (!this._manipCtrl.ViewportLocation.HasValue)
					{
						this._manipCtrl.ViewportLocation = this.Viewport.Location; // マニピュレーション前のビューポート
					}
				}

				if (DoScrolling(penInfo, e.Location, e.Timestamp)) return true; // 描画フォームで処理が行われた場合
			}
			// ツールが範囲キャプチャーである場合
			else if (penInfo.Tool == DrawingTool.RegionCapture)
			{
				if (_scrollPenID.HasValue) return false; // 画面スクロール操作が行われている場合
				
				if (DoRegionCapture(penInfo, e.Location, e.Timestamp))
				{
					return true; // 描画フォームで処理が行われた場合
				}
			}
			// ツールがオート表（オート作表）である場合
			else if (penInfo.Tool == DrawingTool.AutoChart)
			{
				if (_scrollPenID.HasValue) return false; // 画面スクロール操作が行われている場合

				if (DoAutoChart(penInfo, e.Location, e.Timestamp))
				{
					return true; // 描画フォームで処理が行われた場合
				}
			}
			else
			{
				if (_scrollPenID.HasValue) return false; // 画面スクロール操作が行われている場合

				// 入力情報をオブジェクト描画フォームに引き渡し
				if (_objDrawingForm?.TouchMove(this, e) ?? false)
				{
					return true; // オブジェクト描画フォームで処理が行われた場合
				}
			}

			return false;
		}
		#endregion

		#region イベントハンドラ

		/// <summary>
		/// 描画フォームのクローズ時の処理を行います。
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントパラメータ</param>
		private void DrawingForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// A forced close passes through. Any other close is cancelled and turned into the
			// application's exit command.
			if (this._forceClose) return;

			if (_mainWindow != null)
			{
				var mainWindowVM = _mainWindow.DataContext as MainWindowViewModel;
				if (mainWindowVM != null)
				{
					e.Cancel = true;

					WpfApplicationFramework.View.CommandParameterCollection paramaters = new WpfApplicationFramework.View.CommandParameterCollection();
					// The first parameter is the ID of the first Normal pen, or a placeholder
					// object when there is none, so the command always gets at least one item.
					foreach (var item in mainWindowVM.Pens)
					{
						if (item.PenType == PenType.Normal)
						{
							paramaters.Add(item.Id);
							break;
						}
					}
					if (paramaters.Count <= 0) paramaters.Add(new object());

					// At most one menu position is added as the second parameter: the first
					// visible desktop menu on the desktop board, otherwise the first visible of
					// the left, right, left-tab and right-tab menus.
					if (mainWindowVM.CurrentBoardType == DrawingBoardType.Desktop)
					{
						if (_mainWindow._menuDesktop.IsVisible)
						{
							paramaters.Add(_mainWindow._menuDesktop.MenuPosition);
						}
						else if (_mainWindow._menuTabDesktop.IsVisible)
						{
							paramaters.Add(_mainWindow._menuTabDesktop.MenuPanel.MenuPosition);
						}
					}
					else
					{
						if (_mainWindow._menuL.IsVisible)
						{
							paramaters.Add(_mainWindow._menuL.MenuPosition);
						}
						else if (_mainWindow._menuR.IsVisible)
						{
							paramaters.Add(_mainWindow._menuR.MenuPosition);
						}
						else if (_mainWindow._menuTabL.IsVisible)
						{
							paramaters.Add(_mainWindow._menuTabL.MenuPanel.MenuPosition);
						}
						else if (_mainWindow._menuTabR.IsVisible)
						{
							paramaters.Add(_mainWindow._menuTabR.MenuPanel.MenuPosition);
						}
					}

					// The exit command runs with the collected parameters after the close has been
					// cancelled.
					CommandManager.Execute(mainWindowVM.AppExitCommand, paramaters); // 終了
				}
			}
		}

		/// <summary>
		/// メインウィンドウビューモデルのプロパティ変更時の処理を行います。
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントパラメータ</param>
		private void MainWindowViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var vm = sender as MainWindowViewModel;
			if (vm == null) return;

			// 現在のボード種別
			if (e.IsEqual(() => vm.CurrentBoardType))
			{
				// Switching to the desktop hides both child drawing forms and makes this form a
				// layered window. Any other board shows both forms again.
				this.DrawingBoard = vm.CurrentBoard;
				if (this.DrawingBoard.Type == DrawingBoardType.Desktop)
				{
					if (this._cursorDrawingForm != null)
					{
						this._cursorDrawingForm.Visible = false;
					}
					if (this._objDrawingForm != null)
					{
						this._objDrawingForm.Visible = false;
					}
					SetLayeredWindow(this.Handle, true, true, true);
				}
				else
				{
					if (this._cursorDrawingForm != null)
					{
						this._cursorDrawingForm.Visible = true;
					}
					if (this._objDrawingForm != null)
					{
						this._objDrawingForm.Visible = true;
					}
				}
			}
		}

		/// <summary>
		/// ボードビューモデルのプロパティ変更時の処理を行います。
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントパラメータ</param>
		private void DrawingBoardViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var vm = sender as DrawingBoardViewModel;
			if (vm == null) return;

			// 現在のページインデックス
			if (e.IsEqual(() => vm.CurrentPageIndex))
			{
				this.DrawingPage = vm.CurrentPage;
			}
		}

		/// <summary>
		/// 描画ページビューモデルのプロパティ変更時の処理を行います。
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントパラメータ</param>
		private void DrawingPageViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var vm = sender as DrawingPageViewModel;
			if (vm == null) return;

			// 背景フレームの種別
			if (e.IsEqual(() => vm.BackgroundType))
			{
				// Checked on its own, apart from the else-if chain below, so a background type
				// change is never skipped.
				SetBackgroundType(vm.IsBackgroundTransparent, true);
			}

			// 背景フレームの画像番号
			if (e.IsEqual(() => vm.BackgroundTemplateNumber))
			{
				// Only a template number above zero wakes the drawing thread.
				if (vm.BackgroundTemplateNumber > 0)
				{
					this._drawEvent.Set(); // 描画スレッドのスタート
				}
			}

			// 背景画像のファイル名
			else if (e.IsEqual(() => vm.BackgroundFileName))
			{
				if (vm.BackgroundFileName != null)
				{
					this._drawEvent.Set(); // 描画スレッドのスタート
				}
			}

			// 拡大率
			else if (e.IsEqual(() => vm.Magnification))
			{
				// The magnification is changed under `_renderLock` so the drawing thread does not
				// render halfway through. The page's viewport location is then synced to the
				// viewport after scaling.
				lock (this._renderLock)
				{
					SetMagnification((float)vm.Magnification, null, true);
				}
				if (_drawPage != null) this._drawPage.ViewportLocation = this._viewport.Location;
			}

			// 背景色
			else if (e.IsEqual(() => vm.PriorityBackgroundColor))
			{
				this._drawEvent.Set(); // 描画スレッドのスタート
			}
		}

		/// <summary>
		/// 描画オブジェクトコレクションの変更時の処理を行います。
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントパラメータ</param>
		private void DrawingObjects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			this._drawEvent.Set(); // 描画スレッドのスタート
		}

		/// <summary>
		/// オブジェクト描画フォームによる描画完了時の処理を行います。
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">描画完了イベントパラメータ</param>
		private void ObjectDrawingForm_DrawingCompleted(object sender, DrawingCompletedEventArgs e)
		{
			// Resets the render-complete event before adding objects, so the WaitOne below blocks
			// until a signal comes after these additions.
			if (_drawPage == null) return;
			this._renderCompleteEvent.Reset();

			foreach (var item in e.DrawingObjects)
			{
				PenID? penId = item.DrawingObject.PenID;
				// An object without a pen ID ends the whole handler. Later items are not added,
				// and the wait and the form clear below are skipped.
				if (!penId.HasValue)
				{
					return;
				}

				var currentId = penId.Value;

				// Fading objects go straight to the page with false as the second argument and
				// never join auto-grouping.
				if (item.IsFade)
				{
					_drawPage.AddDrawingObject(item, false);
				}
				else
				{
					bool isEnabled = _isStrokeAutoGroupingEnabled;
					// Touch strokes are excluded from auto-grouping while gestures are disabled.
					if ((penId.Value.IsTouch) && (!SettingModel.UserProperties.Gesture.IsEnabled)) isEnabled = false;

					if (isEnabled)
					{
						// 中途入力
						if (_autoGroupingInfo.IsAutoGroupingEnabled(currentId, item))
						{
							// Continuing a group restarts the pen's timer, flags the stroke as
							// grouping and adds it to the pen's group. Any exception in these
							// steps, such as a failed cast, falls back to adding the object with
							// one argument.
							try
							{
								CreateAutoGroupingTimer(currentId);
								((StrokeDrawingObjectViewModel)item).IsAutoGrouping = true;
								_autoGroupingInfo.AddDrawingObject(currentId, item);
								this._drawPage.AddDrawingObject(item, false);
							}
							catch (Exception)
							{
								this._drawPage.AddDrawingObject(item);
							}
						}
						// 新規入力
						else
						{
							// A new stroke first closes the pen's previous group through
							// GroupingTimeoutEvent, then starts a fresh timer and group. Objects
							// that are not strokes are added directly.
							if (item.Type == DrawingObjectType.Stroke)
							{
								GroupingTimeoutEvent(currentId);
								try
								{
									CreateAutoGroupingTimer(currentId);
									_autoGroupingInfo.AddDrawingObject(currentId, item);
									this._drawPage.AddDrawingObject(item, false);
								}
								catch (Exception)
								{
									this._drawPage.AddDrawingObject(item);
								}
							}
							else
							{
								this._drawPage.AddDrawingObject(item);
							}
						}
					}
					else
					{
						this._drawPage.AddDrawingObject(item);
					}
				}

				// ストロークを描画済みにする
				StrokeDrawingObjectViewModel strokeObj = item as StrokeDrawingObjectViewModel;
				if (strokeObj != null)
				{
					strokeObj.IsRendered = true;
				}
			}
			// Blocks until `_renderCompleteEvent` is signalled, so the object drawing form is
			// cleared only after the page has taken the new objects.
			this._renderCompleteEvent.WaitOne();

			// オブジェクト描画フォームをクリア
			if (this._objDrawingForm != null)
			{
				// On Windows XP and Vista the completed objects are cleared with the first flag
				// true and without waiting. On other versions the handler may first wait for the
				// redraw-complete event when the event args ask for it.
				if (OperatingSystemExtensions.IsWindowsXP(Environment.OSVersion) || 
					OperatingSystemExtensions.IsWindowsVista(Environment.OSVersion))
				{
					this._objDrawingForm.ClearCompletedObject(true, false);
				}
				else
				{
					if (e.IsWaitRedraw)
					{
						// 再描画可能な場合、復帰完了を待機
						this._redrawCompleteEvent.WaitOne();
					}
					this._objDrawingForm.ClearCompletedObject(false, false);
				}
			}
		}

		/// <summary>
		/// 設定モデルのプロパティの値が変更された時の処理を行います。
		/// </summary>
		/// <param name="sender">イベントの発生源</param>
		/// <param name="e">イベントパラメータ</param>
		private void SettingModel_SettingsPropertyValueChanged(object sender, SettingsPropertyValueChangedEventArgs e)
		{
			// 入力自動グループ化の有効・無効
			if (WpfApplicationFramework.Model.Settings.SettingsPropertyExtensions.IsEqualsID(e.Property, () => SettingModel.UserProperties.General.IsStrokeAutoGroupingEnabled))
			{
				// Keeps the cached flag in step with the setting; DrawingCompleted reads it for
				// every stroke.
				this._isStrokeAutoGroupingEnabled = (bool)e.NewValue;
			}
		}

		#endregion
		/// <summary>
		/// Adds an object to the pen's auto-grouping set without starting or restarting a timer.
		/// </summary>
		public void AddGroupingDrawingObject(PenID id, DrawingObjectViewModel objVM)
		{
			this._autoGroupingInfo.AddDrawingObject(id, objVM);
		}

		public void CreateAutoGroupingTimer(PenID penId)
		{
			// Locks `_groupTimerDict` so the remove and add below happen as one step when strokes
			// and timer callbacks run at the same time.
			lock (_groupTimerDict)
			{
				// Removes the pen's existing timeout first, so the Add below does not meet an
				// earlier timer for the same pen.
				RemoveTimeoutEvent(penId);
				System.Timers.Timer timer = new System.Timers.Timer();
				// System.Timers.Timer counts in milliseconds; a setting of 1500 closes the group
				// 1.5 seconds after the last stroke unless another stroke restarts it. Elapsed is
				// raised on a thread-pool thread.
				timer.Interval = (double)SettingModel.AppProperties.General.AutoStrokeGroupingTimeout;
				// The lambda captures penId, so each timer closes only its own pen's group.
				timer.Elapsed += new ElapsedEventHandler((sender, e) => { GroupingTimeoutEvent(penId); });
				timer.Start();
				_groupTimerDict.Add(penId, timer);
			}
		}

		/// <summary>
		/// 入力自動グループ化時間切れの時の処理を行います。
		/// </summary>
		/// <param name="penId">ペンID</param>
		public void GroupingTimeoutEvent(PenID penId)
		{
			// Removes the pen's timeout first, so the timer does not fire again for a group that
			// is already closed.
			RemoveTimeoutEvent(penId);
			var objList = this._autoGroupingInfo.GetGroupingObjects(penId);
			foreach (var item in objList)
			{
				((StrokeDrawingObjectViewModel)item).IsAutoGrouping = false;
			}


			// With two or more objects, each gets an add-history entry and then all are grouped
			// into one object. Three strokes give three entries and one group; a single stroke
			// gets only its history entry.
			if (objList.Count > 1)
			{
				foreach (var item in objList)
				{
					_drawPage.AddEditHistory(new AddDrawingObjectEditHistoryEntry(item));
				}
				_drawPage.GroupDrawingObject(objList, false, true, null);
			}
			else
			{
				foreach (var item in objList)
				{
					_drawPage.AddEditHistory(new AddDrawingObjectEditHistoryEntry(item));
				}
			}
		}
	}
	#endregion
}
