/*
 * Defines one record class per kind of edit; each passes its EditHistoryType to the base and keeps
 * the before and after data needed to reverse or repeat that edit, with grouping entries also
 * holding the member view models.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using WhiteBoard.View.DrawingObject;

namespace WhiteBoard.View.EditHistory
{
	/// <summary>
	/// 描画オブジェクト追加編集履歴用クラス
	/// </summary>
	class AddDrawingObjectEditHistoryEntry : EditHistoryEntry
	{
		/// <summary>
		/// The single-argument form leaves Index null.
		/// </summary>
		public AddDrawingObjectEditHistoryEntry(DrawingObjectViewModel vm) : this(vm, null) { }
		public AddDrawingObjectEditHistoryEntry(DrawingObjectViewModel vm, int? index)
			: base(EditHistoryType.AddDrawingObject, vm)
		{
			Index = index;
		}

		/// <summary>
		/// 描画オブジェクトを格納するIndex
		/// </summary>
		public int? Index { get; set; }
	}

	/// <summary>
	/// 描画オブジェクト削除編集履歴用
	/// </summary>
	class RemoveDrawingObjectEditHistoryEntry : EditHistoryEntry
	{
		public RemoveDrawingObjectEditHistoryEntry(DrawingObjectViewModel vm) : this(vm, null) { }
		public RemoveDrawingObjectEditHistoryEntry(DrawingObjectViewModel vm, int? index)
			: base(EditHistoryType.RemoveDrawingObject, vm)
		{
			Index = index;
		}

		/// <summary>
		/// 描画オブジェクトを格納していたIndex
		/// </summary>
		public int? Index { get; set; }
	}

	/// <summary>
	/// 描画オブジェクト移動編集履歴クラス
	/// </summary>
	class MoveDrawingObjectEditHistoryEntry : EditHistoryEntry
	{
		/// <summary>
		/// Both positions are kept so the move can be applied in either direction.
		/// </summary>
		public MoveDrawingObjectEditHistoryEntry(DrawingObjectViewModel vm, Point oldPos, Point newPos)
			: base(EditHistoryType.MoveDrawingObject, vm)
		{
			OldPosition = oldPos;
			NewPosition = newPos;
		}

		public Point OldPosition { get; set; }
		public Point NewPosition { get; set; }
	}

	/// <summary>
	/// ラインの先端移動編集履歴クラス
	/// </summary>
	class MoveLineTipDrawingObjectEditHistoryEntry : EditHistoryEntry
	{
		/// <summary>
		/// startTip tells which end of the line moved; the two positions are for that end.
		/// </summary>
		public MoveLineTipDrawingObjectEditHistoryEntry(DrawingObjectViewModel vm, bool startTip, Point oldPos, Point newPos)
			: base(EditHistoryType.MoveLineTipDrawingObject, vm)
		{
			IsStartTip = startTip;
			OldPosition = oldPos;
			NewPosition = newPos;
		}

		public bool IsStartTip { get; private set; }
		public Point OldPosition { get; set; }
		public Point NewPosition { get; set; }
	}

	/// <summary>
	/// 描画オブジェクトリサイズ編集履歴用
	/// </summary>
	class ResizeDrawingObjectEditHistoryEntry : EditHistoryEntry
	{
		/// <summary>
		/// Tagged as ScaleDrawingObject, so code switching on Type sees resizes under that value.
		/// </summary>
		public ResizeDrawingObjectEditHistoryEntry(DrawingObjectViewModel vm, Rect oldBounds, Rect newBounds)
			: base(EditHistoryType.ScaleDrawingObject, vm)
		{
			OldBounds = oldBounds;
			NewBounds = newBounds;
		}

		/// <summary>
		/// Bounds before and after, so the old rectangle can be restored.
		/// </summary>
		public Rect OldBounds { get; set; }
		public Rect NewBounds { get; set; }
	}


	/// <summary>
	/// 描画オブジェクト回転編集履歴用
	/// </summary>
	class RotateDrawingObjectEditHistoryEntry : EditHistoryEntry
	{
		public RotateDrawingObjectEditHistoryEntry(DrawingObjectViewModel vm, double oldAngle, double newAngle) :
			base(EditHistoryType.RotateDrawingObject, vm)
		{
			OldAngle = oldAngle;
			NewAngle = newAngle;
		}

		public double OldAngle { get; set; }
		public double NewAngle { get; set; }
	}

	/// <summary>
	/// 描画オブジェクトグループ化編集履歴用
	/// </summary>
	class GroupDrawingObjectEditHistoryEntry : EditHistoryEntry
	{
		/// <summary>
		/// vm is the group view model and objs its members.
		/// </summary>
		public GroupDrawingObjectEditHistoryEntry(DrawingObjectGroupViewModel vm, IList<DrawingObjectViewModel> objs)
			:
			base(EditHistoryType.GroupDrawingObject, vm)
		{
			// Copies the list so later changes to the caller's list do not alter the record;
			// EditHistoryManager replaces items in this copy.
			DrawingObjects = new List<DrawingObjectViewModel>(objs);
		}

		public IList<DrawingObjectViewModel> DrawingObjects { get; private set; }
	}

	/// <summary>
	/// 描画オブジェクトグループ解除編集履歴用
	/// </summary>
	class UngroupDrawingObjectEditHistoryEntry : EditHistoryEntry
	{
		public UngroupDrawingObjectEditHistoryEntry(DrawingObjectGroupViewModel vm, IList<DrawingObjectViewModel> vms)
			: base(EditHistoryType.UngroupDrawingObject, vm)
		{
			// Same copy as for grouping, kept apart from the caller's list.
			DrawingObjects = new List<DrawingObjectViewModel>(vms);
		}

		public IList<DrawingObjectViewModel> DrawingObjects { get; private set; }
	}

	/// <summary>
	/// 描画オブジェクトプロパティ変更編集履歴用
	/// </summary>
	class ModifyPropertyEditHistoryEntry : EditHistoryEntry
	{
		/// <summary>
		/// Values are held as object, boxed for value types; PropertyName is the name
		/// EditHistoryGroup.SetDrawingObjectProperty resolved by reflection when it built the
		/// entry.
		/// </summary>
		public ModifyPropertyEditHistoryEntry(DrawingObjectViewModel vm, string propName, object oldValue, object newValue) :
			base(EditHistoryType.ModifyProperty, vm)
		{
			PropertyName = propName;
			OldValue = oldValue;
			NewValue = newValue;
		}

		public string PropertyName { get; set; }
		public object OldValue { get; private set; }
		public object NewValue { get; private set; }
	}

}
