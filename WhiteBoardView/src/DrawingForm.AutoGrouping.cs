/*
 * Tracks recent strokes per pen and decides whether a new stroke should join that pen's current
 * group, by comparing both its distance and its time gap against settings that are read once when
 * the object is built. AddDrawingObject appends to a pen's list, IsAutoGroupingEnabled reads that
 * list without removing anything, and GetGroupingObjects(penId) hands back a copy and empties the
 * list. PreviousPenInfos is one shared store of cloned pen settings. Each pen id has at most one
 * saved entry, and SetPrevious swaps that entry into a PenCollection and then drops it from the
 * store.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using Forms = System.Windows.Forms;
using Ink = System.Windows.Ink;
using Media = System.Windows.Media;
using System.Linq;
using System.Windows.Interop;
using System.Windows.Media;
using WhiteBoard;
using WhiteBoard.Model;
using WhiteBoard.Model.DrawingObject;
using WhiteBoard.Model.Service.Input;
using WhiteBoard.Model.Settings;
using WhiteBoard.Properties;
using WhiteBoard.View.DrawingObject;

namespace WhiteBoard.View
{
	internal partial class DrawingForm : DrawingFormBase
	{

		public partial class GroupInfo : ICloneable
		{
			public System.Drawing.Rectangle CharRecognizeButtonBounds { get; set; }
			public System.Drawing.Rectangle ContextMenuButtonBounds { get; set; }

			/// <summary>
			/// The copy is built through the GroupInfo(GroupInfo) constructor, so that constructor
			/// decides how deep the clone goes.
			/// </summary>
			public GroupInfo Clone()
			{
				return new GroupInfo(this);
			}
		}

		public class AutoGroupingInfo
		{
			/// <summary>
			/// Keeps strokes per pen in the order they were added. The last entry is taken as the
			/// latest stroke for the time check.
			/// </summary>
			private readonly Dictionary<PenID, List<DrawingObjectViewModel>> _groupingDictionary = new Dictionary<PenID, List<DrawingObjectViewModel>>();
			private readonly int _autoGroupingTimeout;
			private readonly int _autoGroupingDistance;

			/// <summary>
			/// Both thresholds are captured here, so changing the settings later does not affect an
			/// existing instance.
			/// </summary>
			public AutoGroupingInfo()
			{
				//do once
				this._autoGroupingTimeout = SettingModel.AppProperties.General.AutoStrokeGroupingTimeout;
				this._autoGroupingDistance = SettingModel.AppProperties.General.AutoStrokeGroupingDistance;
			}

			/// <summary>
			/// Creates the pen's list on first use, so callers need no setup per pen.
			/// </summary>
			public void AddDrawingObject(PenID penId, DrawingObjectViewModel drawObj)
			{
				List<DrawingObjectViewModel> list;
				if (!this._groupingDictionary.TryGetValue(penId, out list))
				{
					list = new List<DrawingObjectViewModel>();
					this._groupingDictionary.Add(penId, list);
				}
				list.Add(drawObj);
			}

			/// <summary>
			/// Non-stroke objects never group. A pen with no tracked strokes always accepts the new
			/// stroke.
			/// </summary>
			public bool IsAutoGroupingEnabled(PenID penId, DrawingObjectViewModel objVM)
			{
				var isNear = false;
				var isTimeEnough = false;
				if (objVM.Type != DrawingObjectType.Stroke)
				{
					return false;
				}

				IList<DrawingObjectViewModel> list = this.GetGroupingObjects(penId, false);
				if (list == null)
				{
					return true;
				}
				if (list.Count > 0)
				{
					// One close neighbour is enough. For example, with a distance setting of 20, a
					// stroke whose bounds touch any earlier stroke, or whose nearest corners are
					// 15 apart, counts as near.
					foreach (var otherObjVM in list)
					{
						//judge near
						if (objVM.Bounds.IntersectsWith(otherObjVM.Bounds) ||
							this.CalculateDrawingObjectDistance(otherObjVM, objVM) < this._autoGroupingDistance)
						{
							isNear = true;
							break;
						}
					}
				}
				else
				{
					isNear = true;
				}

				//judge time
				if (list.Count > 0)
				{
					// The casts assume the list holds only stroke view models. Example: if the
					// last stroke ends at 1000 and the new one starts at 1300, the gap is 300,
					// which groups only when the timeout is above 300.
					var lastObjVM = (StrokeDrawingObjectViewModel)list[list.Count - 1];
					if (this.CalculateDrawingObjectTime(lastObjVM, (StrokeDrawingObjectViewModel)objVM) < this._autoGroupingTimeout)
					{
						isTimeEnough = true;
					}
				}
				else
				{
					isTimeEnough = true;
				}

				// The stroke joins only when it is both near and soon enough.
				if (isNear)
				{
					return isTimeEnough;
				}
				return false;
			}

			/// <summary>
			/// The pen must already have an entry, or the dictionary indexer throws
			/// KeyNotFoundException. The list is cleared in place, so the key stays.
			/// </summary>
			public void RemoveList(PenID penId)
			{
				IList<DrawingObjectViewModel> list = this._groupingDictionary[penId];
				if (list != null)
				{
					list.Clear();
				}
			}

			public IList<DrawingObjectViewModel> GetGroupingObjects(PenID penId)
			{
				return GetGroupingObjects(penId, true);
			}

			/// <summary>
			/// Returns a new list, so later clearing of the stored list does not touch the caller's
			/// copy. An unknown pen gives an empty list and no entry is created.
			/// </summary>
			public IList<DrawingObjectViewModel> GetGroupingObjects(PenID penId, bool remove)
			{
				List<DrawingObjectViewModel> list = new List<DrawingObjectViewModel>();
				if (!this._groupingDictionary.ContainsKey(penId))
				{
					return list;
				}
				var groupingList = this._groupingDictionary[penId];
				foreach (var item in groupingList)
				{
					list.Add(item);
				}
				if (remove)
				{
					this.RemoveList(penId);
				}
				return list;
			}

			/// <summary>
			/// Returns the smallest of the 16 corner-to-corner distances between the two bounds.
			/// Example: bounds (0,0)-(10,10) and (13,14)-(20,20) give (3,4), so the distance is 5.
			/// </summary>
			private double CalculateDrawingObjectDistance(DrawingObjectViewModel drawObj1, DrawingObjectViewModel drawObj2)
			{
				var minDiff1 = Math.Min(Math.Min(Math.Min((drawObj2.Bounds.TopLeft - drawObj1.Bounds.TopLeft).Length,
														  (drawObj2.Bounds.TopLeft - drawObj1.Bounds.TopRight).Length),
												 (drawObj2.Bounds.TopLeft - drawObj1.Bounds.BottomLeft).Length),
										(drawObj2.Bounds.TopLeft - drawObj1.Bounds.BottomRight).Length);
				var minDiff2 = Math.Min(Math.Min(Math.Min((drawObj2.Bounds.TopRight - drawObj1.Bounds.TopLeft).Length,
													  (drawObj2.Bounds.TopRight - drawObj1.Bounds.TopRight).Length),
											 (drawObj2.Bounds.TopRight - drawObj1.Bounds.BottomLeft).Length),
									(drawObj2.Bounds.TopRight - drawObj1.Bounds.BottomRight).Length);
				var minDiff3 = Math.Min(Math.Min(Math.Min((drawObj2.Bounds.BottomLeft - drawObj1.Bounds.TopLeft).Length,
													  (drawObj2.Bounds.BottomLeft - drawObj1.Bounds.TopRight).Length),
											 (drawObj2.Bounds.BottomLeft - drawObj1.Bounds.BottomLeft).Length),
									(drawObj2.Bounds.BottomLeft - drawObj1.Bounds.BottomRight).Length);
				var minDiff4 = Math.Min(Math.Min(Math.Min((drawObj2.Bounds.BottomRight - drawObj1.Bounds.TopLeft).Length,
												(drawObj2.Bounds.BottomRight - drawObj1.Bounds.TopRight).Length),
												(drawObj2.Bounds.BottomRight - drawObj1.Bounds.BottomLeft).Length),
												(drawObj2.Bounds.BottomRight - drawObj1.Bounds.BottomRight).Length);
				return Math.Min(Math.Min(Math.Min(minDiff1, minDiff2), minDiff3), minDiff4);
			}

			private int CalculateDrawingObjectTime(StrokeDrawingObjectViewModel drawObj1, StrokeDrawingObjectViewModel drawObj2)
			{
				// Positive when drawObj2 starts after drawObj1 ends, so the earlier stroke must be
				// passed first.
				return drawObj2.StartTime - drawObj1.EndTime;
			}

		}

		/// <summary>
		/// Single shared instance. The private constructor stops other code from creating more.
		/// </summary>
		private class PreviousPenInfos
		{
			private PreviousPenInfos() { }

			private static readonly PreviousPenInfos _this = new PreviousPenInfos();

			public static PreviousPenInfos GetInstance()
			{
				return _this;
			}

			private List<PenInfo> _prevPenInfos = new List<PenInfo>();

			/// <summary>
			/// Replaces any saved entry with the same id and stores a clone, so later edits to the
			/// caller's PenInfo are not seen. Returns false for null or when an exception is
			/// caught.
			/// </summary>
			public bool AddPenInfo(PenInfo penInfo)
			{
				bool res = true;
				if (penInfo == null)
				{
					res = false;
				}
				else
				{
					try
					{
						lock (this._prevPenInfos)
						{
							PenInfo deleteItem = null;
							foreach (var item in this._prevPenInfos)
							{
								if (penInfo.Id == item.Id)
								{
									deleteItem = item;
									break;
								}
							}
							if (deleteItem != null)
							{
								this._prevPenInfos.Remove(deleteItem);
							}
							this._prevPenInfos.Add(penInfo.Clone());
						}
					}
					catch (Exception)
					{
						res = false;
					}
				}
				return res;
			}

			/// <summary>
			/// Returns false when nothing is saved for the pen or an exception is caught. If pens
			/// has no pen with that id, nothing changes but the method still returns true. The
			/// locks are taken in order: pens first, then the saved list.
			/// </summary>
			public bool SetPrevious(PenCollection pens, PenID penId)
			{
				bool res = true;
				try
				{
					PenInfo currentPen = null;
					foreach (var item in _prevPenInfos)
					{
						if (penId == item.Id)
						{
							currentPen = item;
							break;
						}
					}

					if (currentPen == null)
					{
						res = false;
					}
					else
					{
						lock (pens)
						{
							PenInfo deleteItem = null;
							foreach (var item in pens)
							{
								if (currentPen.Id == item.Id)
								{
									deleteItem = item;
									break;
								}
							}
							if (deleteItem != null)
							{
								pens.Remove(deleteItem);
								pens.Add(currentPen);
								lock (_prevPenInfos)
								{
									_prevPenInfos.Remove(currentPen);
								}
							}
						}
					}
				}
				catch (Exception)
				{
					res = false;
				}
				return res;
			}
		}
	}
}
