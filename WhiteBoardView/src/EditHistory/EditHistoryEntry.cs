/*
 * Base for single edit records: the entry's type is fixed at construction, while DrawingObject
 * stays settable so it can be swapped later.
 */
using System;

using WhiteBoard.View.DrawingObject;

namespace WhiteBoard.View.EditHistory
{
	abstract class EditHistoryEntry : IEditHistoryEntry
	{
		public EditHistoryEntry(EditHistoryType type, DrawingObjectViewModel vm)
		{
			Type = type;
			DrawingObject = vm;
		}

		#region IEditHistoryEntry member

		public EditHistoryType Type { get; private set; }

		#endregion

		public DrawingObjectViewModel DrawingObject { get; set; }
	}
}
