namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 描画オブジェクトの拡張プロパティ
    /// </summary>
    public class DrawingObjectProperty
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="id">プロパティID</param>
        public DrawingObjectProperty(string id)
            : this(id, null)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="id">プロパティID</param>
        /// <param name="value">値</param>
        public DrawingObjectProperty(string id, object value)
        {
            this.ID = id;
            this.Value = value;
        }

        /// <summary>
        /// プロパティID
        /// </summary>
        public string ID { get; private set; }

        /// <summary>
        /// 値
        /// </summary>
        public object Value { get; set; }
    }
}
