/*
 * Keeps undo entries in a linked list, trimmed from the oldest end to a maximum count, and redo
 * entries in a stack. Add appends to the undo list and clears the redo stack; Undo moves the
 * newest undo entry onto the redo stack and Redo moves it back, with flags to drop the entry
 * instead. The Join methods merge recent entries into one EditHistoryGroup, the Replace methods
 * swap a view model reference inside stored entries, and changes to either list raise
 * UndoRedoStatusChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using WhiteBoard.View.DrawingObject;

namespace WhiteBoard.View.EditHistory
{
	/// <summary>
	/// 編集履歴管理クラス。
	/// 履歴の追加、積み上げ戻し、やり直しを管理する。
	/// </summary>
	class EditHistoryManager
	{
		public const int DEFAULT_MAX_ENTRY_COUNT = 100;	// 履歴の保存個数の初期値

		/// <summary>
		/// A linked list rather than a stack so the oldest entry can be dropped from the front when
		/// the limit is reached.
		/// </summary>
		private readonly LinkedList<IEditHistoryEntry> _undoStack = new LinkedList<IEditHistoryEntry>();	// 履歴戻しリスト
		private readonly Stack<IEditHistoryEntry> _redoStack = new Stack<IEditHistoryEntry>();

		private readonly int _maxEntryCount;

		public EditHistoryManager()
			: this(DEFAULT_MAX_ENTRY_COUNT)
		{
		}
		public EditHistoryManager(int maxEntryCount)
		{
			// Zero or negative limits fall back to 100.
			if (maxEntryCount < 1) maxEntryCount = DEFAULT_MAX_ENTRY_COUNT;

			_maxEntryCount = maxEntryCount;
		}

		/// <summary>
		/// 履歴戻しできるか
		/// </summary>
		public bool CanUndo
		{
			get { return _undoStack.Count > 0; }
		}

		/// <summary>
		/// やり直しできるか
		/// </summary>
		public bool CanRedo
		{
			get { return _redoStack.Count > 0; }
		}

		/// <summary>
		/// 履歴戻しできる数
		/// </summary>
		public int UndoableCount
		{
			get { return _undoStack.Count; }
		}

		/// <summary>
		/// やり直しできる数
		/// </summary>
		public int RedoableCount
		{
			get { return _redoStack.Count; }
		}

		/// <summary>
		/// 保存最大数
		/// </summary>
		public int MaxEntryCount
		{
			get { return _maxEntryCount; }
		}

		/// <summary>
		/// 編集履歴を追加する
		/// </summary>
		/// <param name="history">追加する編集履歴</param>
		public void Add(IEditHistoryEntry history)
		{
			// Drops oldest entries until there is room; with limit 100 and 100 entries, one is
			// removed before the new one makes 100 again.
			while (_undoStack.Count >= _maxEntryCount)
			{
				_undoStack.RemoveFirst();
			}

			_undoStack.AddLast(history);

			// A new edit makes the redo stack obsolete, so it is cleared and its disposable
			// entries disposed.
			ResetRedo();

			OnUndoRedoStatusChanged();
		}

		/// <summary>
		/// 編集履歴を戻す
		/// </summary>
		/// <param name="isRedoable">やり直し可能にするかどうか</param>
		/// <returns>戻した編集履歴</returns>
		public IEditHistoryEntry Undo(bool isRedoable = true)
		{
			if (!CanUndo) return null;

			var history = _undoStack.Last.Value;
			_undoStack.RemoveLast();
			// When false, the entry is simply removed and not kept for redo.
			if (isRedoable)
				_redoStack.Push(history);
			OnUndoRedoStatusChanged();

			return history;
		}

		/// <summary>
		/// 編集履歴をやり直す
		/// </summary>
		/// <param name="isUndoable">履歴戻し可能にするかどうか</param>
		/// <returns>やり直した編集履歴</returns>
		public IEditHistoryEntry Redo(bool isUndoable = true)
		{
			if (!CanRedo) return null;

			var history = _redoStack.Pop();
			// When false, the popped entry is discarded rather than returned to the undo list.
			if (isUndoable)
				_undoStack.AddLast(history);

			OnUndoRedoStatusChanged();

			return history;
		}

		/// <summary>
		/// 編集履歴をすべてリセットする
		/// </summary>
		public void Reset()
		{
			ResetUndo();
			ResetRedo();
			OnUndoRedoStatusChanged();
		}

		/// <summary>
		/// 編集履歴戻し情報を取得する
		/// </summary>
		/// <returns>編集履歴リスト</returns>
		public IList<IEditHistoryEntry> GetUndoEntries()
		{
			var entries = new List<IEditHistoryEntry>(_undoStack.Count);
			// Order is oldest first.
			foreach (var entry in _undoStack) entries.Add(entry);
			return entries;
		}

		/// <summary>
		/// 編集履歴リドゥ情報を取得する
		/// </summary>
		/// <returns>編集履歴リスト</returns>
		public IList<IEditHistoryEntry> GetRedoEntries()
		{
			var entries = new List<IEditHistoryEntry>(_redoStack.Count);
			// Stack enumeration yields the next entry to redo first.
			foreach (var entry in _redoStack) entries.Add(entry);
			return entries;
		}

		/// <summary>
		/// 指定された数の編集履歴戻し情報を統合する
		/// </summary>
		/// <param name="count">統合する数</param>
		/// <returns>統合できた数</returns>
		public int JoinUndoEntries(int count)
		{
			// Returns 0 and changes nothing unless both the count and the list hold at least two.
			if (count < 2 || _undoStack.Count < 2)
				return 0;

			var group = new EditHistoryGroup();
			int ret = 0;
			// Takes entries from the newest end, so the group lists them newest first; groups are
			// flattened one level, and a count larger than the list consumes the whole list.
			// Example: entries A, B, C with count 2 leave A followed by a group of C then B,
			// returning 2.
			for (int i = 0; i < count && _undoStack.Count > 0; i++)
			{
				var entry = _undoStack.Last.Value;
				_undoStack.RemoveLast();
				if (entry is EditHistoryGroup)
				{
					foreach (var ent in (EditHistoryGroup)entry)
					{
						group.Add(ent);
					}
				}
				else
				{
					group.Add(entry);
				}
				// ret counts entries taken from the list, so a flattened group counts as one.
				ret++;
			}
			_undoStack.AddLast(group);

			OnUndoRedoStatusChanged();

			return ret;
		}

		/// <summary>
		/// 指定された数の編集履歴リドゥ情報を統合する
		/// </summary>
		/// <param name="count">統合する数</param>
		/// <returns>統合できた数</returns>
		public int JoinRedoEntries(int count)
		{
			if (count < 2 || _redoStack.Count < 2)
				return 0;

			var group = new EditHistoryGroup();
			int ret = 0;
			// Pops from the top, the next redo first, and flattens groups the same way as
			// JoinUndoEntries.
			for (int i = 0; i < count && _redoStack.Count > 0; i++)
			{
				var entry = _redoStack.Pop();
				if (entry is EditHistoryGroup)
				{
					foreach (var ent in (EditHistoryGroup)entry)
					{
						group.Add(ent);
					}
				}
				else
				{
					group.Add(entry);
				}
				ret++;
			}
			_redoStack.Push(group);

			OnUndoRedoStatusChanged();

			return ret;
		}

		/// <summary>
		/// Undoに保持しているDrawingObjectViewModelを置き換える
		/// </summary>
		/// <param name="targetObj"></param>
		/// <param name="newObj"></param>
		public void ReplaceUndoDrawingObject(DrawingObjectViewModel targetObj, DrawingObjectViewModel newObj)
		{
			foreach (var entry in this._undoStack)
			{
				ReplaceDrawingObject(entry, targetObj, newObj);
			}
		}
		/// <summary>
		/// Redoに保持しているDrawingObjectViewModelを置き換える
		/// </summary>
		/// <param name="targetObj"></param>
		/// <param name="newObj"></param>
		public void ReplaceRedoDrawingObject(DrawingObjectViewModel targetObj, DrawingObjectViewModel newObj)
		{
			foreach (var entry in this._redoStack)
			{
				ReplaceDrawingObject(entry, targetObj, newObj);
			}
		}
		/// <summary>
		/// 対象のDrawingObjectViewModelを置き換える
		/// </summary>
		/// <param name="entry"></param>
		/// <param name="targetObj"></param>
		/// <param name="newObj"></param>
		private void ReplaceDrawingObject(IEditHistoryEntry entry, 
			DrawingObjectViewModel targetObj, DrawingObjectViewModel newObj)
		{
			// Group entries are walked recursively so nested records are updated too.
			if (entry.Type == EditHistoryType.Group)
			{
				foreach (IEditHistoryEntry ent in (EditHistoryGroup)(object)entry)
				{
					ReplaceDrawingObject(ent, targetObj, newObj);
				}
			}
			else if (entry.Type == EditHistoryType.GroupDrawingObject)
			{
				// Grouping records hold view models in two places, the group itself and the member
				// list, and both are checked.
				GroupDrawingObjectEditHistoryEntry et = (GroupDrawingObjectEditHistoryEntry)(object)entry;
				if (et.DrawingObject == targetObj) et.DrawingObject = newObj;
				for (int i = 0; i < et.DrawingObjects.Count; i++)
				{
					if (et.DrawingObjects[i] == targetObj)
						et.DrawingObjects[i] = newObj;
				}
			}
			else if (entry.Type == EditHistoryType.UngroupDrawingObject)
			{
				UngroupDrawingObjectEditHistoryEntry et = (UngroupDrawingObjectEditHistoryEntry)(object)entry;
				if (et.DrawingObject == targetObj) et.DrawingObject = newObj;
				for (int i = 0; i < et.DrawingObjects.Count; i++)
				{
					if (et.DrawingObjects[i] == targetObj)
						et.DrawingObjects[i] = newObj;
				}
			}
			else
			{
				// Any other entry derived from EditHistoryEntry has only the one DrawingObject
				// reference; entries of other classes are left alone.
				var et = entry as EditHistoryEntry;
				if (et != null && et.DrawingObject == targetObj) et.DrawingObject = newObj;
			}
		}

		/// <summary>
		/// 編集履歴戻しリスト内の破棄が必要な項目（Blur画像等）を破棄する
		/// </summary>
		private void ResetUndo()
		{
			foreach (var entry in _undoStack)
			{
				// Only entries implementing IDisposable are disposed before the list is cleared.
				var disposable = entry as IDisposable;
				if (disposable != null) disposable.Dispose();
			}
			_undoStack.Clear();
		}

		/// <summary>
		/// 編集リドゥリスト内の破棄が必要な項目（Blur画像等）を破棄する
		/// </summary>
		private void ResetRedo()
		{
			foreach (var entry in _redoStack)
			{
				var disposable = entry as IDisposable;
				if (disposable != null) disposable.Dispose();
			}
			_redoStack.Clear();
		}

		/// <summary>
		/// Undo・Redoの状態が変更された事を通知するEventHandler
		/// </summary>
		public event EventHandler UndoRedoStatusChanged;
		private void OnUndoRedoStatusChanged()
		{
			// Raised after Add, Undo, Redo, Reset and the Join methods, but not after the Replace
			// methods.
			if (UndoRedoStatusChanged != null) UndoRedoStatusChanged(this, EventArgs.Empty);
		}

		[Conditional("DEBUG")]
		private void OutputEditHistoryEntryLog(IEditHistoryEntry histroy, string type)
		{
		}
	}
}
