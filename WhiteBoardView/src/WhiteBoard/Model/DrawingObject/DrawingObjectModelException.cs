using System;
using WpfApplicationFramework.Model;

namespace WhiteBoard.Model.DrawingObject
{
    /// <summary>
    /// 描画オブジェクトモデルで発生する例外
    /// </summary>
    public class DrawingObjectModelException : ModelException
    {
        public DrawingObjectModelException() : base() { }

        public DrawingObjectModelException(string message) : base(message) { }

        public DrawingObjectModelException(string message, System.Exception innerException) : base(message, innerException) { }

        public DrawingObjectModelException(string message, Int32 hr) : base(message, hr) { }

        public DrawingObjectModelException(string message, Int32 hr, System.Exception innerException) : base(message, hr, innerException) { }

        public DrawingObjectModelException(string message, System.Reflection.MethodBase methodBase) : base(message, methodBase) { }

        public DrawingObjectModelException(string message, System.Reflection.MethodBase methodBase, System.Exception innerException) : base(message, methodBase, innerException) { }

        public DrawingObjectModelException(string message, int hr, System.Reflection.MethodBase methodBase) : base(message, hr, methodBase) { }

        public DrawingObjectModelException(string message, int hr, System.Reflection.MethodBase methodBase, System.Exception innerException) : base(message, hr, methodBase, innerException) { }
    }
}
