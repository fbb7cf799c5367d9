/*
 * Identifies one pointing source as a pair of its kind (mouse, pen, touch or none) and a device
 * number. Equals, == and GetHashCode all compare that same pair, so two PenIDs count as the same
 * source only when both the kind and the number match, and the value can serve as a dictionary
 * key.
 */
using System;

namespace WhiteBoard.Model.Service.Input
{
	/// <summary>
	/// PenIDクラス
	/// </summary>
	public struct PenID
	{
		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		/// <param name="type">PenIDの種類</param>
		public PenID(PenIDType type)
			: this(type, 0)
		{
		}

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		/// <param name="type">PenIDの種類</param>
		/// <param name="id">ペン識別ID</param>
		public PenID(PenIDType type, int id)
		{
			_type = type;
			_id = id;
		}

		public override bool Equals(object obj)
		{
			// Null and boxed values of any other type are never equal, so the cast below is
			// reached only for a boxed PenID.
			if (obj is PenID == false)
			{
				return false;
			}
			return (this == (PenID)obj);
		}

		public override int GetHashCode()
		{
			// XOR of both parts gives equal pairs equal hashes; different pairs may still collide,
			// and the == comparison then tells them apart.
			return _type.GetHashCode() ^ _id.GetHashCode();
		}

		public override string ToString()
		{
			switch (_type)
			{
			case PenIDType.Mouse:
				return string.Format("Mouse:{0}", _id);

			case PenIDType.Pen:
				return string.Format("Pen:{0}", _id);

			case PenIDType.Touch:
				return string.Format("Touch:{0}", _id);

			// Catches PenIDType.None and any value outside the named kinds; for example, Empty
			// prints "Unknown:0".
			default:
				return string.Format("Unknown:{0}", _id);
			}
		}

		public static bool operator ==(PenID a, PenID b)
		{
			return ((a._type == b._type) && (a._id == b._id));
		}

		public static bool operator !=(PenID a, PenID b)
		{
			return (!(a == b));
		}

		/// <summary>
		/// PenIDの種類を取得/設定する
		/// </summary>
		public PenIDType Type
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
			}
		}

		/// <summary>
		/// 接続端末IDを取得する
		/// </summary>
		public int ID
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}

		/// <summary>
		/// 接続はマウスかどうか
		/// </summary>
		public bool IsMouse
		{
			get
			{
				return (_type == PenIDType.Mouse);
			}
		}

		/// <summary>
		/// 接続はペンタブかどうか
		/// </summary>
		public bool IsPen
		{
			get
			{
				return (_type == PenIDType.Pen);
			}
		}

		/// <summary>
		/// 接続はタッチパネルかどうか
		/// </summary>
		public bool IsTouch
		{
			get
			{
				return (_type == PenIDType.Touch);
			}
		}

		/// <summary>
		/// PenIDが空情報か
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				// A None kind with a non-zero number, such as 3, does not count as empty; both
				// parts must match Empty.
				return ((_type == PenIDType.None) && (_id == 0));
			}
		}

		/// <summary>
		/// 空のPenIDを取得する
		/// </summary>
		public static PenID Empty
		{
			get
			{
				return new PenID(PenIDType.None, 0);
			}
		}

		private PenIDType _type;	///< タイプ
		private int _id;			///< デバイスID
	}
}
