/*
 * Holds a USB HID vendor/product code pair as a comparable value and keeps four shared lists of
 * recognised device codes. The static constructor creates the lists empty. The Set...DeviceIDs
 * methods fill them: each parses a setting string with GetDeviceIDs and replaces the list's whole
 * contents. Only the pen adapter list is topped up with built-in codes.
 */
using System;
using System.Collections.Generic;

namespace WhiteBoard.Model.Service.Input
{
	/// <summary>
	/// HidDeviceIDクラス
	/// </summary>
	public struct HidDeviceID
	{
		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		/// <param name="vendorId">VenderID</param>
		/// <param name="productId">ProductID</param>
		public HidDeviceID(ushort vendorId, ushort productId)
		{
			_vendorId = vendorId;
			_productId = productId;
		}

		/// <summary>
		/// Runs before any static member is used, so the four list properties are never null; they
		/// stay empty until a setter is called.
		/// </summary>
		static HidDeviceID()
		{
			PBPenAdapters = new List<HidDeviceID>();
			TouchFrames = new List<HidDeviceID>();
			LFBs = new List<HidDeviceID>();
			Projectors = new List<HidDeviceID>();
		}

		public override bool Equals(object obj)
		{
			if (obj is HidDeviceID == false)
			{
				return false;
			}
			return (this == (HidDeviceID)obj);
		}

		public override int GetHashCode()
		{
			return _vendorId.GetHashCode() ^ _productId.GetHashCode();
		}

		public override string ToString()
		{
			// Prints both codes as four upper-case hex digits; for example, vendor 0x12 and
			// product 0xAB give "DeviceID:0x0012/0x00AB".
			return string.Format("DeviceID:0x{0:X4}/0x{1:X4}", _vendorId, _productId);
		}

		public static bool operator ==(HidDeviceID a, HidDeviceID b)
		{
			return ((a._vendorId == b._vendorId) && (a._productId == b._productId));
		}

		public static bool operator !=(HidDeviceID a, HidDeviceID b)
		{
			return (!(a == b));
		}

		/// <summary>
		/// ベンダーIDを取得/設定する
		/// </summary>
		public ushort VendorID
		{
			get
			{
				return _vendorId;
			}
			set
			{
				_vendorId = value;
			}
		}

		/// <summary>
		/// プロダクトIDを取得/設定する
		/// </summary>
		public ushort ProductID
		{
			get
			{
				return _productId;
			}
			set
			{
				_productId = value;
			}
		}

