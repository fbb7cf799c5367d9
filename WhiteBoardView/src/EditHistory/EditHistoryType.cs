namespace WhiteBoard.View.EditHistory
{
	/// <summary>
	/// 編集履歴の種類です。
	/// </summary>
	enum EditHistoryType
	{
		Group,
		AddDrawingObject,
		RemoveDrawingObject,
		MoveDrawingObject,
		MoveLineTipDrawingObject,
		ScaleDrawingObject,
		RotateDrawingObject,
		GroupDrawingObject,
		UngroupDrawingObject,
		ModifyProperty,
	}
}
