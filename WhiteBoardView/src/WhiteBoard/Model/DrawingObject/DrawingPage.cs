using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 描画ページクラス
    /// </summary>
    internal class DrawingPage : IDrawingPage
    {
        /// <summary>
        /// 描画オブジェクト一覧
        /// </summary>
        private readonly List<IDrawingObject> _drawingObjects;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DrawingPage()
        {
            _drawingObjects = new List<IDrawingObject>();
            this.BackgroundType = BackgroundType.None;
            this.BackgroundColor = Colors.White;
        }

        #region ■ICloneableインターフェース

        /// <summary>
        /// オブジェクトのクローン処理(描画オブジェクトとサムネイルも複製する)
        /// </summary>
        /// <returns>クローンされたオブジェクト</returns>
        public object Clone()
        {
            try
            {
                var page = (DrawingPage)DrawingObjectFactory.CreateDrawingPage();
                page.BackgroundType = this.BackgroundType;
                page.BackgroundTemplateNumber = this.BackgroundTemplateNumber;
                page.BackgroundFileName = this.BackgroundFileName;
                page.BackgroundColor = this.BackgroundColor;
                foreach (var drawObj in this.DrawingObjects)
                {
                    page.DrawingObjects.Add((IDrawingObject)drawObj.Clone());
                }
                if (this.Thumbnail != null)
                {
                    page.Thumbnail = new MemoryStream(this.Thumbnail.ToArray());
                }
                return page;
            }
            catch (DrawingObjectModelException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new DrawingObjectModelException(e.ToString(), System.Reflection.MethodInfo.GetCurrentMethod(), e);
            }
        }
        #endregion

        #region ■IDrawingPageインターフェース

        public BackgroundType BackgroundType { get; set; }

        public int BackgroundTemplateNumber { get; set; }

        public string BackgroundFileName { get; set; }

        public Color BackgroundColor { get; set; }

        public IList<IDrawingObject> DrawingObjects
        {
            get { return _drawingObjects; }
        }

        public MemoryStream Thumbnail { get; set; }

        #endregion
    }
}
