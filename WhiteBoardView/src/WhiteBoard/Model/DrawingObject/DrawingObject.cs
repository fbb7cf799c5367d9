using System;
using System.Windows;
using WhiteBoard.Model.Service.Input;
using WpfApplicationFramework;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 描画オブジェクトの基底クラス
    /// </summary>
    internal abstract class DrawingObject : DisposableObject, IDrawingObject
    {
        /// <summary>
        /// 描画オブジェクトタイプ
        /// </summary>
        private readonly DrawingObjectType _type;

        /// <summary>
        /// 拡張プロパティ
        /// </summary>
        private readonly DrawingObjectPropertyCollection _properties;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="type">描画オブジェクトタイプ</param>
        protected DrawingObject(DrawingObjectType type)
        {
            _type = type;
            _properties = new DrawingObjectPropertyCollection();
            this.State = DrawingObjectState.Normal;
        }

        #region ■ICloneableインターフェース

        /// <summary>
        /// オブジェクトのクローン処理
        /// </summary>
        /// <returns>クローンされたオブジェクト</returns>
        public object Clone()
        {
            try
            {
                IDrawingObject cloneObj;
                switch (this.Type)
                {
                    case DrawingObjectType.Stroke:
                        cloneObj = DrawingObjectFactory.CreateStrokeDrawingObject();
                        break;
                    case DrawingObjectType.Shape:
                        cloneObj = DrawingObjectFactory.CreateShapeDrawingObject(((IShapeDrawingObject)this).ShapeType);
                        break;
                    case DrawingObjectType.Text:
                        cloneObj = DrawingObjectFactory.CreateTextDrawingObject();
                        break;
                    case DrawingObjectType.Image:
                        cloneObj = DrawingObjectFactory.CreateImageDrawingObject();
                        break;
                    case DrawingObjectType.Group:
                        cloneObj = DrawingObjectFactory.CreateDrawingObjectGroup();
                        break;
                    default:
                        throw new DrawingObjectModelException(string.Format("Invalid drawing object type. >> {0}", this.Type));
                }
                this.OnCopyObject((DrawingObject)cloneObj);
                return cloneObj;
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

        #region ■IDrawingObjectインターフェース

        public DrawingObjectType Type
        {
            get { return _type; }
        }

        public DrawingObjectState State { get; set; }

        public Rect Bounds { get; set; }

        public Rect OriginalBounds { get; set; }

        public double RotaionAngle { get; set; }

        public DrawingObjectPropertyCollection Properties
        {
            get { return _properties; }
        }

        public bool IsFade { get; set; }

        public PenID? PenID { get; set; }

        #endregion

        #region ■派生クラス用メソッド

        /// <summary>
        /// オブジェクトのコピー処理
        /// </summary>
        /// <param name="content">コピー先オブジェクト</param>
        protected virtual void OnCopyObject(DrawingObject content)
        {
            content.State = this.State;
            content.Bounds = this.Bounds;
            content.OriginalBounds = this.OriginalBounds;
            content.RotaionAngle = this.RotaionAngle;
            content.IsFade = this.IsFade;
            content.PenID = this.PenID;

            content.Properties.Clear();
            foreach (var prop in this.Properties)
            {
                content.Properties.Add(new DrawingObjectProperty(prop.ID, prop.Value));
            }
        }
        #endregion
    }
}
