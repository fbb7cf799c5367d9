namespace WhiteBoard.View.DrawingObject
{
	/// <summary>
	/// 選択ハンドルの種類です。上位 16 ビットが分類 (移動/リサイズ/回転/コンテキストメニュー)、
	/// 下位 16 ビットが分類内のハンドルを表します (SelectionHandleTypeExtensions.IsMove/IsResize/IsRotate)。
	/// </summary>
	internal enum SelectionHandleType : uint
	{
		None = 0,

		Move = 0x00010000,
		MoveLineTip = Move | 0x0001,

		Resize = 0x00020000,
		ResizeTopLeft = Resize | 0x0001,
		ResizeTopCenter = Resize | 0x0002,
		ResizeTopRight = Resize | 0x0003,
		ResizeCenterLeft = Resize | 0x0004,
		ResizeCenterRight = Resize | 0x0005,
		ResizeBottomLeft = Resize | 0x0006,
		ResizeBottomCenter = Resize | 0x0007,
		ResizeBottomRight = Resize | 0x0008,
		GestureResize = Resize | 0x0009,

		Rotate = 0x00030000,
		GestureRotate = Rotate | 0x0001,

		ShowContextMenu = 0x00040000,
	}
}
