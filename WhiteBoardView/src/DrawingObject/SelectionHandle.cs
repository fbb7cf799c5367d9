/*
 * Describes one selection handle as a handle type plus its hit rectangle, with value equality over
 * both. It also classifies handle types by the high 16 bits of their value.
 */
using System;
using WIN = System.Windows;

namespace WhiteBoard.View.DrawingObject
{
  internal struct SelectionHandleInfo
  {
    /// <summary>
    /// Without bounds, the handle gets a zero-size Rect at the origin.
    /// </summary>
    public SelectionHandleInfo(SelectionHandleType type)
      : this(type, new WIN.Rect())
    {
    }
    public SelectionHandleInfo(SelectionHandleType type, WIN.Rect bounds)
    {
      _type = type;
      _bounds = bounds;
    }

    public override bool Equals(object obj)
    {
      // The exact type check makes a boxed value of any other type unequal.
      if (obj == null || obj.GetType() != GetType())
      {
        return false;
      }

      var other = (SelectionHandleInfo)obj;

      if (other._type != this._type ||
          other._bounds != this._bounds)
      {
        return false;
      }
      return true;
    }

    public override int GetHashCode()
    {
      return (_type.GetHashCode() ^ _bounds.GetHashCode());
    }

    #region プロパティ

    public SelectionHandleType Type
    {
      get { return _type; }
      set { _type = value; }
    }
    SelectionHandleType _type;

    public WIN.Rect Bounds
    {
      get { return _bounds; }
      set { _bounds = value; }
    }
    WIN.Rect _bounds;

    #endregion
  }

  internal static class SelectionHandleTypeExtensions
  {
    public static bool IsMove(this SelectionHandleType type)
    {
      // Masking keeps only the high 16 bits, so types that differ just in the low 16 bits give the
      // same answer in all three checks.
      return ((type & (SelectionHandleType)0xffff0000) == SelectionHandleType.Move);
    }
    public static bool IsResize(this SelectionHandleType type)
    {
      return ((type & (SelectionHandleType)0xffff0000) == SelectionHandleType.Resize);
    }
    public static bool IsRotate(this SelectionHandleType type)
    {
      return ((type & (SelectionHandleType)0xffff0000) == SelectionHandleType.Rotate);
    }
  }
}
