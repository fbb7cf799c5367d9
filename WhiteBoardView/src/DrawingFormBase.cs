/*
 * Provides a Windows Forms drawing window that receives pen and touch input through
 * IPenTouchEventListener and turns each raw event into a per-pen call. TouchDown, TouchUp and
 * TouchMove each look up the PenInfo for the event's PenID in Pens and pass it, with the event, to
 * a protected virtual hook. The hook's result tells the caller whether the input was consumed, and
 * the base hooks all return false, so a subclass overrides only the phases it draws with. Pens
 * must be filled in before input arrives. IsTransparentBackground toggles see-through rendering by
 * tying TransparencyKey to BackColor.
 */
namespace WhiteBoard.View
{
    using System;
    using System.Windows.Forms;
    using Model.Service.Input;

    /// <summary>
    /// 図形描画用のウィンドウ
    /// </summary>
    internal class DrawingFormBase : Form, IPenTouchEventListener
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DrawingFormBase()
            : base()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DrawingFormBase(PenCollection pens)
            : this()
        {
            // Only this constructor or a subclass sets Pens; after the parameterless constructor
            // it stays null, so every touch call then fails inside its try and reports false.
            this.Pens = pens;
        }

        #region ポインタ処理用イベント

        /// <summary>
        /// タッチダウンを実行
        /// </summary>
        /// <param name="sender">操作要求オブジェクト</param>
        /// <param name="e">発生イベント</param>
        /// <returns>処理が行われたか？</returns>
        public bool TouchDown(object sender, PenTouchEventArgs e)
        {
            // Any exception from the pen lookup or from the override is swallowed here and
            // reported as unhandled, so input errors never reach the event source.
            try
            {
                return this.OnTouchDown(this.Pens.GetPen(e.PenID), e);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// タッチアップを実行
        /// </summary>
        /// <param name="sender">操作要求オブジェクト</param>
        /// <param name="e">発生イベント</param>
        /// <returns>処理が行われたか？</returns>
        public bool TouchUp(object sender, PenTouchEventArgs e)
        {
            try
            {
                return this.OnTouchUp(this.Pens.GetPen(e.PenID), e);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// タッチムーブを実行
        /// </summary>
        /// <param name="sender">操作要求オブジェクト</param>
        /// <param name="e">発生イベント</param>
        /// <returns>処理が行われたか？</returns>
        public bool TouchMove(object sender, PenTouchEventArgs e)
        {
            try
            {
                return this.OnTouchMove(this.Pens.GetPen(e.PenID), e);
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion ポインタ処理用イベント

        /// <summary>
        /// ポインタ情報
        /// </summary>
        public PenCollection Pens
        {
            get;
            protected set;
        }

        /// <summary>
        /// 背景スタイル
        /// </summary>
        public bool IsTransparentBackground
        {
            get
            {
                // Reads as true only while the key matches the current BackColor; changing
                // BackColor afterwards makes this read false until it is set again.
                return this.TransparencyKey == this.BackColor;
            }

            set
            {
                if (value)
                {
                    // Windows Forms renders every pixel of the TransparencyKey color as
                    // transparent, so the whole background area becomes see-through.
                    this.TransparencyKey = this.BackColor;
                }
                else
                {
                    // Color.Empty removes the key, so no pixel color is rendered transparent.
                    this.TransparencyKey = System.Drawing.Color.Empty;
                }
            }
        }

        /// <summary>
        /// タッチダウンイベント
        /// </summary>
        /// <param name="penInfo">ポインタ情報</param>
        /// <param name="e">発生イベント</param>
        protected virtual bool OnTouchDown(PenInfo penInfo, PenTouchEventArgs e)
        {
            // The default does nothing and returns false, which the caller sees as input that was
            // not handled.
            return false;
        }

        /// <summary>
        /// タッチアップイベント
        /// </summary>
        /// <param name="penInfo">ポインタ情報</param>
        /// <param name="e">発生イベント</param>
        protected virtual bool OnTouchUp(PenInfo penInfo, PenTouchEventArgs e)
        {
            return false;
        }

        /// <summary>
        /// タッチムーブイベント
        /// </summary>
        /// <param name="penInfo">ポインタ情報</param>
        /// <param name="e">発生イベント</param>
        protected virtual bool OnTouchMove(PenInfo penInfo, PenTouchEventArgs e)
        {
            return false;
        }
    }
}
