/*
 * Runs a borderless layered overlay that turns pen and touch contacts into drawing objects while
 * they are being drawn, and shows them on screen with per-pixel alpha. Touch-down creates a stroke
 * or shape for each pen id, plus a DrawingInfo that clamps its points. Touch-move only queues
 * points and signals a background thread, which folds the queued points into the objects and
 * re-renders the back buffer. Touch-up, or a forced completion, finalises the object (end point,
 * smoothing, pressure interpolation, bounds) and moves it to the finished list. Finished objects
 * go out through DrawingCompleted either at once or in batches released by a timer that restarts
 * on every touch-up. Shared state is guarded by _objRenderLock and by a separate lock on
 * _drawInfoDict; when both are held, they are taken in that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Ink;
using System.Windows.Input;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WhiteBoard.Model.Utility;
using WhiteBoard.Properties;
using WhiteBoard.View.DrawingObject;
using WpfApplicationFramework;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;
using Vector = System.Windows.Vector;

namespace WhiteBoard.View
{
    /// <summary>
    /// 手書きのオブジェクトの描画を行うフォーム
    /// </summary>
    internal class ObjectDrawingForm : DrawingFormBase
    {
        // 引き伸ばし判定しきい値：直線/矩形→楕円/正円/正方形
        // 小さいしきい値を指定すると直線/矩形、大きいしきい値を指定すると楕円/正円/正方形になる
        /// <summary>
        /// 直線/矩形→楕円/正円/正方形の引き伸ばし判定しきい値
        /// </summary>
        public const int THRESHOLD_ELLIPSE_TO_LINE = 20;

        /// <summary>
        /// 楕円/正円/正方形→直線/矩形の引き伸ばし判定しきい値
        /// </summary>
        public const int THRESHOLD_LINE_TO_ELLIPSE = 100;

        /// <summary>
        /// ストロークの点を間引く距離のしきい値
        /// </summary>
        private const double CURTAILING_LENGTH = 3.75;
        /// <summary>
        /// デザイナサポートに必要なコンテナ
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The owning form. RenderInternal uses its Size, not this form's, both for the fallback
        /// area and to clip the dirty rectangle.
        /// </summary>
        private readonly DrawingForm _drawForm; // オーナ(DrawingForm)
        /// <summary>
        /// Cached in OnLoad. RenderInternal uses this copy for GetDC, UpdateLayeredWindow and
        /// ReleaseDC, including when it runs on the draw thread.
        /// </summary>
        private IntPtr _hwnd; // このフォームのウィンドウハンドル
        /// <summary>
        /// Off-screen bitmap holding the composed overlay. It is cleared and fully redrawn on every
        /// render and recreated in SetWindowPosition. It is locked on itself while being recreated,
        /// and while rendering.
        /// </summary>
        private BackBuffer _backBuffer; // 描画を行うバッファ
        /// <summary>
        /// Background loop started in OnLoad and joined in OnClosed. It moves queued points into
        /// the drawing objects and re-renders.
        /// </summary>
        private Thread _drawThread; // 描画を行うスレッド
        /// <summary>
        /// Checked by the draw thread at least about once a millisecond, because its wait on
        /// _drawEvent times out after 1 ms. Setting it ends the loop.
        /// </summary>
        private volatile bool _endDrawThread; // 描画スレッドの終了フラグ(スレッド間で操作するのでvolatile)
        /// <summary>
        /// Auto-reset, so one Set wakes the draw thread for one pass however many touch-move points
        /// arrived before it ran. It is set by DoDrawing and, on Vista or earlier, by touch-up.
        /// </summary>
        private AutoResetEvent _drawEvent; // 描画イベント(デフォルトで非シグナル状態)
        /// <summary>
        /// Created only on Vista or earlier. It is a one-second countdown restarted on every
        /// touch-up, so queued completions are reported only after input has been idle that long.
        /// </summary>
        private System.Timers.Timer _winXPCompleteDrawingTimer; // Windows XP用描画完了用タイマ
        /// <summary>
        /// Finished objects waiting for the Vista-or-earlier timer. EndDrawing fills it, and
        /// CompletedDrawingObjects empties it by taking a snapshot.
        /// </summary>
        private List<DrawingObjectViewModel> _winXPDrawList; // 描画完了リスト
        /// <summary>
        /// Per-pen queue of clamped points. Touch-move writes it and the draw thread drains it. It
        /// has its own lock, so DoDrawing can queue a point without waiting for a render. Each
        /// entry also carries the bounds used to clamp the release point.
        /// </summary>
        private readonly Dictionary<PenID, DrawingInfo> _drawInfoDict = new Dictionary<PenID, DrawingInfo>();
        /// <summary>
        /// Objects still being drawn, one per pen id. An entry exists from a successful
        /// StartDrawing until EndDrawing succeeds or a forced completion removes it.
        /// </summary>
        private readonly Dictionary<PenID, DrawingObjectViewModel> _drawingObjDict = new Dictionary<PenID, DrawingObjectViewModel>();
        /// <summary>
        /// Finished objects that stay on the overlay after completion until ClearCompletedObject
        /// drops them. They are rendered after the objects still being drawn.
        /// </summary>
        private readonly List<DrawingObjectViewModel> _drawedObjs = new List<DrawingObjectViewModel>();
        /// <summary>
        /// Guards _drawingObjDict, _drawedObjs and the contents of the objects. When
        /// _drawInfoDict's lock is also needed, it is taken inside this one, the same order the
        /// draw thread uses.
        /// </summary>
        private object _objRenderLock = new object();


        // Windows7以降での筆圧制御の追加
        private readonly float _pressureFactorLowerLimit; // 筆圧の下限値
        /// <summary>
        /// Largest pressure change allowed between neighbouring points. Larger jumps are split into
        /// intermediate points by InterpolatePressureFactor.
        /// </summary>
        private readonly float _pressureDifferenceThreshold; // 筆圧の差分の閾値
        private readonly Dictionary<PenID, StylusPointCollection> _interpolationStylusPointsDict; // 補間されたStylusPointの情報 
        /// <summary>
        /// Created only on Windows 7 or later when the configured timeout is positive. Like the XP
        /// timer, it is restarted on each touch-up so pressure strokes are reported in batches.
        /// </summary>
        private System.Timers.Timer _pressureDrawingCompleteTimer; // Windows 筆圧描画完了用タイマ
        /// <summary>
        /// Pen-pressure strokes with five or more points wait here instead of being reported at
        /// once. CompletedDrawingObjects drains it.
        /// </summary>
        private List<DrawingObjectViewModel> _pressureDrawingList; // 筆圧描画完了リスト

        /// <summary>
        /// Raised with finished objects. RaiseDrawingCompletedEvent swallows any exception a
        /// handler throws. When a timer releases a batch, it fires on the timer's thread-pool
        /// thread, because no SynchronizingObject is set.
        /// </summary>
        public event EventHandler<DrawingCompletedEventArgs> DrawingCompleted;

        /// <summary>
        /// Shares the owner's pen table with the base class. Smoothing and pressure settings are
        /// read once here; the pressure limits are readonly, and the smoothing values can only be
        /// changed later through the public properties.
        /// </summary>
        public ObjectDrawingForm(DrawingForm drawForm)
            : base(drawForm.Pens)
        {
            _drawForm = drawForm;
            // Starts unscaled. Touch coordinates are divided by this value and rendering
            // multiplies by it, so 1 means screen and drawing coordinates match.
            DrawingScale = 1f;
            SmoothingCoefficient = SettingModel.AppProperties.Pen.SmoothingCoefficient;
            SmoothingRateForAcuteAngle = SettingModel.AppProperties.Pen.SmoothingRateForAcuteAngle;
            SmoothingRateForZoom = SettingModel.AppProperties.Pen.SmoothingRateForZoom;
            SmoothingEnabledRateForZoom = SettingModel.AppProperties.Pen.SmoothingEnabledRateForZoom;

            // 筆圧制御の初期化
            _pressureFactorLowerLimit = Settings.Default.PressureFactorLowerLimit;
            _pressureDifferenceThreshold = Settings.Default.PressureFactorDifferenceThreshold;
            // Kept per pen id and created empty here.
            _interpolationStylusPointsDict = new Dictionary<PenID, StylusPointCollection>();

            // デザイナサポートに必要な設定
            InitializeComponent();
        }

        /// <summary>
        /// デザイナ管理のリソースを破棄します。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is owned here. The draw thread, the timers and the event
            // are released in OnClosed.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Borderless, kept off the taskbar and positioned manually, so only SetWindowPosition
        /// decides where the overlay sits and how large it is.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ObjectDrawingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ObjectDrawingForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// WS_EX_LAYERED lets UpdateLayeredWindow supply per-pixel alpha, so only the drawn ink is
        /// visible. Together with it, WS_EX_TRANSPARENT lets mouse input pass through to the
        /// windows beneath.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                var createParams = base.CreateParams;

                createParams.ExStyle |= (int)PInvokeUtil.WINDOW_EX_STYLE.WS_EX_LAYERED;
                createParams.ExStyle |= (int)PInvokeUtil.WINDOW_EX_STYLE.WS_EX_TRANSPARENT;

                return createParams;
            }
        }

        /// <summary>
        /// Order matters: the back buffer and the event must exist before the draw thread starts,
        /// because the thread waits on _drawEvent and renders into the buffer as soon as it is
        /// signalled.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            _hwnd = Handle;
            // Sized to the current client area; SetWindowPosition later recreates it at the final
            // size.
            _backBuffer = new BackBuffer(ClientSize);
            _drawEvent = new AutoResetEvent(false);
            _endDrawThread = false;
            _drawThread = new Thread(DrawThreadProc); // スレッドを作成して開始
            _drawThread.Start();

            // XpはUpdateLayeredWindowの挙動がおかしいため、Timerを使う
            if (Environment.OSVersion.IsWindowsVistaorEarlier())
            {
                _winXPCompleteDrawingTimer = new System.Timers.Timer(1000);
                _winXPCompleteDrawingTimer.Elapsed += WinXPCompleteDrawingElapsed;
                _winXPDrawList = new List<DrawingObjectViewModel>();
            }

            // 筆圧制御が指定されていれば
            var pressureCompleteTimeOut = Settings.Default.PressureDrawingCompleteTimeout;
            // Pressure batching is off when the timeout is zero or negative. _pressureDrawingList
            // then stays null, and EndDrawing reports pressure strokes immediately.
            if (Environment.OSVersion.IsWindows7orLater()
                && pressureCompleteTimeOut > 0)
            {
                _pressureDrawingCompleteTimer = new System.Timers.Timer(pressureCompleteTimeOut);
                _pressureDrawingCompleteTimer.Elapsed += PressureDrawingCompleteElapsed;
                _pressureDrawingList = new List<DrawingObjectViewModel>();
            }
        }

        /// <summary>
        /// Teardown order: the timers are stopped and unhooked first, then the draw thread is told
        /// to stop and joined. Only after that is the event disposed, so the thread never waits on
        /// a closed handle.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (_winXPCompleteDrawingTimer != null)
            {
                _winXPCompleteDrawingTimer.Stop();
                _winXPCompleteDrawingTimer.Elapsed -= WinXPCompleteDrawingElapsed;
                _winXPCompleteDrawingTimer.Dispose();
                _winXPCompleteDrawingTimer = null;
            }

            if (_pressureDrawingCompleteTimer != null)
            {
                _pressureDrawingCompleteTimer.Stop();
                _pressureDrawingCompleteTimer.Elapsed -= PressureDrawingCompleteElapsed;
                _pressureDrawingCompleteTimer.Dispose();
                _pressureDrawingCompleteTimer = null;
            }

            if (_drawThread != null)
            {
                // スレッドを終了して、Join
                _endDrawThread = true;
                // Blocks until the loop sees the flag: at most one wait timeout plus any render
                // already in progress.
                _drawThread.Join();
            }

            // スレッドが終了したあとに描画イベントを解放する
            using (_drawEvent as IDisposable) { }
            _drawEvent = null;

            base.OnClosed(e);
        }

        /// <summary>
        /// Paint requests also go through UpdateLayeredWindow, using the paint DC. Exceptions are
        /// swallowed so a failed render does not end the form.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            try
            {
                Render(e.Graphics);
            }
            catch (Exception) { /* 例外が出てもキル対象にしない */ }

        }

        /// <summary>
        /// Left empty so nothing erases the layered window; the pixels come only from the back
        /// buffer.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // 背景は描画しない
        }

        /// <summary>
        /// Starts an object only on a new tip contact for a pen that is not already drawing. Both
        /// timers are stopped so a batched completion cannot fire while the next stroke is in
        /// progress.
        /// </summary>
        protected override bool OnTouchDown(PenInfo penInfo, PenTouchEventArgs e)
        {
            if (penInfo.IsDrawing == false && e.TipSwitch)
            {
                lock (_objRenderLock)
                {
                    // Touch locations are screen pixels. Dividing by DrawingScale gives unscaled
                    // drawing coordinates, and RenderInternal's ScaleTransform maps them back. For
                    // example, scale 2 maps (400, 300) to (200, 150).
                    float x = e.Location.X / DrawingScale;
                    float y = e.Location.Y / DrawingScale;
                    // StartDrawing fails if the pen already has an object or its tool or shape is
                    // not handled; in that case the contact is not claimed and false is returned.
                    if (StartDrawing(penInfo, new StylusPoint(x, y, e.PressureFactor), e.Timestamp))
                    {
                        penInfo.IsDrawing = true;

                        if (_winXPCompleteDrawingTimer != null)
                            _winXPCompleteDrawingTimer.Stop();

                        if (_pressureDrawingCompleteTimer != null)
                            _pressureDrawingCompleteTimer.Stop();

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Ends only when the tip lifts on a pen that is drawing. EndDrawing runs under
        /// _objRenderLock, so the draw thread cannot update or render the object while it is being
        /// finished.
        /// </summary>
        protected override bool OnTouchUp(PenInfo penInfo, PenTouchEventArgs e)
        {
            if (penInfo.IsDrawing && e.TipSwitch == false)
            {
                lock (_objRenderLock)
                {
                    float x = e.Location.X / DrawingScale;
                    float y = e.Location.Y / DrawingScale;
                    EndDrawing(penInfo, new StylusPoint(x, y, e.PressureFactor), e.Timestamp);

                    if (Environment.OSVersion.IsWindowsVistaorEarlier())
                        _drawEvent.Set(); // 最後のストロークを反映させる

                    penInfo.IsDrawing = false;

                    if (_winXPCompleteDrawingTimer != null)
                    {
                        // Stop followed by Start restarts the countdown, so the batch is released
                        // only after the full interval passes with no further touch-up or
                        // touch-down.
                        _winXPCompleteDrawingTimer.Stop();
                        _winXPCompleteDrawingTimer.Start();
                    }

                    if (_pressureDrawingCompleteTimer != null)
                    {
                        _pressureDrawingCompleteTimer.Stop();
                        _pressureDrawingCompleteTimer.Start();
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Moves are queued without taking _objRenderLock. DoDrawing needs only the _drawInfoDict
        /// lock, so input is not held up by a render in progress.
        /// </summary>
        protected override bool OnTouchMove(PenInfo penInfo, PenTouchEventArgs e)
        {
            if (penInfo.IsDrawing)
            {
                float x = e.Location.X / DrawingScale;
                float y = e.Location.Y / DrawingScale;

                return DoDrawing(penInfo, new StylusPoint(x, y, e.PressureFactor), e.Timestamp);
            }
            return false;
        }

        /// <summary>
        /// 描画スケールを設定/取得する
        /// </summary>
        public float DrawingScale { get; set; }

        /// <summary>
        /// Offset in screen pixels between the view and the document. When the scale is not 1,
        /// EndDrawing adds it, divided by DrawingScale, to the finished coordinates; for example,
        /// offset (200, 100) at scale 2 adds (100, 50).
        /// </summary>
        public System.Drawing.Point DrawOffset { get; set; }

        /// <summary>
        /// 平滑化係数を設定/取得する
        /// </summary>
        public double SmoothingCoefficient { get; set; }

        /// <summary>
        /// 鋭角の場合の平滑化割り増し率を設定/取得する
        /// </summary>
        public double SmoothingRateForAcuteAngle { get; set; }

        /// <summary>
        /// 拡大率に応じた平滑化割り増し率を設定/取得する
        /// </summary>
        public double SmoothingRateForZoom { get; set; }

        /// <summary>
        /// 拡大率に応じた平滑化の有効判定率を設定/取得する
        /// </summary>
        public double SmoothingEnabledRateForZoom { get; set; }

        /// <summary>
        /// 描画中のオブジェクトを指定されたポインタ(null指定はすべてのポインタ)で
        /// 強制的に完成状態にする
        /// </summary>
        /// <param name="targetPenIds">完成状態にするポインタ(null指定はすべてのポインタ)</param>
        /// <param name="cancel">完成状態にせずにキャンセルする</param>
        public void ForceCompleteDrawingObjects(IList<PenID> targetPenIds = null, bool cancel = false)
        {
            // Two parallel lists, so index i pairs a pen with its object. Building them first
            // means _drawingObjDict is not changed while it is being enumerated.
            List<PenInfo> pens = new List<PenInfo>();
            List<DrawingObjectViewModel> drawObjs = new List<DrawingObjectViewModel>();
            lock (_objRenderLock)
            {
                // 対象のリストを作る
                if (_drawingObjDict.Count == 0)
                    return;
                foreach (var pair in _drawingObjDict)
                {
                    // A null filter selects every pen; otherwise only ids found in the list by
                    // IndexOf are selected.
                    if (targetPenIds == null || targetPenIds.IndexOf(pair.Key) >= 0)
                    {
                        pens.Add(Pens.GetPen(pair.Key));
                        drawObjs.Add(pair.Value);
                    }
                }
                List<DrawingObjectViewModel> removeDrawObjs = new List<DrawingObjectViewModel>();
                for (int i = 0; i < pens.Count; i++)
                {
                    DrawingObjectViewModel drawObj = drawObjs[i];
                    DrawingAttribute drawAttr = pens[i].DrawingAttribute;
                    // Shapes still in line mode that collapsed to a thin box become lines first.
                    // The attribute is swapped as well, so the core EndDrawing casts it to the
                    // type that matches the object.
                    ReplaceLineDrawingObject(ref drawObj, ref drawAttr);
                    drawObjs[i] = drawObj;
                    // No end point is passed, so the object is finished from what it already
                    // holds. The current tick count is used as its end time.
                    bool result = EndDrawing(
                        drawObj, pens[i].Id,
                        drawAttr, null,
                        (int)PInvokeUtil.GetTickCount());
                    // A stroke with an empty stroke list counts as a failure even if EndDrawing
                    // returned true.
                    if (drawObj.Type == DrawingObjectType.Stroke)
                    {
                        if (((StrokeDrawingObjectViewModel)drawObj).Strokes.Count == 0)
                            result = false;
                    }
                    // A failed object is removed from both dictionaries here, because the core
                    // EndDrawing removes them only on success. Without this, StartDrawing would
                    // keep refusing the pen, since GetDrawingObject would still find an object.
                    if (result == false)
                    {
                        // 完成させることができなかったものを後で削除するために登録しておく
                        _drawingObjDict.Remove(pens[i].Id);
                        lock (_drawInfoDict)
                        {
                            _drawInfoDict.Remove(pens[i].Id);
                        }
                        removeDrawObjs.Add(drawObjs[i]);
                    }
                    // Cleared for every selected pen, whether it succeeded or not, so that pen's
                    // next contact can start a new object.
                    pens[i].IsDrawing = false;
                }
                // 削除すべき対象を削除する
                foreach (DrawingObjectViewModel drawObj in removeDrawObjs)
                {
                    drawObjs.Remove(drawObj);
                }
            }
            // The event is raised after the lock is released, so handlers run without
            // _objRenderLock held. Nothing is raised when every selected object failed.
            if (drawObjs.Count > 0)
            {
                if (cancel == false)
                {
                    // オブジェクト描画完了イベント発生
                    RaiseDrawingCompletedEvent(drawObjs);
                }
                else
                {
                    // Cancelling marks each stroke's original as already rendered.
                    // ClearCompletedObject(true) then treats it as ready and drops it from the
                    // overlay without raising any event.
                    foreach (var drawObj in drawObjs)
                    {
                        var strokeObj = drawObj as StrokeDrawingObjectViewModel;
                        if (strokeObj != null && strokeObj.OriginalObject != null)
                            strokeObj.OriginalObject.IsRendered = true;
                    }

                    ClearCompletedObject(true);
                }
            }
        }

        /// <summary>
        /// Releases batched objects: on Vista or earlier from the XP list, otherwise from the
        /// pressure list with isWaitRedraw set. The list is copied and cleared under its own lock,
        /// and the event is raised after that lock is released, so touch-up can keep adding while
        /// handlers run.
        /// </summary>
        public void CompletedDrawingObjects()
        {
            if (Environment.OSVersion.IsWindowsVistaorEarlier())
            {
                if (_winXPDrawList != null)
                {
                    List<DrawingObjectViewModel> drawList = null;
                    lock (_winXPDrawList)
                    {
                        if (_winXPDrawList.Count > 0)
                        {
                            drawList = new List<DrawingObjectViewModel>(_winXPDrawList);
                            _winXPDrawList.Clear();
                        }
                    }
                    if (drawList != null)
                    {
                        RaiseDrawingCompletedEvent(drawList);
                    }
                }
            }
            else
            {
                if (_pressureDrawingList != null)
                {
                    // 筆圧制御用のリストが存在するのであれば
                    List<DrawingObjectViewModel> drawList = null;
                    lock (_pressureDrawingList)
                    {
                        if (_pressureDrawingList.Count > 0)
                        {
                            drawList = new List<DrawingObjectViewModel>(_pressureDrawingList);
                            _pressureDrawingList.Clear();
                        }
                    }

                    if (drawList != null)
                    {
                        // 描画情報を伝播する
                        RaiseDrawingCompletedEvent(drawList, true);
                    }
                }
            }
        }

        // Vista以前用の描画完了タイマの処理
        public void WinXPCompleteDrawingElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Only a System.Timers.Timer sender is handled. Stopping it here means it fires once
            // per touch-up, and the next touch-up starts it again.
            System.Timers.Timer timer = sender as System.Timers.Timer;
            if (timer == null)
                return;

            timer.Stop();
            try
            {
                CompletedDrawingObjects();
            }
            catch (Exception)
            {
                // キル対象にしない
            }
        }

        //筆圧制御の対応
        public void PressureDrawingCompleteElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Same pattern as the XP handler, for the pressure batch; any exception from
            // CompletedDrawingObjects or its handlers is swallowed.
            System.Timers.Timer timer = sender as System.Timers.Timer;
            if (timer == null)
                return;

            timer.Stop();
            try
            {
                CompletedDrawingObjects();
            }
            catch (Exception)
            {
                // キル対象にしない
            }
        }

        /// <summary>
        /// 描き終えた完成オブジェクトを消去する
        /// </summary>
        /// <param name="invalidate">フォームを再描画する場合はtrue</param>
        /// <param name="forceClear">描画準備の完了に関わらずすべて消去する場合はtrue</param>
        public void ClearCompletedObject(bool invalidate, bool forceClear = false)
        {
            // Runs under _objRenderLock. When the finished list is already empty it does nothing,
            // including no render.
            lock (_objRenderLock)
            {
                if (_drawedObjs.Count > 0)
                {
                    // On Windows 7 or later, unless forceClear is set, a stroke stays on the
                    // overlay until its OriginalObject reports IsRendered. Every other object, and
                    // any stroke without an original, is removed. Walking backwards keeps RemoveAt
                    // from shifting items not yet visited.
                    if (Environment.OSVersion.IsWindows7orLater()
                        && !forceClear)
                    {
                        for (var i = _drawedObjs.Count - 1; i >= 0; --i)
                        {
                            var obj = _drawedObjs[i] as StrokeDrawingObjectViewModel;
                            if (obj == null || obj.OriginalObject == null || obj.OriginalObject.IsRendered)
                                // ストロークだった場合は準備完了済みかを判定する
                                _drawedObjs.RemoveAt(i);
                        }
                    }
                    else
                    {
                        _drawedObjs.Clear();
                    }

                    // Render(null) pushes the new back buffer through a window DC. Invalidate also
                    // queues an OnPaint, which repeats the push with the paint DC.
                    if (invalidate == false)
                    {
                        Render(null);
                    }
                    else
                    {
                        Render(null);
                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// ウィンドウ表示位置を設定する(画面サイズに合わせて描画する)
        /// </summary>
        /// <param name="rect">画面のサイズと表示位置</param>
        public void SetWindowPosition(Rectangle rect)
        {
            // Moves and resizes the overlay, then recreates the back buffer at the new size. This
            // is done under the buffer's own lock, so a render cannot use the buffer while
            // it is being recreated.
            Left = rect.X;
            Top = rect.Y;
            Width = rect.Width;
            Height = rect.Height;
            lock (_backBuffer)
            {
                _backBuffer.Create(new Size(Width, Height));
            }
        }

        /// <summary>
        /// 指定された消去タッチ情報で重なっている描画中図形情報を強制的に完了状態にする
        /// </summary>
        /// <param name="touchEraserPenInfo">タッチイレーザ情報</param>
        /// <param name="size">タッチイレーザの大きさ</param>
        /// <param name="time">判定の基準となる時刻</param>
        public void ForceCompletedDrawingObjectsForTouchEraser(PenInfo touchEraserPenInfo, Size size, int time)
        {
            // Collects every pen other than the eraser itself whose object started close to the
            // eraser in both time and place, then force-completes those pens.
            var targetPenIds = new List<PenID>();
            foreach (var pair in _drawingObjDict)
            {
                if (pair.Key == touchEraserPenInfo.Id)
                    continue;   // タッチイレーザ自身の場合はスキップ

                // The test area extends THRESHOLD_LINE_TO_ELLIPSE plus the eraser size on every
                // side. For example, an eraser at (500, 400) sized 30×20 gives X 370, Y 280, width
                // 260 and height 240.
                var validationRect = new Rectangle(touchEraserPenInfo.Location.X - size.Width - THRESHOLD_LINE_TO_ELLIPSE, touchEraserPenInfo.Location.Y - size.Height - THRESHOLD_LINE_TO_ELLIPSE, size.Width * 2 + 200, size.Height * 2 + 200);
                if (pair.Value is StrokeDrawingObjectViewModel)
                {
                    // ストローク系の場合、ストロークの始点が判定範囲に入っているかどうかで判断
                    var strokeObj = pair.Value as StrokeDrawingObjectViewModel;
                    // Strokes with no points, or started more than 500 ms before time, are
                    // skipped; a start at exactly time − 500 still counts. Only the first stylus
                    // point is tested against the area.
                    if (strokeObj == null || strokeObj.Strokes.Any() == false || strokeObj.Strokes[0].GetStartTime() < time - 500 || strokeObj.Strokes[0].StylusPoints.Any() == false)
                        continue;
                    if (validationRect.Contains(strokeObj.Strokes[0].StylusPoints[0].ToDrawingPoint()) == false)
                        continue;
                }
                else if (pair.Value is ShapeDrawingObjectViewModel)
                {
                    // 図形系の場合は、最初の始点があたり判定に入っているかどうかで判断
                    var shapeObj = pair.Value as ShapeDrawingObjectViewModel;
                    // Shapes use their DrawStartTime and their DrawStartPosition truncated to int,
                    // with the same 500 ms window. Object types that are neither stroke nor shape
                    // are never selected.
                    if (shapeObj == null || shapeObj.DrawStartTime < time - 500 || validationRect.Contains((int)shapeObj.DrawStartPosition.X, (int)shapeObj.DrawStartPosition.Y) == false)
                        continue;
                }
                else
                {
                    continue;
                }

                targetPenIds.Add(pair.Key);
            }
            ForceCompleteDrawingObjects(targetPenIds);
        }

        /// <summary>
        /// Returns null instead of throwing when the pen has no object in progress; callers use
        /// null to mean the pen is not drawing.
        /// </summary>
        private DrawingObjectViewModel GetDrawingObject(PenID id)
        {
            DrawingObjectViewModel obj;
            if (_drawingObjDict.TryGetValue(id, out obj) == false)
                return null;
            return obj;
        }

        private static RectangleF GetPathBounds(GraphicsPath path, Pen pen)
        {
            using (var matrix = new Matrix())
            using (pen)
            {
                return path.GetBounds(matrix, pen);
            }
        }

        #region 描画処理

        /// <summary>
        /// Creates the object for a pen and its DrawingInfo. The start point is first clamped into
        /// a rectangle derived from the primary screen, so a thick pen cannot paint past the edge;
        /// the same rectangle later clamps every queued point and the release point. Returns false
        /// when the pen is already drawing or no object type matches.
        /// </summary>
        private bool StartDrawing(PenInfo pen, StylusPoint startPos, int startTime)
        {
            // 既に指定したPenIdで描画中の場合は処理しない
            if (pen.IsDrawing || GetDrawingObject(pen.Id) != null)
                return false;

            DrawingObjectViewModel newObj = null;

            // The bounds come from the primary screen, not from this form, and start at its full
            // size. Each tool below shrinks this copy by the margin its pen needs.
            var backBufRect = Screen.PrimaryScreen.Bounds;
            var backBufScaledRect = new RectangleF(backBufRect.X, backBufRect.Y, backBufRect.Width, backBufRect.Height);

            // HLMarker uses the second colour and thickness with a rectangular tip; Marker uses
            // the first pair with an elliptical tip.
            if (pen.Tool == DrawingTool.Marker || pen.Tool == DrawingTool.HLMarker)
            {
                var strokesAttr = (StrokeDrawingAttribute)(object)pen.DrawingAttribute;

                // 高水準オプションの手書き描画は、通常のストロークで描きはじめ時のみ実施
                strokesAttr.IsSmoothing = SettingModel.UserProperties.Pen.IsSmoothingEnabled;
                // Pressure smoothing is switched on just below, and only when the pen can report
                // pressure; otherwise it stays false whatever the setting says.
                strokesAttr.IsPressureFactorSmoothing = false;
                strokesAttr.UsePenPressure = SettingModel.UserProperties.Pen.IsUsingPenPressure;
                if (pen.CanUsePenPressure)
                {
                    // ペン筆圧を使用する場合は筆圧のスムージング値を決める
                    strokesAttr.IsPressureFactorSmoothing = SettingModel.UserProperties.Pen.IsPressureFactorSmoothingEnabled;
                }

                // ストロークの補正値を求めておく
                // (ストロークの左/上が入りすぎるため、計算時に補わなくても済むように始点を引き上げておく)
                var drawingAttributes = new DrawingAttributes
                        {
                            Width = pen.Tool == DrawingTool.HLMarker ? strokesAttr.Thickness2 : strokesAttr.Thickness,
                            Height = pen.Tool == DrawingTool.HLMarker ? strokesAttr.Thickness2 : strokesAttr.Thickness,
                            Color = pen.Tool == DrawingTool.HLMarker ? strokesAttr.Color2 : strokesAttr.Color,
                            StylusTip = pen.Tool == DrawingTool.HLMarker ? StylusTip.Rectangle : StylusTip.Ellipse,
                            IsHighlighter = pen.Tool == DrawingTool.HLMarker,
                            FitToCurve = false,
                        };
                // Half the tip size, rounded up, is kept clear on every side, plus one more pixel
                // on the right and bottom. For example, width 5 on a 1920-wide screen gives X 3,
                // width 1913 and Right 1916.
                backBufScaledRect.Inflate(-(float)Math.Ceiling(drawingAttributes.Width / 2), -(float)Math.Ceiling(drawingAttributes.Height / 2));
                backBufScaledRect.Width -= 1;   // 右端を1ピクセル内側にする
                backBufScaledRect.Height -= 1;  // 下端を1ピクセル内側にする

                // ストローク補正値を使って起点を補正する
                startPos = DrawingInfo.GetRevisedStylusPoint(startPos, backBufScaledRect);

                // The stroke starts with only the clamped start point. Later points arrive through
                // UpdateDrawingObject on the draw thread.
                var newStroke = new CustomStroke(new StylusPointCollection { startPos }, drawingAttributes)
                    {
                        DashStyle = strokesAttr.Style.ToDashStyle(),
                        StartTipStyle = strokesAttr.StartTipStyle,
                        EndTipStyle = strokesAttr.EndTipStyle,
                    };
                newStroke.SetStartTime(startTime);
                // Smoothing and pressure start off on the view model. EndDrawing applies smoothing
                // when the stroke is finished, and the branch below turns pressure on.
                var newStrokeObj = new StrokeDrawingObjectViewModel(newStroke)
                {
                    Color = strokesAttr.IsHighlighter ? strokesAttr.Color2 : strokesAttr.Color,
                    Thickness = strokesAttr.IsHighlighter ? strokesAttr.Thickness2 : strokesAttr.Thickness,
                    Style = strokesAttr.Style,
                    IsHighlighter = strokesAttr.IsHighlighter,
                    StartTipStyle = newStroke.StartTipStyle,
                    EndTipStyle = newStroke.EndTipStyle,
                    IsSmoothing = false, // 最後まで書いたときに行う
                    UsePenPressure = false,
                };

                // 次の場合、筆圧制御を有効にする
                // 1. 筆圧制御がサポートされている環境
                // 2. ハイライトではない
                // 3. フェードしていない
                if (pen.CanUsePenPressure && !newStrokeObj.IsHighlighter && !pen.DrawingAttribute.IsFade)
                {
                    // Pressure drawing applies only to a pressure-capable pen drawing a stroke
                    // that is neither highlighter nor fading, and even then only if the user
                    // setting asks for it.
                    var isUsePenPressure = strokesAttr.UsePenPressure;
                    newStrokeObj.UsePenPressure = isUsePenPressure;

                    // 筆圧制御の値を指定する 
                    var startStylusPoint = newStrokeObj.Strokes[0].StylusPoints[0];
                    // The first point's pressure is clamped between the configured lower limit and
                    // 1, so a very light touch still starts visibly. InterpolatePressureFactor
                    // applies the same clamp to later points.
                    newStrokeObj.Strokes[0].StylusPoints[0] = new StylusPoint(startStylusPoint.X, startStylusPoint.Y, Math.Min(Math.Max(startStylusPoint.PressureFactor, _pressureFactorLowerLimit), 1));

                    if (pen.CanUsePenPressure)
                    {
                        // 筆圧制御用の描画情報を作成する
                        newStrokeObj.InitDrawStrokeForPenPress(newStrokeObj.DrawingStrokes[0]);
                    }
                }

                newObj = newStrokeObj;
            }
            else if (pen.Tool == DrawingTool.Shape)
            {
                // Lines use the full screen rectangle with no inset for thickness. They start and
                // end at the same point, so the object exists before any movement.
                if (pen.ShapeType == ShapeType.Line)
                {
                    var shapeAttr = (LineDrawingAttribute)(object)pen.DrawingAttribute;
                    double thickness = shapeAttr.IsHighlighter ? shapeAttr.Thickness2 : shapeAttr.Thickness;

                    // 図形の補正値を求めておく
                    // (図形の左/上が入りすぎるため、計算時に補わなくても済むように始点を引き上げておく)
                    startPos = DrawingInfo.GetRevisedStylusPoint(startPos, backBufScaledRect); 

                    newObj = new LineDrawingObjectViewModel
                        {
                            Color = shapeAttr.IsHighlighter ? shapeAttr.Color2 : shapeAttr.Color,
                            Thickness = thickness,
                            StartPosition = startPos.ToPoint(),
                            StartTipStyle = shapeAttr.StartTipStyle,
                            EndTipStyle = shapeAttr.EndTipStyle,
                            IsHighlighter = shapeAttr.IsHighlighter,
                            EndPosition = startPos.ToPoint(),
                        };
                }
                else if (pen.ShapeType == ShapeType.Rectangle)
                {
                    var shapeAttr = (RectangleDrawingAttribute)(object)pen.DrawingAttribute;
                    double thickness = shapeAttr.IsHighlighter ? shapeAttr.Thickness2 : shapeAttr.Thickness;

                    // 図形の補正値を求めておく
                    // (図形の左/上が入りすぎるため、計算時に補わなくても済むように始点を引き上げておく)
                    backBufScaledRect.Inflate(-(float)(thickness / 2), -(float)(thickness / 2));
                    // Rectangles, ellipses and triangles inset the bounds by half the line
                    // thickness, so their outline stays on screen.
                    startPos = DrawingInfo.GetRevisedStylusPoint(startPos, backBufScaledRect);
                    // IsLineMode starts true. While the pen drags, GetRectEndPosition keeps the
                    // shape flat until the pen has moved far enough in both directions.
                    newObj = new RectangleDrawingObjectViewModel
                    {
                        Color = shapeAttr.IsHighlighter ? shapeAttr.Color2 : shapeAttr.Color,
                        Thickness = thickness,
                        IsHighlighter = shapeAttr.IsHighlighter,
                        DrawStartPosition = startPos.ToPoint(),
                        DrawEndPosition = startPos.ToPoint(),
                        Bounds = new Rect(startPos.ToPoint(), startPos.ToPoint()),
                        IsLineMode = true,
                    };
                }
                else if (pen.ShapeType == ShapeType.Ellipse)
                {
                    var shapeAttr = (EllipseDrawingAttribute)(object)pen.DrawingAttribute;
                    double thickness = shapeAttr.IsHighlighter ? shapeAttr.Thickness2 : shapeAttr.Thickness;

                    // 図形の補正値を求めておく
                    // (図形の左/上が入りすぎるため、計算時に補わなくても済むように始点を引き上げておく)
                    backBufScaledRect.Inflate(-(float)(thickness / 2), -(float)(thickness / 2));
                    startPos = DrawingInfo.GetRevisedStylusPoint(startPos, backBufScaledRect);
                    newObj = new EllipseDrawingObjectViewModel
                    {
                        Color = shapeAttr.IsHighlighter ? shapeAttr.Color2 : shapeAttr.Color,
                        Thickness = thickness,
                        IsHighlighter = shapeAttr.IsHighlighter,
                        DrawStartPosition = startPos.ToPoint(),
                        DrawEndPosition = startPos.ToPoint(),
                        Bounds = new Rect(startPos.ToPoint(), startPos.ToPoint()),
                        IsLineMode = true
                    };
                }
                else if (pen.ShapeType == ShapeType.Triangle)
                {
                    var shapeAttr = (TriangleDrawingAttribute)(object)pen.DrawingAttribute;
                    double thickness = shapeAttr.IsHighlighter ? shapeAttr.Thickness2 : shapeAttr.Thickness;

                    // 図形の補正値を求めておく
                    // (図形の左/上が入りすぎるため、計算時に補わなくても済むように始点を引き上げておく)
                    backBufScaledRect.Inflate(-(float)(thickness / 2), -(float)(thickness / 2));
                    startPos = DrawingInfo.GetRevisedStylusPoint(startPos, backBufScaledRect);
                    newObj = new TriangleDrawingObjectViewModel
                    {
                        Color = shapeAttr.IsHighlighter ? shapeAttr.Color2 : shapeAttr.Color,
                        Thickness = shapeAttr.IsHighlighter ? shapeAttr.Thickness2 : shapeAttr.Thickness,
                        IsHighlighter = shapeAttr.IsHighlighter,
                        DrawStartPosition = startPos.ToPoint(),
                        DrawEndPosition = startPos.ToPoint(),
                        Bounds = new Rect(startPos.ToPoint(), startPos.ToPoint()),
                        IsLineMode = true
                    };
                }
                else if (pen.ShapeType == ShapeType.OvalCallout)
                {
                    // Callouts and right triangles keep the start point unclamped and the
                    // full-screen bounds; DrawingInfo still clamps their later points.
                    var shapeAttr = (OvalCalloutDrawingAttribute)(object)pen.DrawingAttribute;
                    newObj = new OvalCalloutDrawingObjectViewModel
                    {
                        Color = shapeAttr.IsHighlighter ? shapeAttr.Color2 : shapeAttr.Color,
                        Thickness = shapeAttr.IsHighlighter ? shapeAttr.Thickness2 : shapeAttr.Thickness,
                        IsHighlighter = shapeAttr.IsHighlighter,
                        DrawStartPosition = startPos.ToPoint(),
                        DrawEndPosition = startPos.ToPoint(),
                        Bounds = new Rect(startPos.ToPoint(), startPos.ToPoint()),
                        IsLineMode = true
                    };
                }
                else if (pen.ShapeType == ShapeType.RightTriangle)
                {
                    var shapeAttr = (RightTriangleDrawingAttribute)(object)pen.DrawingAttribute;
                    newObj = new RightTriangleDrawingObjectViewModel
                    {
                        Color = shapeAttr.IsHighlighter ? shapeAttr.Color2 : shapeAttr.Color,
                        Thickness = shapeAttr.IsHighlighter ? shapeAttr.Thickness2 : shapeAttr.Thickness,
                        IsHighlighter = shapeAttr.IsHighlighter,
                        DrawStartPosition = startPos.ToPoint(),
                        DrawEndPosition = startPos.ToPoint(),
                        Bounds = new Rect(startPos.ToPoint(), startPos.ToPoint()),
                        IsLineMode = true
                    };
                }
                // The touch-eraser check compares against this start time.
                if (newObj is ShapeDrawingObjectViewModel)
                    ((ShapeDrawingObjectViewModel)newObj).DrawStartTime = startTime;
            }

            if (newObj != null)
            {
                // フェードを設定
                newObj.DrawingObject.PenID = pen.Id;
                newObj.IsFade = pen.DrawingAttribute.IsFade;
                newObj.AlphaValueForFade = pen.DrawingAttribute.IsHighlighter ? 160 /*ハイライトの半透明の値*/ : 255 /*不透明の値*/;

                // Add would throw for a pen that already has an object, but StartDrawing has
                // already returned false in that case.
                _drawingObjDict.Add(pen.Id, newObj);
                lock (_drawInfoDict)
                {
                    _drawInfoDict.Remove(pen.Id); // 種類違いで同じIDは使いまわすので消しておく必要がある
                    // The DrawingInfo starts with the clamped start point already queued. The draw
                    // thread's first pass for a stroke therefore appends that point again after
                    // the copy already in the stroke, and for a shape it sets the end to the
                    // start.
                    _drawInfoDict.Add(pen.Id, new DrawingInfo(backBufScaledRect, startPos));
                }
                
                return true;
            }
            return false;
        }

        /// <summary>
        /// Touch-up path: finishes the pen's object and routes it for reporting. A line-mode shape
        /// that has collapsed is turned into a line and then finished without the release point. On
        /// Windows 7 or later, pen-pressure strokes with at least five points go to the pressure
        /// batch; anything else is reported at once. On older systems everything waits in the XP
        /// list.
        /// </summary>
        private void EndDrawing(PenInfo pen, StylusPoint? endPos, int endTime)
        {
            DrawingObjectViewModel drawObj = GetDrawingObject(pen.Id);
            // Nothing to do if StartDrawing never succeeded for this pen.
            if (drawObj == null)
                return;
            DrawingAttribute drawAttr = pen.DrawingAttribute;
            if (ReplaceLineDrawingObject(ref drawObj, ref drawAttr))
                endPos = null;

            bool result = EndDrawing(
                drawObj, pen.Id,
                drawAttr, endPos,
                endTime);
            if (drawObj.Type == DrawingObjectType.Stroke)
            {
                if (((StrokeDrawingObjectViewModel)drawObj).Strokes.Count == 0)
                    result = false;
            }
            if (result)
            {
                if (Environment.OSVersion.IsWindows7orLater())
                {
                    // 点の少ないストロークかを判定する
                    var shape = drawObj as StrokeDrawingObjectViewModel;
                    var isSmall = false;
                    // Fewer than five points counts as small, for example a tap. Such strokes are
                    // reported immediately even when pressure is on.
                    if (shape != null && shape.Strokes.Count > 0 && shape.Strokes[0].StylusPoints.Count < 5)
                        isSmall = true;

                    // 筆圧制御用のリストがあれば、そちらにだけ登録する
                    if (_pressureDrawingList != null && shape != null && shape.UsePenPressure && !isSmall)
                    {
                        // 筆圧制御用のリストに登録する
                        lock (_pressureDrawingList)
                        {
                            _pressureDrawingList.Add(drawObj);
                        }
                    }
                    else
                    {
                        // 描画完了イベントを発生させる
                        RaiseDrawingCompletedEvent(drawObj);
                    }
                }
                else
                {
                    lock (_winXPDrawList)
                    {
                        _winXPDrawList.Add(drawObj);
                    }
                }
            }
        }

        /// <summary>
        /// 指定したオブジェクトの描画の終了、補正処理、完成扱いにする処理
        /// </summary>
        /// <param name="drawObj">描画オブジェクト</param>
        /// <param name="penId">ペンID</param>
        /// <param name="drawAttr">描画オブジェクトの属性</param>
        /// <param name="endPos">描画終了位置</param>
        /// <param name="endTime">描画終了ミリ秒</param>
        /// <returns>描画オブジェクトが完成した場合はtrue</returns>
        private bool EndDrawing(DrawingObjectViewModel drawObj, PenID penId, DrawingAttribute drawAttr, StylusPoint? endPos, int endTime)
        {
            // 最小の大きさ
            const float MIN_OBJECT_SIZE = 40;

            // Finishing step shared by touch-up and forced completion. It returns false, leaving
            // both dictionaries unchanged, when the pen has no DrawingInfo or a stroke ends with
            // one point or fewer. On success the finished object moves from _drawingObjDict to
            // _drawedObjs and the DrawingInfo is removed. At a scale other than 1, the object kept
            // on the overlay is built from a Clone, while the passed object is shifted by
            // DrawOffset.
            PenInfo pen = Pens[penId];
            var newObj = drawObj;
            drawObj.DrawEndTime = endTime;
            DrawingInfo drawInfo;
            if (_drawInfoDict.TryGetValue(penId, out drawInfo) == false)
                return false;

            if (drawObj.Type == DrawingObjectType.Stroke)
            {
                var strokeObj = (StrokeDrawingObjectViewModel)drawObj;
                var stroke = strokeObj.Strokes[0];
                var drawStroke = strokeObj.DrawingStrokes[0];

                if (endPos != null)
                {
                    // The release point is clamped with the same bounds as the queued points.
                    endPos = drawInfo.GetRevisedStylusPoint(endPos.Value);

                    // 最終的な描画の終了位置が一つ前の点と同じ場合は追加しない
                    var isAddEndPos = true;
                    if (stroke.StylusPoints.Count > 1)
                    {
                        var lastPos = stroke.StylusPoints[stroke.StylusPoints.Count - 1];
                        // The release point is dropped when it has no pressure or falls on the
                        // same whole pixel as the last point. This check runs only once the stroke
                        // has more than one point.
                        if (endPos.Value.PressureFactor <= 0
                            || ((int)lastPos.X == (int)endPos.Value.X && (int)lastPos.Y == (int)endPos.Value.Y))
                            isAddEndPos = false;
                    }
                    if (isAddEndPos)
                    {
                        var strokeAttr = drawAttr as StrokeDrawingAttribute;
                        // With pen pressure, the end point goes through InterpolatePressureFactor,
                        // which may first add intermediate points so the pressure does not jump at
                        // the tip.
                        if (strokeAttr != null && strokeAttr.UsePenPressure)
                        {
                            var currentPoints = strokeObj.Strokes[0].StylusPoints;
                            var currentDrawingPoints = strokeObj.DrawingStrokes[0].DrawingPoints;
                            var newStylusPoints = new StylusPointCollection { endPos.Value };
                            // 筆圧制御が有効な場合は途切れを無くす
                            InterpolatePressureFactor(currentPoints, currentDrawingPoints, newStylusPoints);
                        }
                        else
                        {
                            // 最終的な描画終了位置を追加する
                            stroke.StylusPoints.Add(endPos.Value);
                        }
                    }
                }

                // A stroke that still has one point or none is abandoned here, and the caller
                // treats it as failed.
                if (stroke.StylusPoints.Count <= 1)
                {
                    // 描く点が1つ以下であれば中止する
                    return false;
                }

                // newObj is built from a Clone of the drawing object taken at this point, before
                // the offset and smoothing below are applied to strokeObj. newObj is what goes
                // into _drawedObjs, while strokeObj becomes its OriginalObject.
                if (DrawingScale != 1)
                {
                    // 拡大/縮小率が1以外の場合は元のストロークを複製しておく
                    newObj = new StrokeDrawingObjectViewModel((IStrokeDrawingObject)drawObj.DrawingObject.Clone());

                    // 座標に描画オフセットを反映する
                    for (int i = 0; i < stroke.StylusPoints.Count; i++)
                    {
                        var sp = stroke.StylusPoints[i];
                        // The offset is divided by the scale and rounded to whole units, and
                        // pressure is kept. For example, offset (200, 100) at scale 2 adds (100,
                        // 50) to every point.
                        stroke.StylusPoints[i] = new StylusPoint(sp.X + (int)Math.Round(DrawOffset.X / DrawingScale), sp.Y + (int)Math.Round(DrawOffset.Y / DrawingScale),
                            sp.PressureFactor);
                    }
                }

                var strokeAttributes = (StrokeDrawingAttribute)drawAttr;

                // スムージング
                if (pen.CanUsePenPressure == false && strokeAttributes.IsSmoothing // 筆圧制御が使えない環境でスムージング有効
                    || pen.CanUsePenPressure && strokeAttributes.UsePenPressure == false && strokeAttributes.IsSmoothing // 筆圧を使わない場合でスムージング有効
                    || pen.CanUsePenPressure && strokeAttributes.UsePenPressure && strokeAttributes.IsPressureFactorSmoothing
                    || pen.CanUsePenPressure && strokeAttributes.UsePenPressure && DrawingScale >= SmoothingEnabledRateForZoom)
                {
                    // Smoothing runs in four cases: no pressure support with smoothing on;
                    // pressure supported but unused with smoothing on; pressure used with pressure
                    // smoothing on; or pressure used while DrawingScale is at least
                    // SmoothingEnabledRateForZoom, whatever the flags. The smoothed points become
                    // a new CustomStroke that keeps the attributes, dash style and tip styles.
                    var strokeObj2 = new CustomStroke(SmoothingStylusPoint(stroke.StylusPoints))
                        {
                            DrawingAttributes = stroke.DrawingAttributes,
                            DashStyle = ((CustomStroke)stroke).DashStyle,
                            StartTipStyle = ((CustomStroke)stroke).StartTipStyle,
                            EndTipStyle = ((CustomStroke)stroke).EndTipStyle,
                        };
                    // For a pressure stroke, the thinned points are passed through
                    // InterpolatePressureFactor again into empty collections, so any pressure jump
                    // created by dropping points is split again.
                    if (strokeObj.UsePenPressure)
                    {
                        var newStylusPoints = new StylusPointCollection();
                        var newDrawingPoints = new DrawingPointCollection();
                        InterpolatePressureFactor(newStylusPoints, newDrawingPoints, strokeObj2.StylusPoints);
                        strokeObj2 = new CustomStroke(newStylusPoints)
                            {
                                DrawingAttributes = stroke.DrawingAttributes,
                                DashStyle = ((CustomStroke)stroke).DashStyle,
                                StartTipStyle = ((CustomStroke)stroke).StartTipStyle,
                                EndTipStyle = ((CustomStroke)stroke).EndTipStyle,
                            };
                    }

                    // 開始時間の復元
                    var startTime = stroke.GetStartTime();
                    // A negative start time is treated as unset and is not copied.
                    if (startTime >= 0)
                        strokeObj2.SetStartTime(startTime);

                    // 描画ストロークを登録する
                    stroke = strokeObj2;
                    // The stroke list now holds only the replacement stroke; the rest of this
                    // method works on it through stroke.
                    strokeObj.Strokes.Clear();
                    strokeObj.Strokes.Add(stroke);

                    strokeObj.IsSmoothing = true;
                }

                // 最終点の終了時間を設定する
                stroke.SetEndTime(endTime);

                // ハイライトの場合は、重複した端点を取り除く
                if (strokeObj.IsHighlighter && stroke.StylusPoints.Count >= 3)
                {
                    // ストロークの頭のかぶっている座標を消しておく
                    var first = stroke.StylusPoints[0];
                    var second = stroke.StylusPoints[1];
                    // Leading duplicates are removed while at least three points remain, so the
                    // stroke always keeps at least two. Points are compared with StylusPoint
                    // equality.
                    while (stroke.StylusPoints.Count >= 3 && first == second)
                    {
                        stroke.StylusPoints.RemoveAt(0);
                        first = stroke.StylusPoints[0];
                        second = stroke.StylusPoints[1];
                    }

                    // ストロークのお尻のかぶっている座標を消しておく
                    for (var i = stroke.StylusPoints.Count - 1; i >= 2; --i)
                    {
                        // Trailing duplicates are removed from the end. The loop stops at the
                        // first pair that differs and never goes below index 2.
                        var last = stroke.StylusPoints[i];
                        var prev = stroke.StylusPoints[i - 1];

                        if (last != prev)
                            break;

                        stroke.StylusPoints.RemoveAt(i);
                    }
                }

                // 描画座標リストをStroke向けに作り直す
                drawStroke.DrawingPoints.Clear();
                // DrawingPoints is rebuilt from the final stylus points, so the overlay draws
                // exactly the points that are reported.
                foreach (var sp in stroke.StylusPoints)
                {
                    drawStroke.DrawingPoints.Add(sp.ToDrawingPoint());
                }

                // 描画用のパスを事前に作成しておく
                var gp = new GraphicsPath();
                // AddCurve builds a cardinal spline through the points. Its bounds, measured with
                // the stroke's pen, include the line width.
                gp.AddCurve(drawStroke.DrawingPoints.ToArray());

                // 座標だけだと幅の分がないので、描画用のパスから四隅を求めて範囲を作る
                RectangleF gpRect = GetPathBounds(gp, DrawingObjectDrawer.CreateStrokeDrawPen(strokeObj));

                // An all-zero rectangle is taken to mean the path has no extent. With two or more
                // points the last one is dropped, and a point one unit right of the first is added
                // so the widened outline below has a size.
                if (gpRect.X == 0 && gpRect.Y == 0 && gpRect.Height == 0 && gpRect.Width == 0)
                {
                    // 範囲がない場合は座標をずらした線を足して図形描画でストロークの広さが戻るようにする
                    if (drawStroke.DrawingPoints.Count >= 2)
                    {
                        stroke.StylusPoints.RemoveAt(stroke.StylusPoints.Count - 1);
                        drawStroke.DrawingPoints.RemoveAt(drawStroke.DrawingPoints.Count - 1);
                    }
                    var newStrokePos = new StylusPoint(drawStroke.DrawingPoints[0].X + 1, drawStroke.DrawingPoints[0].Y);
                    stroke.StylusPoints.Add(newStrokePos);
                    drawStroke.DrawingPoints.Add(new System.Drawing.Point((int)newStrokePos.X, (int)newStrokePos.Y));
                    gp.AddCurve(drawStroke.DrawingPoints.ToArray());
                }

                // 事前に描画用のパスを広がりを反映したものに置き換えておく
                var strokePen = DrawingObjectDrawer.CreateStrokeDrawPen(strokeObj);
                try
                {
                    // Widen turns the curve into its stroked outline, so GetBounds below covers
                    // the full ink width. The pen is disposed even if Widen throws.
                    gp.Widen(strokePen);
                }
                finally
                {
                    if (strokePen != null)
                    {
                        ((IDisposable)strokePen).Dispose();
                    }
                }
                gpRect = gp.GetBounds();

                // 最小の大きさを補正する
                if (gpRect.Width < MIN_OBJECT_SIZE)
                {
                    // Bounds narrower or shorter than MIN_OBJECT_SIZE (40) are grown to 40 around
                    // the same centre. For example, a width of 10 moves X left by 15.
                    gpRect.X -= (MIN_OBJECT_SIZE - gpRect.Width) / 2;
                    gpRect.Width = MIN_OBJECT_SIZE;
                }

                if (gpRect.Height < MIN_OBJECT_SIZE)
                {
                    gpRect.Y -= (MIN_OBJECT_SIZE - gpRect.Height) / 2;
                    gpRect.Height = MIN_OBJECT_SIZE;
                }

                // 余白部分も含めて四隅を求める
                strokeObj.OriginalBounds = gpRect.ToRect();
                // OriginalBounds and Bounds start out equal.
                strokeObj.Bounds = strokeObj.OriginalBounds;

                // The pressure drawing data is rebuilt from the final points, replacing what live
                // drawing had built.
                if (strokeObj.UsePenPressure)
                {
                    // 描画完了用に筆圧制御用の描画情報を作り直す
                    strokeObj.InitDrawStrokeForPenPress(strokeObj.DrawingStrokes[0]);
                    strokeObj.CreateDrawStrokeForPenPress(strokeObj.DrawingStrokes[0], stroke.StylusPoints);
                }
                
                // 削除イレーザタグ用に図形の描画開始/終了時間を開始/終了時間に登録する
                strokeObj.StartTime = stroke.GetStartTime();
                strokeObj.EndTime = stroke.GetEndTime();

                // 最終的に完成したストロークを登録する
                ((StrokeDrawingObjectViewModel)newObj).OriginalObject = (StrokeDrawingObjectViewModel)drawObj;
            }
            else if (drawObj.Type == DrawingObjectType.Shape)
            {
                // Each shape branch does three things: it fixes the end point from the release
                // point if one was given, shifts both corners into document coordinates when
                // scaled, and stores the bounds spanned by the two points.
                var shapeObj = ((ShapeDrawingObjectViewModel)drawObj);

                if (shapeObj.ShapeType == ShapeType.Line)
                {
                    // 直線の始点/終点を決める
                    var lineObj = (LineDrawingObjectViewModel)shapeObj;
                    var lineAttributes = (LineDrawingAttribute)drawAttr;
                    if (endPos != null)
                    {
                        endPos = drawInfo.GetRevisedStylusPoint(endPos.Value);
                        
                        // Snaps to steps of the pen's FixedAngle; 0 leaves the end point where it
                        // was released.
                        lineObj.EndPosition = GetLineEndPosition(lineObj.StartPosition,
                                                                 endPos.Value.ToPoint(), lineAttributes.FixedAngle);
                    }

                    // Unlike strokes, line coordinates are shifted by the unrounded offset divided
                    // by the scale.
                    if (DrawingScale != 1)
                    {
                        // 拡大/縮小率が1以外の場合は元の図形を複製しておく
                        newObj = new LineDrawingObjectViewModel((ILineDrawingObject)drawObj.DrawingObject.Clone());
                        // 座標に描画オフセットを反映する
                        lineObj.StartPosition = new Point(
                            lineObj.StartPosition.X + DrawOffset.X / DrawingScale,
                            lineObj.StartPosition.Y + DrawOffset.Y / DrawingScale);
                        lineObj.EndPosition = new Point(
                            lineObj.EndPosition.X + DrawOffset.X / DrawingScale,
                            lineObj.EndPosition.Y + DrawOffset.Y / DrawingScale);
                    }
                    // 範囲に収める (イレーザで強制終了してリリースが発生しなかった場合)
                    lineObj.StartPosition = new Point(Math.Max(Math.Min(lineObj.StartPosition.X, _backBuffer.Size.Width), 0),
                                                             Math.Max(Math.Min(lineObj.StartPosition.Y, _backBuffer.Size.Height), 0));
                    // Both ends are clamped to the back-buffer size. For example, an end at (−5,
                    // 2000) on a 1920×1080 buffer becomes (0, 1080).
                    lineObj.EndPosition = new Point(Math.Max(Math.Min(lineObj.EndPosition.X, _backBuffer.Size.Width), 0),
                                                           Math.Max(Math.Min(lineObj.EndPosition.Y, _backBuffer.Size.Height), 0));
                    // 線の描画範囲を求める
                    var gp = new GraphicsPath();
                    gp.AddLine(lineObj.StartPosition.ToDrawingPoint(),
                               lineObj.EndPosition.ToDrawingPoint());
                    // Bounds are measured with the line pen, so thickness and tips are included.
                    RectangleF gpRect = GetPathBounds(gp, DrawingObjectDrawer.CreateLineDrawPen(lineObj));
                    // A zero-length line gets its end moved one unit right of the start, so the
                    // bounds have a size.
                    if (gpRect.X == 0 && gpRect.Y == 0 && gpRect.Height == 0 && gpRect.Width == 0)
                    {
                        // 範囲がない場合は座標をずらした線を足して図形描画で線の広さが戻るようにする
                        lineObj.EndPosition = new Point(lineObj.StartPosition.X + 1,
                                                               lineObj.StartPosition.Y);
                        gp.AddLine(lineObj.StartPosition.ToDrawingPoint(),
                                   lineObj.EndPosition.ToDrawingPoint());
                        gpRect = GetPathBounds(gp, DrawingObjectDrawer.CreateLineDrawPen(lineObj));
                    }
                    lineObj.OriginalBounds = gpRect.ToRect();
                    lineObj.Bounds = lineObj.OriginalBounds;
                }
                else if (shapeObj.ShapeType == ShapeType.Rectangle)
                {
                    // 四角形の始点/終点を決める
                    var rect = (RectangleDrawingObjectViewModel)shapeObj;
                    var rectAttr = (RectangleDrawingAttribute)drawAttr;
                    if (endPos != null)
                    {
                        endPos = drawInfo.GetRevisedStylusPoint(endPos.Value);
                        // The release point goes through the same line-mode thresholds as during
                        // the drag, compared against the last drawn end.
                        rect.DrawEndPosition = GetRectEndPosition(rect.DrawStartPosition, rect.DrawEndPosition,
                                                                  endPos.Value.ToPoint(), rectAttr.IsFixedAspectRatio, rect.IsLineMode);
                    }
                    if (DrawingScale != 1)
                    {
                        // 拡大/縮小率が1以外の場合は元の図形を複製しておく
                        newObj = new RectangleDrawingObjectViewModel((IRectangleDrawingObject)drawObj.DrawingObject.Clone());
                        // 座標に描画オフセットを反映する
                        rect.DrawStartPosition = new Point(
                            rect.DrawStartPosition.X + DrawOffset.X / DrawingScale,
                            rect.DrawStartPosition.Y + DrawOffset.Y / DrawingScale);
                        rect.DrawEndPosition = new Point(
                            rect.DrawEndPosition.X + DrawOffset.X / DrawingScale,
                            rect.DrawEndPosition.Y + DrawOffset.Y / DrawingScale);
                    }
                    // A Rect built from two points is normalised, so dragging up or left still
                    // gives a positive size.
                    var rectBounds = new Rect(rect.DrawStartPosition, rect.DrawEndPosition);
                    rect.OriginalBounds = rectBounds;
                    rect.Bounds = rect.OriginalBounds;
                }
                else if (shapeObj.ShapeType == ShapeType.Ellipse)
                {
                    // 楕円の始点/終点を決める
                    var ellipse = (EllipseDrawingObjectViewModel)shapeObj;
                    var ellipseAttr = (EllipseDrawingAttribute)drawAttr;
                    if (endPos != null)
                    {
                        endPos = drawInfo.GetRevisedStylusPoint(endPos.Value);
                        ellipse.DrawEndPosition = GetEllipseEndPosition(ellipse.DrawStartPosition, ellipse.DrawEndPosition,
                                                                        endPos.Value.ToPoint(), ellipseAttr.IsFixedAspectRatio, ellipse.IsLineMode);
                    }
                    if (DrawingScale != 1)
                    {
                        // 拡大/縮小率が1以外の場合は元の図形を複製しておく
                        newObj = new EllipseDrawingObjectViewModel((IEllipseDrawingObject)drawObj.DrawingObject.Clone());
                        // 座標に描画オフセットを反映する
                        ellipse.DrawStartPosition = new Point(
                            ellipse.DrawStartPosition.X + DrawOffset.X / DrawingScale,
                            ellipse.DrawStartPosition.Y + DrawOffset.Y / DrawingScale);
                        ellipse.DrawEndPosition = new Point(
                            ellipse.DrawEndPosition.X + DrawOffset.X / DrawingScale,
                            ellipse.DrawEndPosition.Y + DrawOffset.Y / DrawingScale);
                    }
                    var ellipseBounds = new Rect(ellipse.DrawStartPosition, ellipse.DrawEndPosition);
                    ellipse.OriginalBounds = ellipseBounds;
                    ellipse.Bounds = ellipse.OriginalBounds;
                }
                else if (shapeObj.ShapeType == ShapeType.Triangle)
                {
                    // 三角形の始点/終点を決める
                    var triangle = (TriangleDrawingObjectViewModel)shapeObj;
                    var triangleAttr = (TriangleDrawingAttribute)drawAttr;
                    if (endPos != null)
                    {
                        endPos = drawInfo.GetRevisedStylusPoint(endPos.Value);
                        // Triangles are finished with the ellipse rule, whose thresholds and
                        // snapping are the same as the triangle rule used while dragging.
                        triangle.DrawEndPosition = GetEllipseEndPosition(triangle.DrawStartPosition, triangle.DrawEndPosition,
                                                                         endPos.Value.ToPoint(), triangleAttr.IsFixedAspectRatio, triangle.IsLineMode);
                    }
                    if (DrawingScale != 1)
                    {
                        // 拡大/縮小率が1以外の場合は元の図形を複製しておく
                        newObj = new TriangleDrawingObjectViewModel((ITriangleDrawingObject)drawObj.DrawingObject.Clone());
                        // 座標に描画オフセットを反映する
                        triangle.DrawStartPosition = new Point(
                            triangle.DrawStartPosition.X + DrawOffset.X / DrawingScale,
                            triangle.DrawStartPosition.Y + DrawOffset.Y / DrawingScale);
                        triangle.DrawEndPosition = new Point(
                            triangle.DrawEndPosition.X + DrawOffset.X / DrawingScale,
                            triangle.DrawEndPosition.Y + DrawOffset.Y / DrawingScale);
                    }
                    var triangleBounds = new Rect(triangle.DrawStartPosition, triangle.DrawEndPosition);
                    triangle.OriginalBounds = triangleBounds;
                    triangle.Bounds = triangle.OriginalBounds;
                }
                else if (shapeObj.ShapeType == ShapeType.OvalCallout)
                {
                    // 楕円吹き出しの始点/終点を決める
                    var ovalCallout = (OvalCalloutDrawingObjectViewModel)shapeObj;
                    var ovalCalloutAttr = (OvalCalloutDrawingAttribute)drawAttr;
                    if (endPos != null)
                    {
                        endPos = drawInfo.GetRevisedStylusPoint(endPos.Value);
                        ovalCallout.DrawEndPosition = GetEllipseEndPosition(ovalCallout.DrawStartPosition, ovalCallout.DrawEndPosition,
                                                                            endPos.Value.ToPoint(), ovalCalloutAttr.IsFixedAspectRatio, ovalCallout.IsLineMode);
                    }
                    if (DrawingScale != 1)
                    {
                        // 拡大/縮小率が1以外の場合は元の図形を複製しておく
                        newObj = new OvalCalloutDrawingObjectViewModel((IOvalCalloutDrawingObject)drawObj.DrawingObject.Clone());
                        // 座標に描画オフセットを反映する
                        ovalCallout.DrawStartPosition = new Point(
                            ovalCallout.DrawStartPosition.X + DrawOffset.X / DrawingScale,
                            ovalCallout.DrawStartPosition.Y + DrawOffset.Y / DrawingScale);
                        ovalCallout.DrawEndPosition = new Point(
                            ovalCallout.DrawEndPosition.X + DrawOffset.X / DrawingScale,
                            ovalCallout.DrawEndPosition.Y + DrawOffset.Y / DrawingScale);
                    }
                    var ovalCalloutBounds = new Rect(ovalCallout.DrawStartPosition, ovalCallout.DrawEndPosition);
                    // Callouts and right triangles are grown to at least 40 around their centre,
                    // as strokes are; the other shapes keep their exact size.
                    if (ovalCalloutBounds.Width < MIN_OBJECT_SIZE)
                    {
                        ovalCalloutBounds.X -= (MIN_OBJECT_SIZE - ovalCalloutBounds.Width) / 2;
                        ovalCalloutBounds.Width = MIN_OBJECT_SIZE;
                    }
                    if (ovalCalloutBounds.Height < MIN_OBJECT_SIZE)
                    {
                        ovalCalloutBounds.Y -= (MIN_OBJECT_SIZE - ovalCalloutBounds.Height) / 2;
                        ovalCalloutBounds.Height = MIN_OBJECT_SIZE;
                    }
                    ovalCallout.OriginalBounds = ovalCalloutBounds;
                    ovalCallout.Bounds = ovalCallout.OriginalBounds;
                }
                else if (shapeObj.ShapeType == ShapeType.RightTriangle)
                {
                    // 直角三角形の始点/終点を決める
                    var rightTriangle = (RightTriangleDrawingObjectViewModel)shapeObj;
                    var rightTriangleAttr = (RightTriangleDrawingAttribute)drawAttr;
                    if (endPos != null)
                    {
                        endPos = drawInfo.GetRevisedStylusPoint(endPos.Value);
                        rightTriangle.DrawEndPosition = GetEllipseEndPosition(rightTriangle.DrawStartPosition, rightTriangle.DrawEndPosition,
                                                                              endPos.Value.ToPoint(), rightTriangleAttr.IsFixedAspectRatio, rightTriangle.IsLineMode);
                    }
                    if (DrawingScale != 1)
                    {
                        // 拡大/縮小率が1以外の場合は元の図形を複製しておく
                        newObj = new RightTriangleDrawingObjectViewModel((IRightTriangleDrawingObject)drawObj.DrawingObject.Clone());
                        // 座標に描画オフセットを反映する
                        rightTriangle.DrawStartPosition = new Point(
                            rightTriangle.DrawStartPosition.X + DrawOffset.X / DrawingScale,
                            rightTriangle.DrawStartPosition.Y + DrawOffset.Y / DrawingScale);
                        rightTriangle.DrawEndPosition = new Point(
                            rightTriangle.DrawEndPosition.X + DrawOffset.X / DrawingScale,
                            rightTriangle.DrawEndPosition.Y + DrawOffset.Y / DrawingScale);
                    }
                    var rightTriangleBounds = new Rect(rightTriangle.DrawStartPosition, rightTriangle.DrawEndPosition);
                    if (rightTriangleBounds.Width < MIN_OBJECT_SIZE)
                    {
                        rightTriangleBounds.X -= (MIN_OBJECT_SIZE - rightTriangleBounds.Width) / 2;
                        rightTriangleBounds.Width = MIN_OBJECT_SIZE;
                    }
                    if (rightTriangleBounds.Height < MIN_OBJECT_SIZE)
                    {
                        rightTriangleBounds.Y -= (MIN_OBJECT_SIZE - rightTriangleBounds.Height) / 2;
                        rightTriangleBounds.Height = MIN_OBJECT_SIZE;
                    }
                    rightTriangle.OriginalBounds = rightTriangleBounds;
                    rightTriangle.Bounds = rightTriangle.OriginalBounds;
                }
            }
            // The fade alpha is copied, so a scaled clone renders with the same transparency.
            newObj.AlphaValueForFade = drawObj.AlphaValueForFade;
            // The object leaves _drawingObjDict only here, on success.
            _drawingObjDict.Remove(penId);
            _drawedObjs.Add(newObj);
            lock (_drawInfoDict)
            {
                _drawInfoDict.Remove(penId);
            }
            return true;
        }

        /// <summary>
        /// Queues a clamped point for the pen and wakes the draw thread. It always returns true, so
        /// every move of a drawing pen is claimed even when the pen has no DrawingInfo.
        /// </summary>
        private bool DoDrawing(PenInfo pen, StylusPoint sp, int time)
        {
            lock (_drawInfoDict)
            {
                DrawingInfo drawInfo;
                if (_drawInfoDict.TryGetValue(pen.Id, out drawInfo))
                {
                    drawInfo.AddStylusPoint(sp);
                    drawInfo.IsAddStylusPoint = true;
                }
            }

            _drawEvent.Set();
            return true;
        }

        // 描画中の入力情報
        private class DrawingInfo
        {
            /// <summary>
            /// Clamping rectangle fixed when drawing starts; every queued point and the release
            /// point are forced inside it.
            /// </summary>
            public readonly RectangleF Bounds;
            /// <summary>
            /// Points waiting for the draw thread. The list is cleared after each pass, so it holds
            /// only what arrived since the last update.
            /// </summary>
            public readonly StylusPointCollection StylusPoints = new StylusPointCollection();

            public DrawingInfo(RectangleF bounds)
            {
                Bounds = bounds;
            }

            public DrawingInfo(RectangleF bounds, StylusPoint sp)
            {
                Bounds = bounds;
                AddStylusPoint(sp);
            }

            /// <summary>
            /// Clamps the point before queuing it. For example, with X 3 and Right 1916, a point at
            /// X −5 becomes 3 and one at 2000 becomes 1916.
            /// </summary>
            public void AddStylusPoint(StylusPoint sp)
            {
                // 描画範囲内に収める
                sp.X = Math.Min(Math.Max(sp.X, Bounds.X), Bounds.Right);
                sp.Y = Math.Min(Math.Max(sp.Y, Bounds.Y), Bounds.Bottom);
                StylusPoints.Add(sp);
            }

            public StylusPoint GetRevisedStylusPoint(StylusPoint sp)
            {
                return GetRevisedStylusPoint(sp, Bounds);
            }

            /// <summary>
            /// Static form of the clamp, used by StartDrawing before any DrawingInfo exists.
            /// </summary>
            public static StylusPoint GetRevisedStylusPoint(StylusPoint sp, RectangleF bounds)
            {
                StylusPoint revisedPoint = sp;
                revisedPoint.X = Math.Min(Math.Max(sp.X, bounds.X), bounds.Right);
                revisedPoint.Y = Math.Min(Math.Max(sp.Y, bounds.Y), bounds.Bottom);
                return revisedPoint;
            }

            /// <summary>
            /// スタイラスポイントが追加されたかどうかのフラグ
            /// </summary>
            public bool IsAddStylusPoint { get; set; }
        }
        #endregion

        #region 描画スレッド

        /// <summary>
        /// Runs until _endDrawThread is set. Each time _drawEvent fires, it moves queued points
        /// into the objects under both locks, then renders outside them. Failures in either step
        /// are swallowed, so the loop keeps running.
        /// </summary>
        private void DrawThreadProc()
        {
            while (_endDrawThread == false)
            {
                // The 1 ms timeout limits how long the loop can go without seeing the end flag. A
                // timeout skips the pass entirely.
                if (_drawEvent.WaitOne(1))
                {
                    try
                    {
                        lock (_objRenderLock)
                        {
                            // Lock order is _objRenderLock then _drawInfoDict, the same order used
                            // by StartDrawing, EndDrawing and ForceCompleteDrawingObjects.
                            lock (_drawInfoDict)
                            {
                                // 描くオブジェクトを更新する
                                foreach (var pair in _drawInfoDict)
                                {
                                    DrawingObjectViewModel drawObj = GetDrawingObject(pair.Key);
                                    PenInfo pen = Pens.GetPen(pair.Key);
                                    // An entry whose pen or object is missing keeps its points
                                    // queued until a later pass or until the entry is removed.
                                    if (drawObj != null && pen != null)
                                    {
                                        var attr = pen.DrawingAttribute;
                                        UpdateDrawingObject(drawObj, pair.Value.StylusPoints, attr);
                                        // Cleared after use, so each point is applied only once.
                                        pair.Value.StylusPoints.Clear();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // 描画の失敗では回復できないのでキル対象にしない
                    }

                    try
                    {
                        // Rendering happens after both locks are released. Render takes
                        // _objRenderLock again, then the back-buffer lock, for the whole render.
                        Render(null);
                    }
                    catch (Exception)
                    {
                        // 描画の失敗では回復できないのでキル対象にしない
                    }

                    // 負荷軽減
                    Thread.Sleep(1);
                }
            }
        }

        /// <summary>
        /// Applies one batch of queued points to an object being drawn. Strokes append every point,
        /// thinned first while zoomed, and pressure strokes go through InterpolatePressureFactor.
        /// Shapes use only the newest point as their moving corner.
        /// </summary>
        private void UpdateDrawingObject(DrawingObjectViewModel drawObj, StylusPointCollection points, DrawingAttribute da = null)
        {
            if (drawObj.Type == DrawingObjectType.Stroke)
            {
                var strokeObj = (StrokeDrawingObjectViewModel)drawObj;
                var stroke = strokeObj.Strokes[0];
                var drawStroke = strokeObj.DrawingStrokes[0];

                var strokeAttr = da as StrokeDrawingAttribute;

                // 拡大/縮小率が1以外の場合は近すぎる点を間引く
                StylusPointCollection adjustPoints = null;
                // Thinning applies only to strokes that have a stroke attribute, and only while
                // DrawingScale is not 1.
                if (strokeAttr == null || DrawingScale == 1)
                {
                    adjustPoints = points;
                }
                else
                {
                    adjustPoints = CurtailStylusPoints(strokeObj, points);
                }

                if (strokeObj.UsePenPressure)
                {
                    // 予め筆圧制御用の中間点を指定する
                    var newStylusPoints = new StylusPointCollection();
                    // The interpolated points are appended to the stroke and its drawing points.
                    // They are also collected in newStylusPoints, so only the new segment is added
                    // to the pressure drawing data.
                    InterpolatePressureFactor(stroke.StylusPoints, strokeObj.DrawingStrokes[0].DrawingPoints, adjustPoints, newStylusPoints);

                    // 筆圧制御用の描画情報を作成する
                    strokeObj.CreateDrawStrokeForPenPress(drawStroke, newStylusPoints);

                }
                else
                {
                    // 筆圧制御なしの場合は、そのままに指定する
                    foreach (var sp in adjustPoints)
                    {
                        stroke.StylusPoints.Add(sp);
                        drawStroke.DrawingPoints.Add(sp.ToDrawingPoint());
                    }
                }
            }
            else if (drawObj.Type == DrawingObjectType.Shape && points.Count >= 1)
            {
                var shapeObj = (ShapeDrawingObjectViewModel)drawObj;
                // Only the newest point matters for a shape; earlier points in the batch are
                // ignored.
                StylusPoint sp = points[points.Count - 1];
                if (shapeObj.ShapeType == ShapeType.Line)
                {
                    var obj = (LineDrawingObjectViewModel)shapeObj;
                    // While dragging, lines snap to 15-degree steps whatever the pen's FixedAngle
                    // is; the pen's own setting is applied on release.
                    obj.EndPosition = GetLineEndPosition(obj.StartPosition, sp.ToPoint(), 15);
                }
                else if (shapeObj.ShapeType == ShapeType.Rectangle)
                {
                    var obj = (RectangleDrawingObjectViewModel)shapeObj;
                    obj.DrawEndPosition = GetRectEndPosition(obj.DrawStartPosition, obj.DrawEndPosition, sp.ToPoint(), false, obj.IsLineMode);
                    // Bounds are refreshed on every pass so the overlay and GetUpdateBounds follow
                    // the drag.
                    obj.Bounds = new Rect(obj.DrawStartPosition, obj.DrawEndPosition);
                }
                else if (shapeObj.ShapeType == ShapeType.Ellipse)
                {
                    var obj = (EllipseDrawingObjectViewModel)shapeObj;
                    obj.DrawEndPosition = GetEllipseEndPosition(obj.DrawStartPosition, obj.DrawEndPosition, sp.ToPoint(), false, obj.IsLineMode);
                    obj.Bounds = new Rect(obj.DrawStartPosition, obj.DrawEndPosition);
                }
                else if (shapeObj.ShapeType == ShapeType.Triangle)
                {
                    var obj = (TriangleDrawingObjectViewModel)shapeObj;
                    obj.DrawEndPosition = GetTriangleEndPosition(obj.DrawStartPosition, obj.DrawEndPosition, sp.ToPoint(), false, obj.IsLineMode);
                    obj.Bounds = new Rect(obj.DrawStartPosition, obj.DrawEndPosition);
                }
                else if (shapeObj.ShapeType == ShapeType.OvalCallout)
                {
                    var obj = (OvalCalloutDrawingObjectViewModel)shapeObj;
                    // Callouts and right triangles follow the pen directly, with no line-mode
                    // snapping.
                    obj.DrawEndPosition = GetPathGeometryEndPosition(obj.DrawStartPosition, sp.ToPoint(), false);
                    obj.Bounds = new Rect(obj.DrawStartPosition, obj.DrawEndPosition);
                }
                else if (shapeObj.ShapeType == ShapeType.RightTriangle)
                {
                    var obj = (RightTriangleDrawingObjectViewModel)shapeObj;
                    obj.DrawEndPosition = GetPathGeometryEndPosition(obj.DrawStartPosition, sp.ToPoint(), false);
                    obj.Bounds = new Rect(obj.DrawStartPosition, obj.DrawEndPosition);
                }
            }
        }

        #endregion

        #region 描画を行う

        /// <summary>
        /// The whole render holds _objRenderLock and the back-buffer lock, taken in that order.
        /// </summary>
        private void Render(Graphics g)
        {
            lock (_objRenderLock)
                lock (_backBuffer)
                    RenderInternal(g);
        }

        /// <summary>
        /// Redraws every object, in progress and finished, into the cleared back buffer, works out
        /// the screen area they cover, and copies that area to the layered window. With nothing to
        /// draw, the whole owner-form area is copied, which pushes the cleared buffer and erases
        /// anything left over.
        /// </summary>
        private void RenderInternal(Graphics g)
        {
            var formSize = _drawForm.Size;
            var drawFormRect = new Rectangle(0, 0, formSize.Width, formSize.Height);
            Rectangle? invalidationRect = null;

            using (var gp = Graphics.FromHdc(_backBuffer.DeviceContext))
            {
                // クリア
                gp.Clear(Color.FromArgb(0));
                // Objects are stored in unscaled coordinates and scaled here, undoing the division
                // applied to touch input.
                gp.ScaleTransform(DrawingScale, DrawingScale);

                // 描画オブジェクトの描画
                double maxPenThick = 1;
                lock (_objRenderLock)
                {

                    var drawObjList = new List<DrawingObjectViewModel>();
                    // Objects in progress are drawn before finished ones, so where they overlap
                    // the finished ink is painted on top.
                    drawObjList.AddRange(_drawingObjDict.Values);
                    drawObjList.AddRange(_drawedObjs);
                    foreach (var drawObj in drawObjList)
                    {

                        DrawingObjectDrawer.DrawObject(gp, drawObj);

                        var thickness = 0d;
                        var drawingObject = drawObj.DrawingObject;
                        // Tracks the thickest pen, so the dirty area can be padded enough for it.
                        if (drawingObject.Type == DrawingObjectType.Stroke)
                        {
                            thickness = ((StrokeDrawingObject)drawingObject).Thickness;
                            if (thickness > maxPenThick)
                                maxPenThick = thickness;
                        }
                        else if (drawingObject.Type == DrawingObjectType.Shape)
                        {
                            thickness = ((ShapeDrawingObject)drawingObject).Thickness;
                            if (thickness > maxPenThick)
                                maxPenThick = thickness;
                        }

                        // GetUpdateBounds has already scaled each object's bounds to screen
                        // pixels.
                        var updateBounds = GetUpdateBounds(drawObj);
                        if (invalidationRect == null)
                            invalidationRect = updateBounds;
                        else
                            invalidationRect = Rectangle.Union(invalidationRect.Value, updateBounds);
                    }

                    // The padding is THRESHOLD_ELLIPSE_TO_LINE times the scale times the thickest
                    // pen, for example 20 × 1 × 3 = 60 pixels on each side. The result is then
                    // clipped so X and Y stay at or above 0 and the right and bottom edges do not
                    // pass the owner form.
                    if (invalidationRect != null)
                    {
                        // 線の太さの分だけ更新範囲を広げる
                        var penThick = (int)(THRESHOLD_ELLIPSE_TO_LINE * DrawingScale * maxPenThick);

                        // マイナスになるとExceptionがでるので修正する
                        var ir = (Rectangle)invalidationRect;
                        ir.X = Math.Max(ir.X - penThick, 0);
                        ir.Y = Math.Max(ir.Y - penThick, 0);
                        ir.Width = Math.Min(ir.Width + penThick * 2, formSize.Width - ir.X);
                        ir.Height = Math.Min(ir.Height + penThick * 2, formSize.Height - ir.Y);
                        invalidationRect = ir;
                    }
                }
            }

            // フォームへの描画(描画オブジェクトが無い場合はフォーム全体)
            var updateRect = invalidationRect ?? drawFormRect;
            // With a paint Graphics, its HDC is used and released through the Graphics; otherwise
            // a window DC is fetched and released with ReleaseDC.
            var drawDc = g != null ? g.GetHdc() : PInvokeUtil.GetDC(_hwnd);
            // AC_SRC_ALPHA with a constant alpha of 255 blends each pixel by its own alpha, so the
            // cleared, zero-alpha parts of the back buffer are fully see-through.
            var blendFunc = new PInvokeUtil.BLENDFUNCTION
                {
                    BlendOp = PInvokeUtil.AC_SRC_OVER,
                    BlendFlags = 0,
                    SourceConstantAlpha = 255,
                    AlphaFormat = PInvokeUtil.AC_SRC_ALPHA,
                };

            var location = updateRect.Location;
            var size = updateRect.Size;
            var src = new System.Drawing.Point(location.X, location.Y);
            // The dirty rectangle's location and size are passed, and the same location is used as
            // the source point in the back-buffer DC.
            PInvokeUtil.UpdateLayeredWindow(
                _hwnd, drawDc, ref location, ref size,
                _backBuffer.DeviceContext, ref src,
                0, ref blendFunc,
                PInvokeUtil.ULW_ALPHA);

            if (g != null)
                g.ReleaseHdc(drawDc);
            else
                PInvokeUtil.ReleaseDC(_hwnd, drawDc);
        }

        /// <summary>
        /// Screen-pixel rectangle covered by an object, taken from a path of its geometry scaled by
        /// DrawingScale. Line width is not included, which is why RenderInternal pads the union.
        /// </summary>
        private Rectangle GetUpdateBounds(DrawingObjectViewModel drawObj)
        {
            using (var gp = new GraphicsPath())
            {
                if (drawObj.Type == DrawingObjectType.Stroke)
                {
                    var strokeObj = drawObj as StrokeDrawingObjectViewModel;

                    var dp = strokeObj.DrawingStrokes[0].DrawingPoints;
                    // AddCurve needs at least two points, so a single-point stroke gets a second
                    // point one unit to the right, added to its DrawingPoints.
                    if (dp.Count == 1)
                    {
                        // 点が1つの場合は曲線を作れないので点を補う
                        dp.Add(new System.Drawing.Point(dp[0].X + 1, dp[0].Y));
                    }
                    gp.AddCurve(strokeObj.DrawingStrokes[0].DrawingPoints.ToArray());
                }
                else if (drawObj.Type == DrawingObjectType.Shape)
                {
                    var shapeObj = drawObj as ShapeDrawingObjectViewModel;
                    if (shapeObj.ShapeType == ShapeType.Line)
                    {
                        var lineObj = drawObj as LineDrawingObjectViewModel;
                        gp.AddLine(lineObj.StartPosition.ToDrawingPoint(),
                                   lineObj.EndPosition.ToDrawingPoint());
                    }
                    else if (shapeObj.ShapeType == ShapeType.Rectangle)
                    {
                        var rectObj = drawObj as RectangleDrawingObjectViewModel;
                        Rect rect = new Rect(rectObj.DrawStartPosition, rectObj.DrawEndPosition);
                        System.Drawing.Point[] vertexes = new System.Drawing.Point[4];
                        vertexes[0].X = (int)rect.X;
                        vertexes[0].Y = (int)rect.Y;
                        vertexes[1].X = (int)rect.X + (int)rect.Width;
                        vertexes[1].Y = (int)rect.Y;
                        vertexes[2].X = (int)rect.X + (int)rect.Width;
                        vertexes[2].Y = (int)rect.Y + (int)rect.Height;
                        vertexes[3].X = (int)rect.X;
                        vertexes[3].Y = (int)rect.Y + (int)rect.Height;
                        gp.AddPolygon(vertexes);
                    }
                    else if (shapeObj.ShapeType == ShapeType.Ellipse)
                    {
                        var ellipseObj = drawObj as EllipseDrawingObjectViewModel;
                        Rect rect = new Rect(ellipseObj.DrawStartPosition, ellipseObj.DrawEndPosition);
                        gp.AddEllipse(rect.ToRectangle());
                    }
                    else if (shapeObj.ShapeType == ShapeType.Triangle)
                    {
                        var triangleObj = drawObj as TriangleDrawingObjectViewModel;
                        Rect rect = new Rect(triangleObj.DrawStartPosition, triangleObj.DrawEndPosition);
                        System.Drawing.Point[] vertexes = new System.Drawing.Point[3];
                        vertexes[0].X = (int)rect.X;
                        vertexes[0].Y = (int)rect.Y;
                        vertexes[1].X = (int)rect.X + (int)rect.Width;
                        vertexes[1].Y = (int)rect.Y;
                        // Triangle vertices are the top-left corner, the top-right corner and the
                        // bottom centre; the half width uses integer division.
                        vertexes[2].X = (int)rect.X + (int)rect.Width / 2;
                        vertexes[2].Y = (int)rect.Y + (int)rect.Height;
                        gp.AddPolygon(vertexes);
                    }
                    else if (shapeObj.ShapeType == ShapeType.RightTriangle)
                    {
                        var rightTriangleObj = drawObj as RightTriangleDrawingObjectViewModel;
                        Rect rect = new Rect(rightTriangleObj.DrawStartPosition, rightTriangleObj.DrawEndPosition);
                        System.Drawing.Point[] vertexes = new System.Drawing.Point[3];
                        // The right triangle's vertices are top-left, bottom-right and
                        // bottom-left, putting the right angle at the bottom-left.
                        vertexes[0].X = (int)rect.X;
                        vertexes[0].Y = (int)rect.Y;
                        vertexes[1].X = (int)rect.X + (int)rect.Width;
                        vertexes[1].Y = (int)rect.Y + (int)rect.Height;
                        vertexes[2].X = (int)rect.X;
                        vertexes[2].Y = (int)rect.Y + (int)rect.Height;
                        gp.AddPolygon(vertexes);
                    }
                }
                using (var matrix = new Matrix())
                {
                    // Scaling the path here gives screen pixels directly, matching the
                    // ScaleTransform used when drawing.
                    matrix.Scale(DrawingScale, DrawingScale);
                    return gp.GetBounds(matrix).ToRectangle();
                }
            }
        }
        #endregion

        #region 描画された図形の位置を見栄えがよくなるように調整する
        /// <summary>
        /// Snaps the line's direction to the nearest multiple of angle degrees while keeping its
        /// length; an angle of 0 or less returns the end unchanged. For example, with 15 a drag at
        /// 37 degrees rounds to 30 (37 − 30 = 7 is under 7.5), and the end is placed at the same
        /// distance along 30 degrees, rounded to whole units.
        /// </summary>
        private Point GetLineEndPosition(Point startPos, Point endPos, int angle)
        {
            if (angle > 0)
            {
                angle %= 360;

                double diffX = endPos.X - startPos.X;
                double diffY = endPos.Y - startPos.Y;

                double rad = Math.Atan2(diffY, diffX);
                double deg = rad * 180 / Math.PI;
                // Atan2 returns −180 to 180; negative values are moved into 0 to 360 so the
                // integer division below works on positive numbers. Screen Y grows downward, so on
                // screen these angles run clockwise.
                if (deg < 0)
                    deg = 360 + deg;

                int nearest1 = ((int)deg / angle) * angle;
                int nearest2 = ((int)deg / angle + 1) * angle;

                // Compares against half a step; a value exactly halfway rounds up to nearest2.
                if ((deg - nearest1) < (nearest2 - nearest1) / 2.0)
                    deg = nearest1;
                else
                    deg = nearest2;

                // deg can reach 360 here, which points the same way as 0.
                deg = ((int)deg / angle) * angle;
                rad = deg * Math.PI / 180;

                double distance = Math.Sqrt(Math.Pow(Math.Abs(diffX), 2) + Math.Pow(Math.Abs(diffY), 2));

                endPos.X = Math.Round(distance * Math.Cos(rad)) + startPos.X;
                endPos.Y = Math.Round(distance * Math.Sin(rad)) + startPos.Y;
            }

            return endPos;
        }

        /// <summary>
        /// Line-mode rule for rectangles while dragging: an axis whose drag distance is under the
        /// threshold is flattened to start + 1, so the box shows as a thin line. The threshold is
        /// THRESHOLD_LINE_TO_ELLIPSE (100) while the previous end is flat and
        /// THRESHOLD_ELLIPSE_TO_LINE (20) once it is a box. Turning into a box takes a long drag,
        /// but turning back into a line needs a return close to the start.
        /// </summary>
        private Point GetRectEndPosition(Point startPos, Point oldEndPos, Point newEndPos, bool fixAspect, bool lineMode)
        {
            if (lineMode)
            {
                // 線として扱う範囲のしきい値を決める
                int thresholdLine2Ellipse;
                if ((startPos.X + 1) != oldEndPos.X && (startPos.Y + 1) != oldEndPos.Y)
                {
                    // 既に矩形として描かれている場合
                    thresholdLine2Ellipse = THRESHOLD_ELLIPSE_TO_LINE;
                }
                else
                {
                    thresholdLine2Ellipse = THRESHOLD_LINE_TO_ELLIPSE;
                }
                var diffX = Math.Abs(startPos.X - newEndPos.X);
                var diffY = Math.Abs(startPos.Y - newEndPos.Y);
                // しきい値未満の方向は線にする
                if (diffX < thresholdLine2Ellipse && diffY < thresholdLine2Ellipse)
                {
                    // When both axes are short, only the shorter one is flattened. For example,
                    // start (0,0), previous end (1,50) and new end (60,80) give (1,80), a vertical
                    // line.
                    if (diffX < diffY)
                        newEndPos.X = startPos.X + 1;
                    else
                        newEndPos.Y = startPos.Y + 1;
                }
                else if (diffX < thresholdLine2Ellipse)
                {
                    newEndPos.X = startPos.X + 1;
                }
                else if (diffY < thresholdLine2Ellipse)
                {
                    // For example, from (1,80) a new end of (150,130) passes 100 on both axes and
                    // becomes a box. From that box the threshold drops to 20, so moving to
                    // (15,130) flattens X back to 1.
                    newEndPos.Y = startPos.Y + 1;
                }
            }

            return newEndPos;
        }

        /// <summary>
        /// Same line-mode rule as GetRectEndPosition, except that a flattened axis is set exactly
        /// to the start value instead of start + 1, and "already a shape" means both axes differ
        /// from the start.
        /// </summary>
        private Point GetEllipseEndPosition(Point startPos, Point oldEndPos, Point newEndPos, bool fixAspect, bool lineMode)
        {
            if (lineMode)
            {
                // 線として扱う範囲のしきい値を決める
                int thresholdLine2Ellipse;
                if (startPos.X != oldEndPos.X && startPos.Y != oldEndPos.Y)
                {
                    // 既に図形として描かれている場合
                    thresholdLine2Ellipse = THRESHOLD_ELLIPSE_TO_LINE;
                }
                else
                {
                    thresholdLine2Ellipse = THRESHOLD_LINE_TO_ELLIPSE;
                }
                var diffX = Math.Abs(startPos.X - newEndPos.X);
                var diffY = Math.Abs(startPos.Y - newEndPos.Y);
                // しきい値未満の方向は線にする
                if (diffX < thresholdLine2Ellipse && diffY < thresholdLine2Ellipse)
                {
                    if (diffX < diffY)
                        newEndPos.X = startPos.X;
                    else
                        newEndPos.Y = startPos.Y;
                }
                else if (diffX < thresholdLine2Ellipse)
                {
                    newEndPos.X = startPos.X;
                }
                else if (diffY < thresholdLine2Ellipse)
                {
                    newEndPos.Y = startPos.Y;
                }
            }

            return newEndPos;
        }
        /// <summary>
        /// Same logic as GetEllipseEndPosition; used for triangles while dragging.
        /// </summary>
        private Point GetTriangleEndPosition(Point startPos, Point oldEndPos, Point newEndPos, bool fixAspect, bool lineMode)
        {
            if (lineMode)
            {
                // 線として扱う範囲のしきい値を決める
                int thresholdLine2Ellipse;
                if (startPos.X != oldEndPos.X && startPos.Y != oldEndPos.Y)
                {
                    // 既に図形として描かれている場合
                    thresholdLine2Ellipse = THRESHOLD_ELLIPSE_TO_LINE;
                }
                else
                {
                    thresholdLine2Ellipse = THRESHOLD_LINE_TO_ELLIPSE;
                }
                var diffX = Math.Abs(startPos.X - newEndPos.X);
                var diffY = Math.Abs(startPos.Y - newEndPos.Y);
                // しきい値未満の方向は線にする
                if (diffX < thresholdLine2Ellipse && diffY < thresholdLine2Ellipse)
                {
                    if (diffX < diffY)
                        newEndPos.X = startPos.X;
                    else
                        newEndPos.Y = startPos.Y;
                }
                else if (diffX < thresholdLine2Ellipse)
                {
                    newEndPos.X = startPos.X;
                }
                else if (diffY < thresholdLine2Ellipse)
                {
                    newEndPos.Y = startPos.Y;
                }
            }

            return newEndPos;
        }
        /// <summary>
        /// Returns the pen position unchanged; callouts and right triangles have no snapping.
        /// </summary>
        private Point GetPathGeometryEndPosition(Point startPos, Point endPos, bool fixAspect)
        {
            return endPos;
        }

        /// <summary>
        /// 図形でかつ、線モードの場合は線の図形に変更する
        /// </summary>
        /// <param name="drawObj">描画オブジェクト(変更された場合は線の図形になる)</param>
        /// <param name="drawAttr">描画オブジェクトの属性(変更された場合は線の属性になる)</param>
        /// <returns>線の図形に変更した場合はtrue</returns>
        private bool ReplaceLineDrawingObject(ref DrawingObjectViewModel drawObj, ref DrawingAttribute drawAttr)
        {
            // Converts a line-mode shape whose box is at most 1 unit wide or high into a
            // LineDrawingObjectViewModel with a matching LineDrawingAttribute. Colours,
            // thicknesses, style, highlighter and fade are kept, with no tips and no fixed angle.
            // Returns true only when drawObj and drawAttr were replaced.
            var shapeObj = drawObj as ShapeDrawingObjectViewModel;
            if (shapeObj == null)
                return false;
            var shapeAttr = drawAttr as ShapeDrawingAttribute;
            if (shapeAttr == null)
                return false;

            if (shapeObj.IsLineMode == false)
                return false;

            // The differences are truncated to int, so a gap of 1.9 counts as 1.
            var deltaX = Math.Abs((int)(shapeObj.DrawStartPosition.X - shapeObj.DrawEndPosition.X));
            var deltaY = Math.Abs((int)(shapeObj.DrawStartPosition.Y - shapeObj.DrawEndPosition.Y));
            if (deltaX <= 1 || deltaY <= 1)
            {
                // 線の図形に変更する
                var newAttr = new LineDrawingAttribute
                    {
                        Color = shapeAttr.Color,
                        Thickness = shapeAttr.Thickness,
                        Style = shapeAttr.Style,
                        IsHighlighter = shapeAttr.IsHighlighter,
                        ShapeType = ShapeType.Line,
                        StartTipStyle = TipStyle.None,
                        EndTipStyle = TipStyle.None,
                        FixedAngle = 0,
                        Color2 = shapeAttr.Color2,
                        Thickness2 = shapeAttr.Thickness2,
                        IsFade = shapeAttr.IsFade,
                    };
                var newObj = new LineDrawingObjectViewModel
                    {
                        Color = newAttr.IsHighlighter ? newAttr.Color2 : newAttr.Color,
                        Thickness = newAttr.IsHighlighter ? newAttr.Thickness2 : newAttr.Thickness,
                        StartPosition = shapeObj.DrawStartPosition,
                        EndPosition = shapeObj.DrawEndPosition,
                        StartTipStyle = newAttr.StartTipStyle,
                        EndTipStyle = newAttr.EndTipStyle,
                        IsHighlighter = newAttr.IsHighlighter,
                        IsFade = newAttr.IsFade,
                        DrawEndTime = drawObj.DrawEndTime,
                        AlphaValueForFade = drawObj.AlphaValueForFade,
                    };

                // The flat axis is made exactly flat. For example, start (100,100) and end
                // (101,250) give deltaX 1, so the end becomes (100,250), a vertical line.
                if (deltaX <= 1)
                {
                    newObj.EndPosition = new Point(newObj.StartPosition.X, newObj.EndPosition.Y);
                }
                if (deltaY <= 1)
                {
                    newObj.EndPosition = new Point(newObj.EndPosition.X, newObj.StartPosition.Y);
                }
                // The pen id is carried over, so the new object stays tied to the same pen.
                var penId = drawObj.DrawingObject.PenID;
                drawObj = newObj;
                drawObj.DrawingObject.PenID = penId;
                drawAttr = newAttr;

                return true;
            }

            return false;
        }
        #endregion

        #region 平滑化処理

        // 平滑化処理
        private StylusPointCollection SmoothingStylusPoint(StylusPointCollection stylusPoints)
        {
            // Drops points that add little. For each point after the first, the area dx·dy/2
            // against the last kept point, with each delta at least 1, is compared with the
            // coefficient. The coefficient is multiplied by SmoothingRateForAcuteAngle when the
            // turn at the last kept point is 90 degrees or sharper. Points under the threshold are
            // skipped unless they equal the final point, and a lone survivor is doubled so the
            // stroke keeps two points.
            var newStylusPoints = new StylusPointCollection();
            var prev_point = new Point(double.NaN, double.NaN);
            var cur_point = new Point(double.NaN, double.NaN);
            var lastStylusPoint = stylusPoints[stylusPoints.Count - 1];

            // 拡大率に応じて平滑化係数を調整する
            var curSmoothingCoef = SmoothingCoefficient - (DrawingScale - 1) * SmoothingRateForZoom;
            // The coefficient falls by SmoothingRateForZoom for each unit of zoom above 1 and
            // rises below 1, but never goes under 0. For example, 10 − (2 − 1) × 4 = 6 at scale 2.
            curSmoothingCoef = Math.Max(curSmoothingCoef, 0);
            foreach (var newStylusPoint in stylusPoints)
            {
                // The first point is always kept, because cur_point starts as NaN.
                if (!(double.IsNaN(cur_point.X) || double.IsNaN(cur_point.Y)))
                {
                    double delta_x = 0;
                    double delta_y = 0;

                    delta_x = Math.Abs(newStylusPoint.X - cur_point.X);
                    if (0 == delta_x)
                    {
                        // Zero deltas become 1, so a purely horizontal or vertical move still has
                        // a non-zero area to compare.
                        delta_x = 1;
                    }
                    delta_y = Math.Abs(newStylusPoint.Y - cur_point.Y);
                    if (0 == delta_y)
                    {
                        delta_y = 1;
                    }

                    // 鋭角の場合の平滑化しきい値比を算出
                    double degree = 0;
                    if (!(double.IsNaN(prev_point.X) || double.IsNaN(prev_point.Y)))
                    {
                        // vPrev points back to the previous kept point and vNew forward to the
                        // candidate. An angle of 180 degrees is therefore a straight continuation,
                        // and small angles are sharp turns back.
                        Vector vPrev = prev_point - cur_point;
                        Vector vNew = newStylusPoint.ToPoint() - cur_point;
                        double cosTheta = 1;
                        var radVal = Math.Sqrt((vPrev.X * vPrev.X) + (vPrev.Y * vPrev.Y)) * Math.Sqrt((vNew.X * vNew.X) + (vNew.Y * vNew.Y));
                        if (radVal != 0)
                        {
                            cosTheta = ((vPrev.X * vNew.X) + (vPrev.Y * vNew.Y)) / radVal;
                            // 丸め誤差で範囲外にならないようにする
                            if (cosTheta < -1)
                                cosTheta = -1;
                            else if (cosTheta > 1)
                                cosTheta = 1;
                        }
                        var arccos = Math.Acos(cosTheta);                       
                        degree = Math.Abs(arccos * 180 / Math.PI); // ラジアンから度に変換
                    }

                    // 0 degrees means either that there is no previous point yet or an exact
                    // reversal; it uses the normal coefficient, as a gentle bend over 90 does. For
                    // example, with coefficient 6, dx 2 and dy 3 give an area of 3, so the point
                    // is skipped on a gentle bend.
                    if (degree == 0 || degree > 90)
                    {
                        if ((delta_x * delta_y / 2) < (curSmoothingCoef))
                        {
                            // 最後の点だったら平滑化対象を実施
                            if (lastStylusPoint == newStylusPoint)
                            {
                                // 実施
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                    else if (degree != 0 && degree <= 90)
                    {
                        // 90 degrees or less is a sharp turn, so the raised threshold applies; the
                        // final point is still always kept.
                        if ((delta_x * delta_y / 2) < (curSmoothingCoef * SmoothingRateForAcuteAngle))
                        {
                            // 最後の点だったら平滑化対象を実施
                            if (lastStylusPoint == newStylusPoint)
                            {
                                // 実施
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                }

                // Only kept points become the reference for the next comparison, so skipped points
                // let the distance grow until one passes.
                newStylusPoints.Add(newStylusPoint);
                prev_point = cur_point;
                cur_point = newStylusPoint.ToPoint();
            }

            // 平滑化で1点だけになった場合は、2点は必要なので再登録する
            if (newStylusPoints.Count == 1)
                newStylusPoints.Add(newStylusPoints[0]);

            return newStylusPoints;
        }

        /// <summary>
        /// 筆圧変化が激しい点の場合、中間に補間点を足すことで線が欠ける状態を抑えるようにする
        /// </summary>
        /// <param name="stylusPoints">追加先のスタイラスポイントコレクション</param>
        /// <param name="drawingPoints">追加先の描画ポイントコレクション</param>
        /// <param name="newStylusPoints">追加するスタイラスポイントのコレクション</param>
        /// <param name="addedPoints">追加した点(補間点を含む)が登録される(null指定は登録しない)</param>
        private void InterpolatePressureFactor(StylusPointCollection stylusPoints, DrawingPointCollection drawingPoints, StylusPointCollection newStylusPoints, StylusPointCollection addedPoints = null)
        {
            // Appends new points, clamping their pressure between the lower limit and 1. When a
            // point's pressure differs from the last appended one by more than the threshold, a
            // point is placed part of the way there with its pressure moved by exactly the
            // threshold, and the same target is tried again from it. For example, with last 0.2,
            // target 0.8 and threshold 0.2, points at one third of the way (0.4) and then halfway
            // along the rest (0.6) come before the target, ignoring float rounding.
            var index = 0;
            // An empty target collection takes the first new point as it is, after clamping, so
            // there is a previous pressure to compare with.
            if (stylusPoints.Count == 0)
            {
                var firstPoint = newStylusPoints[0];
                firstPoint.PressureFactor = Math.Min(Math.Max(firstPoint.PressureFactor, _pressureFactorLowerLimit), 1.0f);
                stylusPoints.Add(firstPoint);
                drawingPoints.Add(newStylusPoints[0].ToDrawingPoint());
                if (addedPoints != null)
                    addedPoints.Add(firstPoint);
                index ++;
            }

            // Each pass appends exactly one point, either an intermediate point or the target
            // itself.
            while (index < newStylusPoints.Count)
            {
                var newPoint = newStylusPoints[index];
                var lastPoint = stylusPoints[stylusPoints.Count - 1];
                newPoint.PressureFactor = Math.Min(Math.Max(newPoint.PressureFactor, _pressureFactorLowerLimit), 1.0f);

                // 前のポイントとの筆圧の差分が閾値を超えている場合の補正
                var delta = newPoint.PressureFactor - lastPoint.PressureFactor;
                if (Math.Abs(delta) > _pressureDifferenceThreshold)
                {
                    // 筆圧の値を補正する
                    float newPressure;
                    if (delta >= 0)
                    {
                        newPressure = lastPoint.PressureFactor +
                           _pressureDifferenceThreshold;
                    }
                    else
                    {
                        newPressure = lastPoint.PressureFactor -
                           _pressureDifferenceThreshold;
                    }
                    newPoint.PressureFactor = Math.Min(Math.Max(newPressure, _pressureFactorLowerLimit), 1.0f);

                    // 目標の点までの間に補間点を置く(同じ点を次の周回で再度判定する)
                    var count = (int)((Math.Abs(delta) / _pressureDifferenceThreshold) - 0.005f);

                    // count is the number of extra threshold-sized steps still needed. Subtracting
                    // 0.005 stops an exact multiple, such as a jump of exactly two thresholds,
                    // from adding one more. The point is placed 1/(count + 1) of the way to the
                    // target.
                    var deltaX = (newPoint.X - lastPoint.X) / (count + 1);
                    var deltaY = (newPoint.Y - lastPoint.Y) / (count + 1);
                    newPoint.X = lastPoint.X + deltaX;
                    newPoint.Y = lastPoint.Y + deltaY;
                }
                else
                {
                    // The index advances only when no split was needed, so a large jump keeps
                    // producing intermediate points until the remaining gap is within the
                    // threshold.
                    index ++;
                }

                // 補正した点を反映する
                stylusPoints.Add(newPoint);
                drawingPoints.Add(newPoint.ToDrawingPoint());
                if (addedPoints != null)
                    addedPoints.Add(newPoint);
            }
        }
        #endregion

        /// <summary>
        /// 拡大/縮小表示中に、前の点から近すぎる点を間引く
        /// </summary>
        /// <param name="strokeObj">自在線情報</param>
        /// <param name="points">今回に追加したStylusPoint情報</param>
        /// <returns>間引いた後のStylusPoint情報</returns>
        private StylusPointCollection CurtailStylusPoints(StrokeDrawingObjectViewModel strokeObj, StylusPointCollection points)
        {
            // Thins out points closer than CURTAILING_LENGTH (3.75) while zoomed. The last point
            // of each batch is always kept, so before the new batch is used, the stroke's current
            // last point is dropped, together with its drawing and pressure points, if it lies
            // within 3.75 of the point before it. That check needs at least three points already
            // in the stroke.
            var curtailedStylusPoints = new StylusPointCollection();
            var stroke = strokeObj.Strokes[0];
            var drawStroke = strokeObj.DrawingStrokes[0];

            StylusPoint? prePoint = null;
            if (stroke.StylusPoints.Count > 0)
            {
                // 点が既に3つ以上ある場合は、最後の点が直前の点に近すぎないかを確認する
                var destIndex = stroke.StylusPoints.Count - 1;
                if (destIndex > 1)
                {
                    var firstPoint = stroke.StylusPoints[destIndex - 1];
                    var lastPoint = stroke.StylusPoints[destIndex];

                    // 距離が所定のサイズ未満であれば最後の点を削除する
                    var intervalSize = StylusPointExtensions.GetDistance(firstPoint, lastPoint);
                    if (intervalSize < CURTAILING_LENGTH)
                    {
                        // The stroke's point and drawing-point collections are locked while the
                        // tail is removed.
                        lock (stroke.StylusPoints)
                        {
                            lock (drawStroke.DrawingPoints)
                            {
                                stroke.StylusPoints.Remove(lastPoint);
                                drawStroke.DrawingPoints.RemoveAt(drawStroke.DrawingPoints.Count - 1);
                                strokeObj.RemoveLastPenPressurePoint(drawStroke);
                            }
                        }
                    }
                }
                // prePoint is read after any removal, so it is the stroke's current last point.
                prePoint = stroke.StylusPoints[stroke.StylusPoints.Count - 1];
            }

            StylusPoint? addedPoint = null;
            foreach (var point in points)
            {
                // Compared by value, so the loop stops at the first point equal to the batch's
                // final point and always ends the result with it.
                if (point == points[points.Count - 1])
                {
                    // 最後の点は無条件で追加する
                    curtailedStylusPoints.Add(point);
                    break;  
                }

                // After one point has been kept, each later point is measured against the last
                // kept point only.
                if (addedPoint != null)
                {
                    // 直前に追加した点との距離判定
                    var distance = StylusPointExtensions.GetDistance(addedPoint.Value, point);
                    if (distance < CURTAILING_LENGTH)
                    {
                        continue;
                    }
                }
                else if (prePoint != null)
                {
                    // ストロークの最後の点との距離判定
                    var distance = StylusPointExtensions.GetDistance(prePoint.Value, point);
                    // If the first candidate is too close to the stroke's last point, that point
                    // is placed at the front of the result and becomes the reference instead. For
                    // example, last (10,10) and candidate (12,11) are about 2.24 apart, so the
                    // candidate is skipped.
                    if (distance < CURTAILING_LENGTH)
                    {
                        // 距離が近ければ、ストロークの最後の点を先頭にしてこの点を無視する
                        curtailedStylusPoints.Insert(0, prePoint.Value);
                        addedPoint = prePoint.Value;
                        continue;
                    }
                }

                // 描画対象の点を追加する
                curtailedStylusPoints.Add(point);
                addedPoint = point;
            }

            return curtailedStylusPoints.Clone();
        }
        #region イベント発行

        /// <summary>
        /// Wraps a single object in an array for the list overload.
        /// </summary>
        private void RaiseDrawingCompletedEvent(DrawingObjectViewModel drawObj, bool isWaitRedraw = false)
        {
            RaiseDrawingCompletedEvent(new[] { drawObj }, isWaitRedraw);
        }

        /// <summary>
        /// オブジェクト描画完了のイベントを発行する
        /// </summary>
        /// <param name="drawObjs">描画された描画オブジェクトのリスト</param>
        /// <param name="isWaitRedraw">再描画を待つ場合はtrue</param>
        private void RaiseDrawingCompletedEvent(IEnumerable<DrawingObjectViewModel> drawObjs, bool isWaitRedraw = false)
        {
            // The handler is copied first, so a subscriber removed between the check and the call
            // cannot cause a null call. Exceptions from subscribers are swallowed, so a failing
            // handler never stops finishing or rendering.
            var handler = DrawingCompleted;
            if (handler != null)
            {
                try
                {
                    handler(this, new DrawingCompletedEventArgs(drawObjs, isWaitRedraw));
                }
                catch (Exception)
                {
                    // イベント配信先の例外はここでキャッチする
                }
            }
        }

        #endregion
    }
}
