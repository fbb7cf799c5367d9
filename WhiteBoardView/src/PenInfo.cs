using System.Collections.Generic;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;

namespace WhiteBoard.View
{
    /// <summary>
    /// ペン (マウス・タッチを含む) ごとの描画状態です。PenCollection が PenID をキーに保持します。
    /// 描画属性は種類ごとに保持し、ツールを切り替えても色や太さが残るようにします。
    /// </summary>
    internal class PenInfo
    {
        #region Fields

        /// <summary>
        /// 描画属性の種類ごとの描画属性
        /// </summary>
        private Dictionary<DrawingAttributeType, DrawingAttribute> _attributes = new Dictionary<DrawingAttributeType, DrawingAttribute>();

        #endregion

        #region Constructor

        /// <summary>
        /// コンストラクタです。描画ツールはマーカーで始まります。
        /// </summary>
        /// <param name="id">ペンID</param>
        public PenInfo(PenID id)
        {
            this.Id = id;
            this.PenType = PenType.Normal;
            this.EraserThickness = 20d;
            this.EraserThickness2 = 20d;
            this.EraserSize = new System.Drawing.Size(20, 20);
            this.RegionCaptureFileType = PictureFileFormatType.PNG;
            this.SetDrawingTool(DrawingTool.Marker, ShapeType.Line);
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// タッチの共通設定を持つペンのIDを取得します。各タッチはこのペンを複製して使います。
        /// </summary>
        public static PenID GetTouchTemplatePenID()
        {
            return new PenID(PenIDType.Touch, -1);
        }

        /// <summary>
        /// ジェスチャーでの選択に使うタッチペンのIDを取得します。
        /// </summary>
        public static PenID GetTouchSelectionPenID()
        {
            return new PenID(PenIDType.Touch, -2);
        }

        #endregion

        #region Properties

        public PenID Id { get; set; }

        /// <summary>
        /// 最後に通知された位置 (スクリーン座標)
        /// </summary>
        public System.Drawing.Point Location { get; set; }

        public DrawingTool Tool { get; private set; }

        public ShapeType ShapeType { get; private set; }

        /// <summary>
        /// 現在のツールの描画属性 (消しゴム・選択・スクロールなど描画しないツールでは null)
        /// </summary>
        public DrawingAttribute DrawingAttribute { get; private set; }

        /// <summary>
        /// 直前のツール
        /// </summary>
        public DrawingTool PrevTool { get; private set; }

        /// <summary>
        /// 直前のツールの描画属性
        /// </summary>
        public DrawingAttribute PrevDrawingAttribute { get; private set; }

        /// <summary>
        /// 消しゴムツールの太さ
        /// </summary>
        public double EraserThickness { get; set; }

        /// <summary>
        /// ペンの消しゴムボタンで消すときの太さ
        /// </summary>
        public double EraserThickness2 { get; set; }

        /// <summary>
        /// タッチ (手のひら) 消しゴムの大きさ
        /// </summary>
        public System.Drawing.Size EraserSize { get; set; }

        public PenType PenType { get; set; }

        public PictureFileFormatType RegionCaptureFileType { get; set; }

        public int HoverIconID { get; set; }

        public bool ShowHoverIcon { get; set; }

        public bool IsDrawing { get; set; }

        public bool IsSelecting { get; set; }

        public bool IsButtonEraseMode { get; set; }

        public bool IsTouchEraseMode { get; set; }

        public bool IsButtonSelectMode { get; set; }

        public bool IsTouchSelectMode { get; set; }

        public bool IsRemote { get; set; }

        public bool IsGesture { get; set; }

        public bool IsObjectBoundsHitTest { get; set; }

        public double ObjectSelectionMargin { get; set; }

        public bool CanUsePenSetting { get; set; }

        public bool CanUsePenPressure { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// 描画ツールを設定します。
        /// </summary>
        /// <param name="tool">描画ツール</param>
        /// <param name="shapeType">図形ツールの図形</param>
        /// <param name="isHighlighter">蛍光ペンとして描くか</param>
        public void SetDrawingTool(DrawingTool tool, ShapeType shapeType, bool isHighlighter = false)
        {
            if (tool != this.Tool)
            {
                this.PrevTool = this.Tool;
                this.PrevDrawingAttribute = this.DrawingAttribute;
            }

            this.Tool = tool;
            this.ShapeType = shapeType;

            DrawingAttribute attr = null;
            switch (tool)
            {
                case DrawingTool.Pen:
                case DrawingTool.Marker:
                case DrawingTool.HLMarker:
                    attr = GetAttribute(DrawingAttributeType.Stroke);
                    attr.IsHighlighter = isHighlighter || tool == DrawingTool.HLMarker;
                    attr.IsFade = false;
                    break;

                case DrawingTool.Shape:
                    attr = GetShapeAttribute(shapeType);
                    if (attr != null)
                    {
                        attr.IsHighlighter = isHighlighter;
                    }
                    break;

                case DrawingTool.TextInsert:
                    attr = GetAttribute(DrawingAttributeType.Text);
                    break;
            }
            this.DrawingAttribute = attr;
        }

        /// <summary>
        /// 複製します (描画属性も複製します)。
        /// </summary>
        public PenInfo Clone()
        {
            var pen = (PenInfo)this.MemberwiseClone();
            var attributes = new Dictionary<DrawingAttributeType, DrawingAttribute>();
            pen._attributes = attributes;
            foreach (var pair in _attributes)
            {
                attributes.Add(pair.Key, pair.Value.Clone());
            }
            if (this.DrawingAttribute != null)
            {
                pen.DrawingAttribute = attributes[this.DrawingAttribute.Type];
            }
            if (this.PrevDrawingAttribute != null)
            {
                pen.PrevDrawingAttribute = attributes[this.PrevDrawingAttribute.Type];
            }
            return pen;
        }

        private DrawingAttribute GetShapeAttribute(ShapeType shapeType)
        {
            ShapeDrawingAttribute attr;
            switch (shapeType)
            {
                case ShapeType.Line: attr = (ShapeDrawingAttribute)GetAttribute(DrawingAttributeType.Line); break;
                case ShapeType.Rectangle: attr = (ShapeDrawingAttribute)GetAttribute(DrawingAttributeType.Rectangle); break;
                case ShapeType.Ellipse: attr = (ShapeDrawingAttribute)GetAttribute(DrawingAttributeType.Ellipse); break;
                case ShapeType.Triangle: attr = (ShapeDrawingAttribute)GetAttribute(DrawingAttributeType.Triangle); break;
                case ShapeType.RightTriangle: attr = (ShapeDrawingAttribute)GetAttribute(DrawingAttributeType.RightTriangle); break;
                case ShapeType.OvalCallout: attr = (ShapeDrawingAttribute)GetAttribute(DrawingAttributeType.OvalCallout); break;
                default: return null;
            }
            attr.ShapeType = shapeType;
            return attr;
        }

        private DrawingAttribute GetAttribute(DrawingAttributeType type)
        {
            DrawingAttribute attr;
            if (!_attributes.TryGetValue(type, out attr))
            {
                switch (type)
                {
                    case DrawingAttributeType.Stroke: attr = new StrokeDrawingAttribute(); break;
                    case DrawingAttributeType.Line: attr = new LineDrawingAttribute(); break;
                    case DrawingAttributeType.Rectangle: attr = new RectangleDrawingAttribute(); break;
                    case DrawingAttributeType.Ellipse: attr = new EllipseDrawingAttribute(); break;
                    case DrawingAttributeType.Triangle: attr = new TriangleDrawingAttribute(); break;
                    case DrawingAttributeType.RightTriangle: attr = new RightTriangleDrawingAttribute(); break;
                    case DrawingAttributeType.OvalCallout: attr = new OvalCalloutDrawingAttribute(); break;
                    default: attr = new TextDrawingAttribute(); break;
                }
                _attributes.Add(type, attr);
            }
            return attr;
        }

        #endregion
    }
}
