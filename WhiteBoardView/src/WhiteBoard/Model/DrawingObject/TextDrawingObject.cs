/*
 * Text drawing object holding a string with its colour, font family name, size, style and
 * highlighter flag. The constructor sets defaults for everything except Text, and OnCopyObject
 * transfers all six values onto a copy after the base class has copied its own part.
 */
using System;
using System.Windows.Media;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 文字列描画用のクラス
    /// </summary>
    internal class TextDrawingObject : DrawingObject, ITextDrawingObject
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TextDrawingObject()
            : base (DrawingObjectType.Text)
        {
            // Text is not set here and stays null until assigned.
            this.Color = System.Windows.Media.Colors.Black;
            this.FontSize = 20.0;
            this.FontFamilyName = String.Empty;
            // FontStyle uses the System.Drawing enum, while Color is a WPF media colour.
            this.FontStyle = System.Drawing.FontStyle.Regular;
            this.IsHighlighter = false;
        }

        #region DrawingObject 実装

        /// <summary>
        /// 描画情報をコピーして、複製を生成します。
        /// </summary>
        /// <param name="content">複製した描画情報を受け取るオブジェクト</param>
        protected override void OnCopyObject(DrawingObject content)
        {
            base.OnCopyObject(content);
            // The target must be a TextDrawingObject, otherwise the cast throws
            // InvalidCastException.
            TextDrawingObject other = (TextDrawingObject)content;
            other.Text = Text;
            other.Color = Color;
            other.FontFamilyName = FontFamilyName;
            other.FontSize = FontSize;
            other.FontStyle = FontStyle;
            other.IsHighlighter = IsHighlighter;
        } // void OnCopyObject(object)

        #endregion


        #region ITextDrawingObject 実装

        public string Text
        {
            get;
            set;
        }

        public System.Windows.Media.Color Color
        {
            get;
            set;
        }

        public string FontFamilyName
        {
            get;
            set;
        }

        public double FontSize
        {
            get;
            set;
        }

        public System.Drawing.FontStyle FontStyle
        {
            get;
            set;
        }

        public bool IsHighlighter
        {
            get;
            set;
        }

        #endregion
    }
}
