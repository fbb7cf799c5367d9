namespace WhiteBoard.View.Messaging
{
    /// <summary>
    /// MainWindow の InteractionMessageTrigger が受け取るメッセージキー
    /// </summary>
    internal static class MessageKeyDefine
    {
        public const string DrawingObject = "DrawingObject";
        public const string EditHistory = "EditHistory";
        public const string PageTransition = "PageTransition";
        public const string Zoom = "Zoom";
    }
}
