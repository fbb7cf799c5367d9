namespace WhiteBoard.View.EditHistory
{
	/// <summary>
	/// 編集履歴の 1 項目 (単体の履歴または履歴のグループ) です。
	/// </summary>
	interface IEditHistoryEntry
	{
		EditHistoryType Type { get; }
	}
}