		/// <summary>
		/// VenderIDとProductIDが共に0かを取得する
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return ((_vendorId == 0) && (_productId == 0));
			}
		}

		/// <summary>
		/// 空の情報を取得する
		/// </summary>
		public static HidDeviceID Empty
		{
			get
			{
				return new HidDeviceID(0, 0);
			}
		}

		/// <summary>
		/// デフォルトでのペンアダプタ
		/// </summary>
		public static HidDeviceID PBPenAdapter
		{
			get
			{
				return new HidDeviceID(0x04DA, 0x390B);
			}
		}

		/// <summary>
		/// デフォルトでのペンアダプタ(第２リビジョン)
		/// </summary>
		public static HidDeviceID PBPenAdapter2
		{
			get
			{
				return new HidDeviceID(0x04DA, 0x3912);
			}
		}

		/// <summary>
		/// デフォルトでのMinatoタッチフレーム
		/// </summary>
		public static HidDeviceID MinatoTouchFrame
		{
			get
			{
				return new HidDeviceID(0x0FF1, 0x0011);
			}
		}

		/// <summary>
		/// デフォルトでの液晶黒板
		/// </summary>
		public static HidDeviceID LFB
		{
			get
			{
				return new HidDeviceID(0x093A, 0x8002);
			}
		}

		/// <summary>
		/// デフォルトでのプロジェクター
		/// </summary>
		public static HidDeviceID ProjectorCX301R
		{
			get
			{
				return new HidDeviceID(0x1C4D, 0x0203);
			}
		}

		/// <summary>
		/// 認識を行うペンアダプタのリストを設定する
		/// </summary>
		/// <param name="devIdsString">デバイスIDの文字列表記</param>
		public static void SetPBPenAdapterDeviceIDs(string devIdsString)
		{
			List<HidDeviceID> list = GetDeviceIDs(devIdsString);

			// デフォルトで必ずPBを入れておく
			if (list.IndexOf(PBPenAdapter) < 0)
			{
				// 見つからなかったので、末尾に追加
				list.Add(PBPenAdapter);
			}
			// IndexOf uses the overridden Equals, so a built-in code already in the setting string
			// is not added twice. An empty string therefore yields just the two built-in codes.
			if (list.IndexOf(PBPenAdapter2) < 0)
			{
				// 見つからなかったので、末尾に追加
				list.Add(PBPenAdapter2);
			}

			// DeviceIDリストを設定する
			PBPenAdapters.Clear();
			// The same list object is cleared and refilled rather than replaced, so a reference
			// taken earlier from PBPenAdapters sees the new contents.
			PBPenAdapters.AddRange(list);
		}

		/// <summary>
		/// 認識を行うタッチフレームのリストを設定する
		/// </summary>
		/// <param name="devIdsString">デバイスIDの文字列表記</param>
		public static void SetTouchFrameDeviceIDs(string devIdsString)
		{
			// No built-in code is added here, so a null or empty string leaves TouchFrames empty.
			TouchFrames.Clear();
			TouchFrames.AddRange(GetDeviceIDs(devIdsString));
		}

		/// <summary>
		/// 認識を行う液晶黒板のリストを設定する
		/// </summary>
		/// <param name="devIdsString">デバイスIDの文字列表記</param>
		public static void SetLFBDeviceIDs(string devIdsString)
		{
			LFBs.Clear();
			LFBs.AddRange(GetDeviceIDs(devIdsString));
		}

		/// <summary>
		/// 認識を行うプロジェクターのリストを設定する
		/// </summary>
		/// <param name="devIdsString">デバイスIDの文字列表記</param>
		public static void SetProjectorDeviceIDs(string devIdsString)
		{
			Projectors.Clear();
			Projectors.AddRange(GetDeviceIDs(devIdsString));
		}

		/// <summary>
		/// デバイスIDの文字列表記をDeviceIDリストに変換する
		/// </summary>
		/// <param name="devIdsString">デバイスIDの文字列表記</param>
		/// <returns>DeviceIDリスト</returns>
		private static List<HidDeviceID> GetDeviceIDs(string devIdsString)
		{
			List<HidDeviceID> list = new List<HidDeviceID>();
			// Null or empty input returns an empty list instead of throwing.
			if (string.IsNullOrEmpty(devIdsString) == false)
			{
				// ';'もしくは' '(半角空白)で分割
				string[] items = devIdsString.Split(new char[] { ';', ' ' });
				foreach (string item in items)
				{
					// Consecutive separators, as in "a;;b" or "a; b", leave empty items, which are
					// skipped.
					if (string.IsNullOrEmpty(item) == false)
					{
						// Convert.ToUInt16 with base 16 throws on text that is not hex or exceeds
						// 0xFFFF. The catch drops only that item, so later items still parse; for
						// example, "0x10,0x20;0xZZ,0x1" yields the single ID 0x0010/0x0020.
						try
						{
							// '0x????(VenderID),0x????(ProductID)'という文字列なので、',' で分割する
							string[] devIDs = item.Split(',');
							// An item with one code or with three codes, such as "0x1,0x2,0x3", is
							// skipped.
							if (devIDs.Length != 2)
							{
								// 形式が合わない場合は捨てる
								continue;
							}

							// DeviceIDリストに追加する
							list.Add(new HidDeviceID(Convert.ToUInt16(devIDs[0], 16), Convert.ToUInt16(devIDs[1], 16)));
						}
						catch (Exception)
						{
							// 例外を無視する
						}
					}
				}
			}

			// Items keep their order from the string, and duplicates are kept.
			return list;
		}

		/// <summary>
		/// PBペンアダプタの一覧を取得する
		/// </summary>
		public static List<HidDeviceID> PBPenAdapters { get; private set; }

		/// <summary>
		/// Minatoタッチフレームの一覧を取得する
		/// </summary>
		public static List<HidDeviceID> TouchFrames { get; private set; }

		/// <summary>
		/// 液晶黒板の一覧を取得する
		/// </summary>
		public static List<HidDeviceID> LFBs { get; private set; }

		/// <summary>
		/// プロジェクターの一覧を取得する
		/// </summary>
		public static List<HidDeviceID> Projectors { get; private set; }

		private ushort _vendorId;	///< ベンダーID
		private ushort _productId;	///< プロダクトID
	}
}
