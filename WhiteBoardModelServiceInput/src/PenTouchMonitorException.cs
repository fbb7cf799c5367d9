/*
 * An exception type for failures of the pen and touch monitor service. Every constructor forwards
 * its arguments unchanged to ServiceException and adds no state of its own. The overloads combine
 * a message with an optional int result code, calling method and inner exception.
 */
using System;
using WpfApplicationFramework.Service;

namespace WhiteBoard.Model.Service.Input
{
    /// <summary>
    /// PenTouchMonitorサービスを操作するときに発生する例外クラス。
    /// </summary>
    public class PenTouchMonitorException : ServiceException
    {
        public PenTouchMonitorException( ){ }
        public PenTouchMonitorException( string message ) : base( message ){ }
        public PenTouchMonitorException( string message, Exception innerException ) : base( message, innerException ){ }

        /// <summary>
        /// The hr overloads take an int result code, the same type the InputMonitorWrapper calls
        /// return.
        /// </summary>
        public PenTouchMonitorException( string message, int hr )           : base( message, hr ){ }
        public PenTouchMonitorException( string message, int hr, Exception innerException ) : base( message, hr, innerException ){ }

        /// <summary>
        /// The MethodBase overloads let the caller pass the method it was in, typically with
        /// MethodBase.GetCurrentMethod().
        /// </summary>
        public PenTouchMonitorException( string message, System.Reflection.MethodBase methodBase )           : base( message, methodBase ){ }
        public PenTouchMonitorException( string message, System.Reflection.MethodBase methodBase, Exception innerException ) : base( message, methodBase, innerException ){ }

        public PenTouchMonitorException( string message, int hr, System.Reflection.MethodBase methodBase ) : base( message, hr, methodBase ){ }
        public PenTouchMonitorException( string message, int hr, System.Reflection.MethodBase methodBase, Exception innerException ) : base( message, hr, methodBase, innerException ){ }
    }
}
