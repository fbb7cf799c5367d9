namespace WpfApplicationFramework.Xml
{
	using System;
	using System.Globalization;
	using CI = System.Globalization.CultureInfo;
	using DCC = System.Drawing.Color;
	using DPM = System.Drawing.Imaging.PixelFormat;
	using DP = System.Drawing.Point;
	using DR = System.Drawing.Rectangle;
	using DSZ = System.Drawing.Size;
	using DTI = System.Drawing.Text.TextRenderingHint;
	using WBC = System.Windows.Media.Color;
	using WF = System.Windows.FontWeight;
	using WFWS = System.Windows.FontWeights;
	using WFS = System.Windows.FontStyle;
	using WFSS = System.Windows.FontStyles;
	using WI32R = System.Windows.Int32Rect;
	using WPX = System.Windows.Media.PixelFormat;
	using WP = System.Windows.Point;
	using WR = System.Windows.Rect;
	using WTA = System.Windows.TextAlignment;
	using WV = System.Windows.Vector;
	using WSZ = System.Windows.Size;

	// ========================================================================
	/// <summary>
	/// データ変換を行うクラス。
	/// </summary>
	// ========================================================================
	public static class XmlValueConverter
	{
		#region ToDrawingColor System.Drawing.Color の変換。

		// --------------------------------------------
		/// <summary>
		/// 色文字列を System.Drawing.Color へ変換する。
		/// </summary>
		/// <param name="colorString">
		/// 文字列。
		/// </param>
		/// <param name="defaultValue">
		/// 既定値。
		/// <seealso cref="ToDrawingColor(string)"/>
		/// </param>
		/// <returns>
		/// 色。
		/// </returns>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		// --------------------------------------------
		public static DCC ToDrawingColor( string colorString, DCC? defaultValue)
		{
			if ( String.IsNullOrEmpty( colorString) )
			{
				if ( !defaultValue.HasValue)
				{
					if ( colorString == null)
					{
						throw new System.ArgumentNullException( "colorString", "Color string is null.");
					}
					else if ( colorString.Length == 0)
					{
						throw new System.ArgumentException( "Color string is empty.", "colorString");
					}
				}
				return ( DCC) defaultValue;
			}

			if ( colorString.Length < 7)
			{
				throw new XmlException( "Invalid color string. >> {0}", colorString);
			}

			if ( colorString.IndexOf( '#') != 0)
			{
				throw new XmlException( "Invalid color string. >> {0}", colorString);
			}
				
			string tmp = colorString.Substring( 1);
			uint pixel = 0x00;
			if ( tmp.Length == 6)
			{
				pixel = ( Convert.ToUInt32( tmp, 16) | 0xff000000);
			}
			else if ( tmp.Length == 8)
			{
				pixel = Convert.ToUInt32( tmp, 16);
			}
			else
			{
				throw new XmlException( "Invalid color string. >> {0}", colorString);
			}

			return DCC.FromArgb( (byte) ( ( pixel & 0xff000000) >> 24),
				( byte) ( ( pixel & 0x00ff0000) >> 16),
				( byte) ( ( pixel & 0x0000ff00) >> 8),
				( byte) ( pixel & 0x000000ff));
		}

		// --------------------------------------------
		/// <summary>
		/// 色文字列を System.Drawing.Color へ変換する。
		/// </summary>
		/// <param name="colorString">
		/// 文字列。
		/// </param>
		/// <returns>
		/// 色。
		/// </returns>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		// --------------------------------------------
		public static DCC ToDrawingColor( string colorString)
		{
			return ToDrawingColor( colorString, null);
		}

		// --------------------------------------------
		/// <summary>
		/// System.Drawing.Color を文字列へ変換する。
		/// </summary>
		/// <remarks>
		/// "#[Alpha Red Green Blue]" の 16進数文字列に変換する。
		/// [例] #FF00FF00
		/// </remarks>
		/// <param name="color">
		/// 色。
		/// </param>
		/// <returns>
		/// 色文字列。
		/// </returns>
		// --------------------------------------------
		public static string ToString( DCC color)
		{
			return String.Format( "#{0:X2}{1:X2}{2:X2}{3:X2}",
				color.A, color.R, color.G, color.B);
		}
		#endregion

		#region ToPoint Point の変換。

		/// <summary>
		/// 座標文字列を Point 型に変換します。
		/// </summary>
		/// <param name="pointString">
		/// 座標文字列。
		/// </param>
		/// <param name="defaultValue">
		/// 文字列が空の場合の既定値。
		/// <seealso cref="ToPoint(String)"/>
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// Point 型。
		/// </returns>
		public static WP ToPoint( string pointString, WP? defaultValue)
		{
			if ( String.IsNullOrEmpty( pointString) )
			{
				if ( !defaultValue.HasValue)
				{
					if ( pointString == null)
					{
						throw new System.ArgumentNullException( "pointString", "Point string is null.");
					}
					else if ( pointString.Length == 0)
					{
						throw new System.ArgumentException( "Point string is empty.", "pointString");
					}
				}
				return ( WP) defaultValue;
			}

			string[] splitted = pointString.Split( new char[]{ ','});
			if ( splitted.Length != 2)
			{
				throw new ArgumentException(
					String.Format( "Invalid point string. >> {0}", pointString),
					"pointString");
			}

			double[] values = new double[ 2];
			try
			{
				CultureInfo ci = CI.GetCultureInfo( "en-US");
				for ( int index = 0; index < 2; ++ index)
				{
					values[ index] = Convert.ToDouble( splitted[ index], ci);
				}
			}
			catch ( Exception e)
			{
				throw new XmlException( e,
					"Invalid point string. >> {0}", pointString);
			}

			return new WP( values[ 0], values[ 1]);
		}

		/// <summary>
		/// 座標文字列を Point 型に変換します。
		/// </summary>
		/// <param name="pointString">
		/// 座標文字列。
		/// </param>
		/// <seealso cref="ToPoint(String, WP?)"/>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// Point 型。
		/// </returns>
		public static WP ToPoint( string pointString)
		{
			return ToPoint( pointString, null);
		}

		/// <summary>
		/// Point 型を座標文字列に変換します。
		/// </summary>
		/// <param name="point">
		/// Point 型。
		/// </param>
		/// <param name="precision">
		/// 有効桁数。
		/// </param>
		/// <returns>
		/// 座標文字列。
		/// </returns>
		public static string ToString( WP point, int? precision)
		{
			CultureInfo ci = CI.GetCultureInfo( "en-US");

			if ( precision.HasValue)
			{
				if ( precision.Value == 0)
				{
					return String.Format( "{0},{1}",
						(int) Math.Floor( point.X),
						(int) Math.Floor( point.Y));
				}

				string format = String.Format( "{0}:F{1}}},{2}:F{3}}}", "{0", precision.Value, "{1", precision.Value);
				return String.Format( ci, format, point.X, point.Y);
			}

			return String.Format( ci, "{0},{1}", point.X, point.Y);
		}

		/// <summary>
		/// Point 型を座標文字列に変換します。
		/// </summary>
		/// <param name="point">
		/// Point 型。
		/// </param>
		/// <returns>
		/// 座標文字列。
		/// </returns>
		public static string ToString( WP point)
		{
			return ToString( point, 0);
		}
		#endregion

		#region ToInt32Rect Int32Rect の変換。

		/// <summary>
		/// 矩形文字列を Int32Rect 型に変換します。
		/// </summary>
		/// <param name="rectString">
		/// 矩形文字列。
		/// </param>
		/// <param name="defaultValue">
		/// 文字列が空の場合の既定値。
		/// <seealso cref="ToInt32Rect(string)"/>
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// Int32Rect 型。
		/// </returns>
		public static WI32R ToInt32Rect( string rectString, WI32R? defaultValue)
		{
			if ( String.IsNullOrEmpty( rectString) )
			{
				if ( !defaultValue.HasValue)
				{
					if ( rectString == null)
					{
						throw new System.ArgumentNullException( "rectString", "Rect string is null.");
					}
					else if ( rectString.Length == 0)
					{
						throw new System.ArgumentException( "Rect string is empty.", "rectString");
					}
				}
				return ( WI32R) defaultValue;
			}

			string[] splitted = rectString.Split( new char[]{ ','});
			if ( splitted.Length != 4)
			{
				throw new System.ArgumentException(
					String.Format( "Invalid rect string. >> {0}", rectString),
					"rectString");
			}

			int[] values = new int[ 4];
			try
			{
				for ( int index = 0; index < 4; index ++)
				{
					values[ index] = Convert.ToInt32( splitted[ index]);
				}
			}
			catch ( Exception e)
			{
				throw new XmlException( e,
					"Invalid rect string. >> {0}", rectString);
			}

			if ( ( values[ 2] < 0) || ( values[ 3] < 0))
			{
				throw new System.ArgumentException(
					String.Format( "Invalid rect string. >> {0}", rectString),
					"rectString");
			}

			return new WI32R( values[ 0], values[ 1], values[ 2], values[ 3]);
		}

		/// <summary>
		/// 矩形文字列を Int32Rect 型に変換します。
		/// </summary>
		/// <param name="rectString">
		/// 矩形文字列。
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// Int32Rect 型。
		/// </returns>
		public static WI32R ToInt32Rect( string rectString)
		{
			return ToInt32Rect( rectString, null);
		}

		/// <summary>
		/// Int32Rect 型を矩形文字列に変換します。
		/// </summary>
		/// <param name="rect">
		/// Int32Rect 型。
		/// </param>
		/// <returns>
		/// 矩形文字列。
		/// </returns>
		public static string ToString( WI32R rect)
		{
			return String.Format( "{0},{1},{2},{3}",
				rect.X, rect.Y, rect.Width, rect.Height);
		}
		#endregion

		#region ToMediaColor System.Windows.Media.Color の変換。

		// --------------------------------------------
		/// <summary>
		/// 色文字列を System.Windows.Media.Color へ変換する。
		/// </summary>
		/// <param name="colorString">
		/// 文字列。
		/// </param>
		/// <param name="defaultValue">
		/// 既定値。
		/// <seealso cref="ToMediaColor(string)"/>
		/// </param>
		/// <returns>
		/// 色。
		/// </returns>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		// --------------------------------------------
		public static WBC ToMediaColor( string colorString, WBC? defaultValue)
		{
			if ( String.IsNullOrEmpty( colorString) )
			{
				if ( !defaultValue.HasValue)
				{
					if ( colorString == null)
					{
						throw new System.ArgumentNullException( "colorString", "Color string is null.");
					}
					else if ( colorString.Length == 0)
					{
						throw new System.ArgumentException( "Color string is empty.", "colorString");
					}
				}
				return ( WBC) defaultValue;
			}

			if ( colorString.Length < 7)
			{
				throw new XmlException( "Invalid color string. >> {0}", colorString);
			}

			if ( colorString.IndexOf( '#') != 0)
			{
				throw new XmlException( "Invalid color string. >> {0}", colorString);
			}
				
			string tmp = colorString.Substring( 1);
			uint pixel = 0x00;
			if ( tmp.Length == 6)
			{
				pixel = ( Convert.ToUInt32( tmp, 16) | 0xff000000);
			}
			else if ( tmp.Length == 8)
			{
				pixel = Convert.ToUInt32( tmp, 16);
			}
			else
			{
				throw new XmlException( "Invalid color string. >> {0}", colorString);
			}

			return WBC.FromArgb( (byte) ( ( pixel & 0xff000000) >> 24),
				( byte) ( ( pixel & 0x00ff0000) >> 16),
				( byte) ( ( pixel & 0x0000ff00) >> 8),
				( byte) ( pixel & 0x000000ff));
		}

		// --------------------------------------------
		/// <summary>
		/// 色文字列を System.Windows.Media.Color へ変換する。
		/// </summary>
		/// <param name="colorString">
		/// 文字列。
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// 色。
		/// </returns>
		// --------------------------------------------
		public static WBC ToMediaColor( string colorString)
		{
			return ToMediaColor( colorString, null);
		}

		// --------------------------------------------
		/// <summary>
		/// System.Windows.Media.Color を文字列へ変換する。
		/// </summary>
		/// <remarks>
		/// "#[Alpha Red Green Blue]" の 16進数文字列に変換する。
		/// [例] #FF00FF00
		/// </remarks>
		/// <param name="color">
		/// 色。
		/// </param>
		/// <returns>
		/// 色文字列。
		/// </returns>
		// --------------------------------------------
		public static string ToString( WBC color)
		{
			return String.Format( "#{0:X2}{1:X2}{2:X2}{3:X2}",
				color.A, color.R, color.G, color.B);
		}
		#endregion

		#region ToUInt32 uint の変換。

		// --------------------------------------------
		/// <summary>
		/// 文字列を uint 値へ変換する。
		/// </summary>
		/// <param name="uint32String">
		/// 文字列。
		/// </param>
		/// <param name="defaultValue">
		/// 既定値。
		/// <seealso cref="ToUInt32(string)"/>
		/// </param>
		/// <returns>
		/// 値。
		/// </returns>
		/// <remarks>
		/// 16進数文字列は、"0x" で始まるときのみ有効。
		/// [例]正しい文字列
		/// 123、0x0011、+123
		/// [例]誤った文字列
		/// +0x0011、123ABC
		/// </remarks>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		// --------------------------------------------
		public static uint ToUInt32( string uint32String, uint? defaultValue)
		{
			uint value;
			if ( String.IsNullOrEmpty( uint32String))
			{
				if ( !defaultValue.HasValue)
				{
					if ( uint32String == null)
					{
						throw new System.ArgumentNullException( "int32String", "UInt32 string is null.");
					}
					else
					{
						throw new System.ArgumentException( "UInt32 string is empty.", "int32String");
					}
				}
				else
				{
					value = ( uint) defaultValue;
				}
			}
			else
			{
				try
				{
					if ( ( uint32String.Length >= 3) && ( uint32String[ 0] == '0') && ( uint32String[ 1] == 'x'))
					{
						value = Convert.ToUInt32( uint32String, 16);
					}
					else
					{
						value = Convert.ToUInt32( uint32String);
					}
				}
				catch ( Exception e)
				{
					if ( !defaultValue.HasValue)
					{
						throw new XmlException( e,
							"Converting failed. >> {0}", uint32String);
					}
					value = ( uint) defaultValue;
				}
			}
			return value;
		}

		// --------------------------------------------
		/// <summary>
		/// 文字列を uint 値へ変換する。
		/// </summary>
		/// <remarks>
		/// 16進数文字列は、"0x" で始まるときのみ有効。
		/// [例]正しい文字列
		/// 123、0x0011、+123
		/// [例]誤った文字列
		/// +0x0011、123ABC
		/// </remarks>
		/// <param name="uint32String">
		/// 文字列。
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// 値。
		/// </returns>
		// --------------------------------------------
		public static uint ToUInt32( string uint32String)
		{
			return ToUInt32( uint32String, null);
		}

		// --------------------------------------------
		/// <summary>
		/// uint 値を文字列へ変換する。
		/// 10進数文字列に変換する。
		/// </summary>
		/// <param name="value">
		/// 値。
		/// </param>
		/// <returns>
		/// 文字列。
		/// </returns>
		// --------------------------------------------
		public static string ToString( uint value)
		{
			return String.Format( "{0}", value);
		}

		// --------------------------------------------
		/// <summary>
		/// uint 値を文字列へ変換する。
		/// 16進数文字列に変換する。
		/// </summary>
		/// <param name="value">
		/// 値。
		/// </param>
		/// <returns>
		/// 文字列。
		/// </returns>
		// --------------------------------------------
		public static string ToHexString( uint value)
		{
			return String.Format( "0x{0:X8}", value);
		}
		#endregion

		#region ToInt32 int の変換。

		// --------------------------------------------
		/// <summary>
		/// Int32文字列を int 値へ変換する。
		/// </summary>
		/// <param name="int32String">
		/// 文字列。
		/// </param>
		/// <param name="defaultValue">
		/// 既定値。
		/// <seealso cref="ToInt32(string)"/>
		/// </param>
		/// <returns>
		/// 値。
		/// </returns>
		/// <remarks>
		/// 16進数文字列は、"0x" で始まるときのみ有効。
		/// 正しい文字列。
		/// [例] 123、0x0011、+123
		/// 誤った文字列。
		/// [例] +0x0011、 123ABC
		/// </remarks>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		// --------------------------------------------
		public static int ToInt32( string int32String, int? defaultValue)
		{
			int value;
			if ( String.IsNullOrEmpty( int32String))
			{
				if ( !defaultValue.HasValue)
				{
					if ( int32String == null)
					{
						throw new System.ArgumentNullException( "int32String", "Int32 string is null.");
					}
					else
					{
						throw new System.ArgumentException( "Int32 string is empty.", "int32String");
					}
				}
				else
				{
					value = ( int) defaultValue;
				}
			}
			else
			{
				try
				{
					if ( ( int32String.Length >= 3) && ( int32String[ 0] == '0') && ( int32String[ 1] == 'x'))
					{
						value = Convert.ToInt32( int32String, 16);
					}
					else
					{
						value = Convert.ToInt32( int32String);
					}
				}
				catch ( Exception e)
				{
					if ( !defaultValue.HasValue)
					{
						throw new XmlException( e,
							"Converting failed. >> {0}", int32String);
					}
					value = ( int) defaultValue;
				}
			}
			return value;
		}

		// --------------------------------------------
		/// <summary>
		/// Int32文字列を int 値へ変換する。
		/// </summary>
		/// <remarks>
		/// 16進数文字列は、"0x" で始まるときのみ有効。
		/// 正しい文字列。
		/// [例] 123、0x0011、+123
		/// 誤った文字列。
		/// [例] +0x0011、 123ABC
		/// </remarks>
		/// <param name="int32String">
		/// 文字列。
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// 値。
		/// </returns>
		// --------------------------------------------
		public static int ToInt32( string int32String)
		{
			return ToInt32( int32String, null);
		}

		// --------------------------------------------
		/// <summary>
		/// int 値を文字列へ変換する。
		/// 10進数文字列に変換する。
		/// </summary>
		/// <param name="value">
		/// 値。
		/// </param>
		/// <returns>
		/// 文字列。
		/// </returns>
		// --------------------------------------------
		public static string ToString( int value)
		{
			return String.Format( "{0}", value);
		}

		// --------------------------------------------
		/// <summary>
		/// int 値を文字列へ変換する。
		/// 16進数文字列に変換する。
		/// </summary>
		/// <param name="value">
		/// 値。
		/// </param>
		/// <returns>
		/// 文字列。
		/// </returns>
		// --------------------------------------------
		public static string ToHexString( int value)
		{
			return String.Format( "0x{0:X8}", value);
		}
		#endregion

		#region ToRectangle System.Drawing.Rectangle の変換。

		/// <summary>
		/// 矩形文字列を System.Drawing.Rectangle 型に変換します。
		/// </summary>
		/// <param name="rectString">
		/// 矩形文字列。
		/// </param>
		/// <param name="defaultValue">
		/// 文字列が空の場合の既定値。
		/// <seealso cref="ToRectangle(string)"/>
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// System.Drawing.Rectangle 型。
		/// </returns>
		public static DR ToRectangle( string rectString, DR? defaultValue)
		{
			if ( String.IsNullOrEmpty( rectString) )
			{
				if ( !defaultValue.HasValue)
				{
					if ( rectString == null)
					{
						throw new System.ArgumentNullException( "rectString", "Rect string is null.");
					}
					else if ( rectString.Length == 0)
					{
						throw new System.ArgumentException( "Rect string is empty.", "rectString");
					}
				}
				return ( DR) defaultValue;
			}

			string[] splitted = rectString.Split( new char[]{ ','});
			if ( splitted.Length != 4)
			{
				throw new System.ArgumentException(
					String.Format( "Invalid rect string. >> {0}", rectString),
					"rectString");
			}

			int[] values = new int[ 4];
			try
			{
				for ( int index = 0; index < 4; index ++)
				{
					values[ index] = Convert.ToInt32( splitted[ index]);
				}
			}
			catch ( Exception e)
			{
				throw new XmlException( e,
					"Invalid rect string. >> {0}", rectString);
			}

			if ( ( values[ 2] < 0) || ( values[ 3] < 0))
			{
				throw new System.ArgumentException(
					String.Format( "Invalid rect string. >> {0}", rectString),
					"rectString");
			}

			return new DR( values[ 0], values[ 1], values[ 2], values[ 3]);
		}

		/// <summary>
		/// 矩形文字列を System.Drawing.Rectangle 型に変換します。
		/// </summary>
		/// <param name="rectString">
		/// 矩形文字列。
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// System.Drawing.Rectangle 型。
		/// </returns>
		public static DR ToRectangle( string rectString)
		{
			return ToRectangle( rectString, null);
		}

		/// <summary>
		/// System.Drawing.Rectangle 型を矩形文字列に変換します。
		/// </summary>
		/// <param name="rect">
		/// System.Drawing.Rectangle 型。
		/// </param>
		/// <returns>
		/// 矩形文字列。
		/// </returns>
		public static string ToString( DR rect)
		{
			return String.Format( "{0},{1},{2},{3}",
				rect.X, rect.Y, rect.Width, rect.Height);
		}
		#endregion

		#region ToInt64 long の変換。

		/// <summary>
		/// Int64文字列を long 値へ変換する。
		/// </summary>
		/// <param name="int64String">
		/// 文字列。
		/// </param>
		/// <param name="defaultValue">
		/// 既定値。
		/// <seealso cref="ToInt64(String)"/>
		/// </param>
		/// <returns>
		/// 値。
		/// </returns>
		/// <remarks>
		/// 16進数文字列は、"0x" で始まるときのみ有効。
		/// 正しい文字列。
		/// [例] 123、0x0011、+123
		/// 誤った文字列。
		/// [例] +0x0011、 123ABC
		/// </remarks>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		public static long ToInt64( string int64String, long? defaultValue)
		{
			long value;
			if ( String.IsNullOrEmpty( int64String))
			{
				if ( !defaultValue.HasValue)
				{
					if ( int64String == null)
					{
						throw new System.ArgumentNullException( "int64String", "Int64 string is null.");
					}
					else
					{
						throw new System.ArgumentException( "Int64 string is empty.", "int64String");
					}
				}
				else
				{
					value = (long) defaultValue;
				}
			}
			else
			{
				try
				{
					if ( ( int64String.Length >= 3) && ( int64String[ 0] == '0') && ( int64String[ 1] == 'x'))
					{
						value = Convert.ToInt64( int64String, 16);
					}
					else
					{
						value = Convert.ToInt64( int64String);
					}
				}
				catch ( Exception e)
				{
					if ( !defaultValue.HasValue)
					{
						throw new XmlException( e,
							"Converting failed. >> {0}", int64String);
					}
					value = (long) defaultValue;
				}
			}
			return value;
		}

		/// <summary>
		/// Int64文字列を long 値へ変換する。
		/// </summary>
		/// <param name="int64String">
		/// 文字列。
		/// </param>
		/// <returns>
		/// 値。
		/// </returns>
		/// <remarks>
		/// 16進数文字列は、"0x" で始まるときのみ有効。
		/// 正しい文字列。
		/// [例] 123、0x0011、+123
		/// 誤った文字列。
		/// [例] +0x0011、 123ABC
		/// </remarks>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		public static long ToInt64( string int64String)
		{
			return ToInt64( int64String, null);
		}

		/// <summary>
		/// long 値を文字列へ変換する。
		/// 10進数文字列に変換する。
		/// </summary>
		/// <param name="value">
		/// 値。
		/// </param>
		/// <returns>
		/// 文字列。
		/// </returns>
		public static string ToString( long value)
		{
			return String.Format( "{0}", value);
		}

		/// <summary>
		/// long 値を文字列へ変換する。
		/// 16進数文字列に変換する。
		/// </summary>
		/// <param name="value">
		/// 値。
		/// </param>
		/// <returns>
		/// 文字列。
		/// </returns>
		public static string ToHexString( long value)
		{
			return String.Format( "0x{0:X16}", value);
		}
		#endregion

		#region ToFontStyle FontStyle の変換。

		/// <summary>
		/// FontStyle 文字列を FontStyle 型に変換します。
		/// </summary>
		/// <param name="styleString">
		/// FontStyle 文字列。
		/// </param>
		/// <param name="defaultValue">
		/// 変換できない場合の既定値です。
		/// <seealso cref="ToFontStyle(string)"/>
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// FontStyle 型。
		/// </returns>
		public static WFS ToFontStyle( string styleString, WFS? defaultValue)
		{
			if ( String.IsNullOrEmpty( styleString) )
			{
				if ( !defaultValue.HasValue)
				{
					if ( styleString == null)
					{
						throw new System.ArgumentNullException( "styleString", "FontStyle string is null.");
					}
					else if ( styleString.Length == 0)
					{
						throw new System.ArgumentException( "FontStyle string is empty.", "styleString");
					}
				}
				return ( WFS) defaultValue;
			}

			if ( IsEquals( styleString, ValueNames.FontStyle.Italic))
			{
				return WFSS.Italic;
			}
			else if ( IsEquals( styleString, ValueNames.FontStyle.Normal))
			{
				return WFSS.Normal;
			}
			else if ( IsEquals( styleString, ValueNames.FontStyle.Oblique))
			{
				return WFSS.Oblique;
			}

			if ( defaultValue.HasValue)
			{
				return (WFS) defaultValue;
			}

			throw new ArgumentException(
				String.Format( "Invalid FontStyle string. >> {0}", styleString),
				"styleString");
		}

		/// <summary>
		/// FontStyle 文字列を FontStyle 型に変換します。
		/// </summary>
		/// <param name="styleString">
		/// FontStyle 文字列。
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// FontStyle 型。
		/// </returns>
		public static WFS ToFontStyle( string styleString)
		{
			return ToFontStyle( styleString, null);
		}

		/// <summary>
		/// FontStyle 型を FontStyle 文字列に変換します。
		/// </summary>
		/// <param name="style">
		/// FontStyle 型。
		/// </param>
		/// <returns>
		/// FontStyle 文字列。
		/// </returns>
		public static string ToString( WFS style)
		{
			if ( style == WFSS.Italic)
			{
				return ValueNames.FontStyle.Italic;
			}
			else if ( style == WFSS.Normal)
			{
				return ValueNames.FontStyle.Normal;
			}
			else if ( style == WFSS.Oblique)
			{
				return ValueNames.FontStyle.Oblique;
			}

			throw new ArgumentException( "Invalid FontStyle.", "style");
		}
		#endregion

		#region ToFontWeight FontWeight の変換。

		/// <summary>
		/// FontWeight 文字列を FontWeight 型に変換します。
		/// </summary>
		/// <param name="weightString">
		/// FontWeight 文字列。
		/// </param>
		/// <param name="defaultValue">
		/// 変換できない場合の既定値です。
		/// <seealso cref="ToFontWeight(string)"/>
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// FontWeight 型。
		/// </returns>
		public static WF ToFontWeight( string weightString, WF? defaultValue)
		{
			if ( String.IsNullOrEmpty( weightString) )
			{
				if ( !defaultValue.HasValue)
				{
					if ( weightString == null)
					{
						throw new System.ArgumentNullException( "weightString", "FontWeight string is null.");
					}
					else if ( weightString.Length == 0)
					{
						throw new System.ArgumentException( "FontWeight string is empty.", "weightString");
					}
				}
				return (WF) defaultValue;
			}

			if ( IsEquals( weightString, ValueNames.FontWeight.Black))
			{
				return WFWS.Black;
			}
			else if ( IsEquals( weightString, ValueNames.FontWeight.Bold))
			{
				return WFWS.Bold;
			}
			else if ( IsEquals( weightString, ValueNames.FontWeight.DemiBold))
			{
				return WFWS.DemiBold;
			}
			else if ( IsEquals( weightString, ValueNames.FontWeight.ExtraBlack))
			{
				return WFWS.ExtraBlack;
			}
			else if ( IsEquals( weightString, ValueNames.FontWeight.ExtraBold))
			{
				return WFWS.ExtraBold;
			}
			else if ( IsEquals( weightString, ValueNames.FontWeight.ExtraLight))
			{
				return WFWS.ExtraLight;
			}
			else if ( IsEquals( weightString, ValueNames.FontWeight.Heavy))
			{
				return WFWS.Heavy;
			}
			else if ( IsEquals( weightString, ValueNames.FontWeight.Light))
			{
				return WFWS.Light;
			}
			else if ( IsEquals( weightString, ValueNames.FontWeight.Medium))
			{
				return WFWS.Medium;
			}
			else if ( IsEquals( weightString, ValueNames.FontWeight.Normal))
			{
				return WFWS.Normal;
			}
			else if ( IsEquals( weightString, ValueNames.FontWeight.Regular))
			{
				return WFWS.Regular;
			}
			else if ( IsEquals( weightString, ValueNames.FontWeight.SemiBold))
			{
				return WFWS.SemiBold;
			}
			else if ( IsEquals( weightString, ValueNames.FontWeight.Thin))
			{
				return WFWS.Thin;
			}
			else if ( IsEquals( weightString, ValueNames.FontWeight.UltraBlack))
			{
				return WFWS.UltraBlack;
			}
			else if ( IsEquals( weightString, ValueNames.FontWeight.UltraBold))
			{
				return WFWS.UltraBold;
			}
			else if ( IsEquals( weightString, ValueNames.FontWeight.UltraLight))
			{
				return WFWS.UltraLight;
			}

			if ( defaultValue.HasValue)
			{
				return (WF) defaultValue;
			}

			throw new ArgumentException(
				String.Format( "Invalid FontWeight string. >> {0}", weightString),
				"weightString");
		}

		/// <summary>
		/// FontWeight 文字列を FontWeight 型に変換します。
		/// </summary>
		/// <param name="weightString">
		/// FontWeight 文字列。
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// FontWeight 型。
		/// </returns>
		public static WF ToFontWeight( string weightString)
		{
			return ToFontWeight( weightString, null);
		}

		/// <summary>
		/// FontWeight 型を FontWeight 文字列に変換します。
		/// </summary>
		/// <param name="weight">
		/// FontWeight 型。
		/// </param>
		/// <returns>
		/// FontWeight 文字列。
		/// </returns>
		public static string ToString( WF weight)
		{
			if ( weight == WFWS.Black)
			{
				return ValueNames.FontWeight.Black;
			}
			else if ( weight == WFWS.Bold)
			{
				return ValueNames.FontWeight.Bold;
			}
			else if ( weight == WFWS.DemiBold)
			{
				return ValueNames.FontWeight.DemiBold;
			}
			else if ( weight == WFWS.ExtraBlack)
			{
				return ValueNames.FontWeight.ExtraBlack;
			}
			else if ( weight == WFWS.ExtraBold)
			{
				return ValueNames.FontWeight.ExtraBold;
			}
			else if ( weight == WFWS.ExtraLight)
			{
				return ValueNames.FontWeight.ExtraLight;
			}
			else if ( weight == WFWS.Heavy)
			{
				return ValueNames.FontWeight.Heavy;
			}
			else if ( weight == WFWS.Light)
			{
				return ValueNames.FontWeight.Light;
			}
			else if ( weight == WFWS.Medium)
			{
				return ValueNames.FontWeight.Medium;
			}
			else if ( weight == WFWS.Normal)
			{
				return ValueNames.FontWeight.Normal;
			}
			else if ( weight == WFWS.Regular)
			{
				return ValueNames.FontWeight.Regular;
			}
			else if ( weight == WFWS.SemiBold)
			{
				return ValueNames.FontWeight.SemiBold;
			}
			else if ( weight == WFWS.Thin)
			{
				return ValueNames.FontWeight.Thin;
			}
			else if ( weight == WFWS.UltraBlack)
			{
				return ValueNames.FontWeight.UltraBlack;
			}
			else if ( weight == WFWS.UltraBold)
			{
				return ValueNames.FontWeight.UltraBold;
			}
			else if ( weight == WFWS.UltraLight)
			{
				return ValueNames.FontWeight.UltraLight;
			}

			throw new ArgumentException( "Invalid FontWeight.", "weight");
		}
		#endregion

		#region ToTextAlignment TextAlignment の変換。

		/// <summary>
		/// TextAlignment 文字列を TextAlignment 型に変換します。
		/// </summary>
		/// <param name="alignmentString">
		/// TextAlignment 文字列。
		/// </param>
		/// <param name="defaultValue">
		/// 変換できない場合の既定値です。
		/// <seealso cref="ToTextAlignment(string)"/>
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// TextAlignment 型。
		/// </returns>
		public static WTA ToTextAlignment( string alignmentString, WTA? defaultValue)
		{
			if ( String.IsNullOrEmpty( alignmentString) )
			{
				if ( !defaultValue.HasValue)
				{
					if ( alignmentString == null)
					{
						throw new System.ArgumentNullException( "alignmentString", "TextAlignment string is null.");
					}
					else if ( alignmentString.Length == 0)
					{
						throw new System.ArgumentException( "TextAlignment string is empty.", "alignmentString");
					}
				}
				return (WTA) defaultValue;
			}

			if ( IsEquals( alignmentString, ValueNames.TextAlignment.Left))
			{
				return WTA.Left;
			}
			if ( IsEquals( alignmentString, ValueNames.TextAlignment.Right))
			{
				return WTA.Right;
			}
			if ( IsEquals( alignmentString, ValueNames.TextAlignment.Center))
			{
				return WTA.Center;
			}
			if ( IsEquals( alignmentString, ValueNames.TextAlignment.Justify))
			{
				return WTA.Justify;
			}

			if ( defaultValue.HasValue)
			{
				return (WTA) defaultValue;
			}

			throw new System.ArgumentException(
				String.Format( "Invalid TextAlignment string. >> {0}", alignmentString),
				"alignmentString");
		}

		/// <summary>
		/// TextAlignment 文字列を TextAlignment 型に変換します。
		/// </summary>
		/// <param name="alignmentString">
		/// TextAlignment 文字列。
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// TextAlignment 型。
		/// </returns>
		public static WTA ToTextAlignment( string alignmentString)
		{
			return ToTextAlignment( alignmentString, null);
		}

		/// <summary>
		/// TextAlignment 型を TextAlignment 文字列に変換します。
		/// </summary>
		/// <param name="alignment">
		/// TextAlignment 型。
		/// </param>
		/// <returns>
		/// TextAlignment 文字列。
		/// </returns>
		public static string ToString( WTA alignment)
		{
			switch ( alignment)
			{
			case WTA.Left:
				return ValueNames.TextAlignment.Left;

			case WTA.Right:
				return ValueNames.TextAlignment.Right;

			case WTA.Center:
				return ValueNames.TextAlignment.Center;

			case WTA.Justify:
				return ValueNames.TextAlignment.Justify;
			}

			throw new ArgumentException( "Invalid TextAlignment.", "alignment");
		}
		#endregion

		#region ToDouble double の変換。

		/// <summary>
		/// 文字列を double 値に変換する。
		/// </summary>
		/// <param name="doubleString">
		/// 文字列。
		/// </param>
		/// <param name="defaultValue">
		/// 変換できない場合の既定値です。
		/// <seealso cref="ToDouble(String)"/>
		/// </param>
		/// <param name="minValue">最小値。</param>
		/// <param name="maxValue">最大値。</param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// double 値。
		/// </returns>
		public static double ToDouble( string doubleString, double? defaultValue,
			double? minValue, double? maxValue)
		{
			double value;
			if ( String.IsNullOrEmpty( doubleString))
			{
				if ( !defaultValue.HasValue)
				{
					if ( doubleString == null)
					{
						throw new System.ArgumentNullException( "doubleString", "Double string is null.");
					}
					else
					{
						throw new System.ArgumentException( "Double string is empty.", "doubleString");
					}
				}
				else
				{
					value = (double) defaultValue;
				}
			}
			else
			{
				try
				{
					value = Convert.ToDouble( doubleString, CI.GetCultureInfo( "en-US"));
					if ( minValue.HasValue)
					{
						value = Math.Max( value, (double) minValue);
					}

					if ( maxValue.HasValue)
					{
						value = Math.Min( value, (double) maxValue);
					}
				}
				catch ( Exception e)
				{
					if ( !defaultValue.HasValue)
					{
						throw new XmlException( e,
							"Converting failed. >> {0}", doubleString);
					}
					value = (double) defaultValue;
				}
			}
			return value;
		}

		/// <summary>
		/// 文字列を double 値に変換する。
		/// </summary>
		/// <param name="doubleString">
		/// 文字列。
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// double 値。
		/// </returns>
		public static double ToDouble( string doubleString)
		{
			return ToDouble( doubleString, null, null, null);
		}

		/// <summary>
		/// 文字列を double 値に変換する。
		/// </summary>
		/// <param name="doubleString">
		/// 文字列。
		/// </param>
		/// <param name="defaultValue">
		/// 既定値。
		/// <seealso cref="ToDouble(String)"/>
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// double 値。
		/// </returns>
		public static double ToDouble( string doubleString, double defaultValue)
		{
			return ToDouble( doubleString, defaultValue, null, null);
		}

		/// <summary>
		/// double 値を文字列へ変換する。
		/// </summary>
		/// <param name="value">
		/// double 値。
		/// </param>
		/// <param name="precision">
		/// 精度。
		/// </param>
		/// <returns>
		/// 文字列。
		/// </returns>
		public static string ToString( double value, int? precision)
		{
			CultureInfo ci = CI.GetCultureInfo( "en-US");
			if ( precision.HasValue)
			{
				return String.Format( ci, String.Format( "{0}:F{1}}}", "{0", (int) precision.Value), value);
			}
			return value.ToString( ci);
		}

		/// <summary>
		/// double 値を文字列へ変換する。
		/// </summary>
		/// <param name="value">
		/// double 値。
		/// </param>
		/// <returns>
		/// 文字列。
		/// </returns>
		public static string ToString( double value)
		{
			return ToString( value, null);
		}

		/// <summary>
		/// float 値を文字列へ変換する。
		/// </summary>
		/// <param name="value">
		/// float 値。
		/// </param>
		/// <returns>
		/// 文字列。
		/// </returns>
		public static string ToString( float value)
		{
			return ToString( (double) value);
		}

		/// <summary>
		/// float 値を文字列へ変換する。
		/// </summary>
		/// <param name="value">
		/// float 値。
		/// </param>
		/// <param name="precision">
		/// 精度。
		/// </param>
		/// <returns>
		/// 文字列。
		/// </returns>
		public static string ToString( float value, int? precision)
		{
			return ToString( (double) value, precision);
		}
		#endregion

		#region ToBoolean bool の変換。

		/// <summary>
		/// Boolean 文字列を bool 値に変換する。
		/// </summary>
		/// <param name="valueString">
		/// Boolean文字列。
		/// </param>
		/// <param name="defaultValue">
		/// 変換できない場合の既定値です。
		/// <seealso cref="ToBoolean(String)"/>
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// bool 値。
		/// </returns>
		public static bool ToBoolean( string valueString, bool? defaultValue)
		{
			bool value;
			if ( String.IsNullOrEmpty( valueString))
			{
				if ( !defaultValue.HasValue)
				{
					if ( valueString == null)
					{
						throw new System.ArgumentNullException( "valueString", "Boolean string is null.");
					}
					else
					{
						throw new System.ArgumentException( "Boolean string is empty.", "valueString");
					}
				}
				else
				{
					value = (bool) defaultValue;
				}
			}
			else if ( IsEquals( valueString, ValueNames.Boolean.True))
			{
				value = true;
			}
			else if ( IsEquals( valueString, ValueNames.Boolean.False))
			{
				value = false;
			}
			else
			{
				if ( !defaultValue.HasValue)
				{
					throw new System.ArgumentException(
						String.Format( "Invalid boolean string. >> {0}", valueString),
						"valueString");
				}
				value = (bool) defaultValue;
			}

			return value;
		}

		/// <summary>
		/// Boolean 文字列を bool 値に変換する。
		/// </summary>
		/// <param name="valueString">
		/// Boolean文字列。
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// bool 値。
		/// </returns>
		public static bool ToBoolean( string valueString)
		{
			return ToBoolean( valueString, null);
		}

		/// <summary>
		/// bool 値を Boolean 文字列に変換する。
		/// </summary>
		/// <param name="value">
		/// Booleanの値。
		/// </param>
		/// <returns>
		/// Boolean文字列。
		/// </returns>
		public static string ToString( bool value)
		{
			if ( value)
			{
				return ValueNames.Boolean.True;
			}

			return ValueNames.Boolean.False;
		}
		#endregion

		#region ToDrawingSize System.Drawing.Size の変換。

		/// <summary>
		/// サイズ文字列を System.Drawing.Size 型に変換します。
		/// </summary>
		/// <param name="sizeString">
		/// サイズ文字列。
		/// </param>
		/// <param name="defaultValue">
		/// 既定値。
		/// <seealso cref="ToDrawingSize(string)"/>
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// System.Drawing.Size 型。
		/// </returns>
		public static DSZ ToDrawingSize( string sizeString, DSZ? defaultValue)
		{
			if ( String.IsNullOrEmpty( sizeString) )
			{
				if ( !defaultValue.HasValue)
				{
					if ( sizeString == null)
					{
						throw new System.ArgumentNullException( "sizeString", "Size string is null.");
					}
					else if ( sizeString.Length == 0)
					{
						throw new System.ArgumentException( "Size string is empty.", "sizeString");
					}
				}
				return ( DSZ) defaultValue;
			}

			string[] splitted = sizeString.Split( new char[]{ ','});
			if ( splitted.Length != 2)
			{
				throw new System.ArgumentException(
					String.Format( "Invalid size string. >> {0}", sizeString),
					"sizeString");
			}

			int[] values = new int[ 2];
			try
			{
				for ( int index = 0; index < 2; index ++)
				{
					values[ index] = Convert.ToInt32( splitted[ index]);
				}
			}
			catch ( Exception e)
			{
				throw new XmlException( e,
					"Invalid size string. >> {0}", sizeString);
			}

			if ( ( values[ 0] < 0) || ( values[ 1] < 0))
			{
				throw new System.ArgumentException(
					String.Format( "Invalid size string. >> {0}", sizeString),
					"sizeString");
			}

			return new DSZ( values[ 0], values[ 1]);
		}

		/// <summary>
		/// サイズ文字列を System.Drawing.Size 型に変換します。
		/// </summary>
		/// <param name="sizeString">
		/// サイズ文字列。
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// System.Drawing.Size 型。
		/// </returns>
		public static DSZ ToDrawingSize( string sizeString)
		{
			return ToDrawingSize( sizeString, null);
		}

		/// <summary>
		/// System.Drawing.Size 型をサイズ文字列に変換します。
		/// </summary>
		/// <param name="size">
		/// System.Drawing.Size 型。
		/// </param>
		/// <returns>
		/// サイズ文字列。
		/// </returns>
		public static string ToString( DSZ size)
		{
			return String.Format( "{0},{1}", size.Width, size.Height);
		}
		#endregion

		/// <summary>
		/// 時間文字列をtick値(100ns単位の値)へ変換する。
		/// </summary>
		/// <param name="timeString">
		/// 時間文字列。
		/// </param>
		/// <exception cref="XmlException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// 値。
		/// </returns>
		/// <remarks>
		/// 時間文字列は、[-][hh:]mm:ss[.nnnnnnn]で行う。
		/// 正しい文字列。
		/// [例] 12:13:59.0123456、-12:13:59.0123456、+12:13:59.0123456、12:13:59、11:13:59.、12.09
		/// 誤った文字列。
		/// [例] +-11:13、 11..09
		/// </remarks>
		public static long ToTickTime( string timeString)
		{
			return ToTickTime( timeString, null);
		}

		// --------------------------------------------
		/// <summary>
		/// 時間文字列をtick値(100ns単位の値)へ変換する。
		/// </summary>
		/// <param name="timeString">
		/// 時間文字列。
		/// </param>
		/// <param name="defaultValue">
		/// 既定値。
		/// <seealso cref="ToTickTime(string)"/>
		/// </param>
		/// <exception cref="XmlException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// 値。
		/// </returns>
		/// <remarks>
		/// 時間文字列は、[-][hh:]mm:ss[.nnnnnnn]で行う。
		/// 正しい文字列。
		/// [例] 12:13:59.0123456、-12:13:59.0123456、+12:13:59.0123456、12:13:59、11:13:59.、12.09
		/// 誤った文字列。
		/// [例] +-11:13、 11..09
		/// </remarks>
		public static long ToTickTime( string timeString, long? defaultValue)
		{
			if ( String.IsNullOrEmpty( timeString) )
			{
				if ( !defaultValue.HasValue)
				{
					if ( timeString == null)
					{
						throw new System.ArgumentNullException( "timeString", "Time string is null.");
					}
					else if ( timeString.Length == 0)
					{
						throw new System.ArgumentException( "Time string is empty.", "timeString");
					}
				}
				return ( long) defaultValue;
			}

			long value = 0;
			bool negativeValue = false;
			char[] argv = timeString.ToCharArray();
			if ( argv.Length >= 1)
			{
				if ( argv[ 0] == '-')
				{
					negativeValue = true;
					timeString = timeString.Substring( 1);
				}
				else if ( argv[ 0] == '+')
				{
					negativeValue = false;
					timeString = timeString.Substring( 1);
				}
			}

			string[] split1 = timeString.Split( new char[]{ '.'});
			if ( ( split1.Length == 0) || ( split1.Length > 2))
			{
				throw new System.ArgumentException( "Invalid time format.", "timeString");
			}

			int hours = 0;
			int minites = 0;
			int seconds = 0;

			string[] split2 = split1[ 0].Split( new char[]{ ':'});
			foreach ( string splitted in split2)
			{
				if ( !IsDigit( splitted))
				{
					throw new System.ArgumentException( "Not digit string.", "timeString");
				}
			}

			if ( split2.Length == 1)
			{
				seconds = Int32.Parse( split2[ 0]);
			}
			else if ( split2.Length == 2)
			{
				minites = Int32.Parse( split2[ 0]);
				seconds = Int32.Parse( split2[ 1]);
			}
			else if ( split2.Length == 3)
			{
				hours = Int32.Parse( split2[ 0]);
				minites = Int32.Parse( split2[ 1]);
				seconds = Int32.Parse( split2[ 2]);
			}
			else
			{
				throw new System.ArgumentException( "Invalid time format.", "timeString");
			}

			value = ( hours * 3600 + minites * 60 + seconds) * 10000000L;

			if ( split1.Length > 1)
			{
				string string100ns = split1[ 1];
				if ( !IsDigit( string100ns))
				{
					throw new System.ArgumentException( "Not digit string.", "timeString");
				}

				if ( string100ns.Length > 7)
				{
					string100ns = string100ns.Substring( 0, 7);
				}

				string100ns = string100ns.PadRight( 7, '0');

				value += Int64.Parse( string100ns);
			}

			if ( !negativeValue)
			{
				return value;
			}

			return ( 0L - value);
		}

		#region ToRect Rect の変換。

		// --------------------------------------------
		/// <summary>
		/// 矩形文字列を 4要素の値に変換する。
		/// </summary>
		/// <param name="rectString">
		/// 矩形文字列。
		/// </param>
		/// <param name="defaultValue">
		/// 文字列が空の場合の既定値。
		/// <seealso cref="ToRect(string)"/>
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// 4要素の値。
		/// </returns>
		// --------------------------------------------
		public static double[] ToRectValue( string rectString, WR? defaultValue)
		{
			if ( String.IsNullOrEmpty( rectString) )
			{
				if ( !defaultValue.HasValue)
				{
					if ( rectString == null)
					{
						throw new System.ArgumentNullException( "rectString", "Rect string is null.");
					}
					else if ( rectString.Length == 0)
					{
						throw new System.ArgumentException( "Rect string is empty.", "rectString");
					}
				}

				return new double[]
					{
						( (WR) defaultValue).X,
						( (WR) defaultValue).Y,
						( (WR) defaultValue).Width,
						( (WR) defaultValue).Height,
					};
			}

			string[] splitted = rectString.Split( new char[]{ ','});
			if ( splitted.Length != 4)
			{
				throw new System.ArgumentException(
					String.Format( "Invalid rect string. >> {0}", rectString),
					"rectString");
			}

			double[] values = new double[ 4];
			try
			{
				CultureInfo ci = CI.GetCultureInfo( "en-US");
				for ( int index = 0; index < 4; index ++)
				{
					values[ index] = Convert.ToDouble( splitted[ index], ci);
				}
			}
			catch ( Exception e)
			{
				throw new XmlException( e,
					"Invalid rect string. >> {0}", rectString);
			}

			return new double[]{ values[ 0], values[ 1], values[ 2], values[ 3]};
		}

		// --------------------------------------------
		/// <summary>
		/// 矩形文字列を 4要素の値に変換する。
		/// </summary>
		/// <param name="rectString">
		/// 矩形文字列。
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// 4要素の値。
		/// </returns>
		// --------------------------------------------
		public static double[] ToRectValue( string rectString)
		{
			return ToRectValue( rectString, null);
		}

		// --------------------------------------------
		/// <summary>
		/// 矩形文字列を Rect 型に変換する。
		/// </summary>
		/// <param name="rectString">
		/// 矩形文字列。
		/// </param>
		/// <param name="defaultValue">
		/// 文字列が空の場合の既定値。
		/// <seealso cref="ToRect(string)"/>
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// Rect 型。
		/// </returns>
		// --------------------------------------------
		public static WR ToRect( string rectString, WR? defaultValue)
		{
			double[] values = ToRectValue( rectString, defaultValue);
			if ( ( values[ 2] < 0) || ( values[ 3] < 0))
			{
				throw new System.ArgumentException(
					String.Format( "Invalid rect string. >> {0}", rectString),
					"rectString");
			}

			return new WR( values[ 0], values[ 1], values[ 2], values[ 3]);
		}

		// --------------------------------------------
		/// <summary>
		/// 矩形文字列を Rect 型に変換する。
		/// </summary>
		/// <param name="rectString">
		/// 矩形文字列。
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// Rect 型。
		/// </returns>
		// --------------------------------------------
		public static WR ToRect( string rectString)
		{
			return ToRect( rectString, null);
		}

		// --------------------------------------------
		/// <summary>
		/// Rect 型を矩形文字列に変換する。
		/// </summary>
		/// <param name="rect">
		/// Rect 型。
		/// </param>
		/// <param name="precision">
		/// 有効桁数。
		/// </param>
		/// <returns>
		/// 矩形文字列。
		/// </returns>
		// --------------------------------------------
		public static string ToString( WR rect, int? precision)
		{
			CultureInfo ci = CI.GetCultureInfo( "en-US");

			if ( precision.HasValue)
			{
				if ( precision.Value == 0)
				{
					return String.Format( "{0},{1},{2},{3}",
						(int) Math.Floor( rect.Left),
						(int) Math.Floor( rect.Top),
						(int) Math.Floor( rect.Width),
						(int) Math.Floor( rect.Height));
				}
				string format = String.Format( "{0}:F{1}}},{2}:F{3}}},{4}:F{5}}},{6}:F{7}}}",
					"{0", precision.Value,
					"{1", precision.Value,
					"{2", precision.Value,
					"{3", precision.Value);
				return String.Format( ci, format, rect.Left, rect.Top, rect.Width, rect.Height);
			}

			return String.Format( ci, "{0},{1},{2},{3}", rect.Left, rect.Top, rect.Width, rect.Height);
		}

		// --------------------------------------------
		/// <summary>
		/// Rect 型を矩形文字列に変換する。
		/// </summary>
		/// <param name="rect">
		/// Rect 型。
		/// </param>
		/// <returns>
		/// 矩形文字列。
		/// </returns>
		// --------------------------------------------
		public static string ToString( WR rect)
		{
			return ToString( rect, 0);
		}
		#endregion

		#region IsDigit 数値判定。

		// --------------------------------------------
		/// <summary>
		/// ０から９までの数字であるかをチェックする。
		/// </summary>
		/// <param name="digit">
		/// 数字。
		/// </param>
		/// <returns>
		/// 結果。
		/// </returns>
		// --------------------------------------------
		public static bool IsDigit( string digit)
		{
			for ( int index = 0; index < digit.Length; index ++)
			{
				if ( !Char.IsDigit( digit, index))
				{
					return false;
				}
			}

			return true;
		}
		#endregion

		#region IsEquals 文字列比較

		// --------------------------------------------
		/// <summary>
		/// 大文字小文字を区別せずに文字列が同じかを調べる。
		/// </summary>
		/// <param name="s1">
		/// 文字列１。
		/// </param>
		/// <param name="s2">
		/// 文字列２。
		/// </param>
		/// <returns>
		/// 文字列がことなればfalse。
		/// </returns>
		// --------------------------------------------
		public static bool IsEquals( string s1, string s2)
		{
			return String.Compare( s1, s2, true) == 0;
		}
		#endregion

		#region ToVector Vector の変換。

		// --------------------------------------------
		/// <summary>
		/// ベクトル文字列を Vector 型に変換する。
		/// </summary>
		/// <param name="vectorString">
		/// ベクトル文字列。
		/// </param>
		/// <param name="defaultValue">
		/// 既定値。
		/// <seealso cref="ToVector(string)"/>
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// Vector 型。
		/// </returns>
		// --------------------------------------------
		public static WV ToVector( string vectorString, WV? defaultValue)
		{
			if ( String.IsNullOrEmpty( vectorString) )
			{
				if ( !defaultValue.HasValue)
				{
					if ( vectorString == null)
					{
						throw new System.ArgumentNullException( "vectorString", "Vector string is null.");
					}
					else if ( vectorString.Length == 0)
					{
						throw new System.ArgumentException( "Vector string is empty.", "vectorString");
					}
				}
				return (WV) defaultValue;
			}

			string[] splitted = vectorString.Split( new char[]{ ','});
			if ( splitted.Length != 2)
			{
				throw new System.ArgumentException(
					String.Format( "Invalid vector string. >> {0}", vectorString),
					"vectorString");
			}

			double[] values = new double[ 2];
			try
			{
				CultureInfo ci = CI.GetCultureInfo( "en-US");
				for ( int index = 0; index < 2; index ++)
				{
					values[ index] = Convert.ToDouble( splitted[ index], ci);
				}
			}
			catch ( Exception e)
			{
				throw new XmlException( e,
					"Invalid vector string. >> {0}", vectorString);
			}

			return new WV( values[ 0], values[ 1]);
		}

		// --------------------------------------------
		/// <summary>
		/// ベクトル文字列を Vector 型に変換する。
		/// </summary>
		/// <param name="vectorString">
		/// ベクトル文字列。
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// Vector 型。
		/// </returns>
		// --------------------------------------------
		public static WV ToVector( string vectorString)
		{
			return ToVector( vectorString, null);
		}

		// --------------------------------------------
		/// <summary>
		/// Vector 型をベクトル文字列に変換する。
		/// </summary>
		/// <param name="vector">
		/// Vector 型。
		/// </param>
		/// <returns>
		/// ベクトル文字列。
		/// </returns>
		// --------------------------------------------
		public static string ToString( WV vector)
		{
			return ToString( vector, 0);
		}

		// --------------------------------------------
		/// <summary>
		/// Vector 型をベクトル文字列に変換する。
		/// </summary>
		/// <param name="vector">
		/// Vector 型。
		/// </param>
		/// <param name="precision">
		/// 精度。
		/// </param>
		/// <returns>
		/// ベクトル文字列。
		/// </returns>
		// --------------------------------------------
		public static string ToString( WV vector, int? precision)
		{
			CultureInfo ci = CI.GetCultureInfo( "en-US");

			if ( precision.HasValue)
			{
				if ( precision.Value == 0)
				{
					return String.Format( "{0},{1}",
						(int) Math.Floor( vector.X),
						(int) Math.Floor( vector.Y));
				}
				string format = String.Format( "{0}:F{1}}},{2}:F{3}}}", "{0", precision.Value, "{1", precision.Value);
				return String.Format( ci, format, vector.X, vector.Y);
			}

			return String.Format( ci, "{0},{1}", vector.X, vector.Y);
		}
		#endregion

		#region ToSize Size の変換。

		// --------------------------------------------
		/// <summary>
		/// サイズ文字列を Size 型へ変換する。
		/// </summary>
		/// <param name="sizeString">
		/// サイズ文字列。
		/// </param>
		/// <param name="defaultValue">
		/// 文字列が空の場合の既定値。
		/// <seealso cref="ToSize(string)"/>
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// Size 型。
		/// </returns>
		// --------------------------------------------
		public static WSZ ToSize( string sizeString, WSZ? defaultValue)
		{
			if ( String.IsNullOrEmpty( sizeString) )
			{
				if ( !defaultValue.HasValue)
				{
					if ( sizeString == null)
					{
						throw new System.ArgumentNullException( "sizeString", "Size string is null.");
					}
					else if ( sizeString.Length == 0)
					{
						throw new System.ArgumentException( "Size string is empty.", "sizeString");
					}
				}
				return (WSZ) defaultValue;
			}

			string[] splitted = sizeString.Split( new char[]{ ','});
			if ( splitted.Length != 2)
			{
				throw new System.ArgumentException(
					String.Format( "Invalid size string. >> {0}", sizeString),
					"sizeString");
			}

			double[] values = new double[ 2];
			try
			{
				CultureInfo ci = CI.GetCultureInfo( "en-US");
				for ( int index = 0; index < 2; index ++)
				{
					values[ index] = Convert.ToDouble( splitted[ index], ci);
				}
			}
			catch ( Exception e)
			{
				throw new XmlException( e,
					"Invalid size string. >> {0}", sizeString);
			}

			if ( ( values[ 0] < 0) || ( values[ 1] < 0))
			{
				throw new System.ArgumentException(
					String.Format( "Invalid size string. >> {0}", sizeString),
					"sizeString");
			}

			return new WSZ( values[ 0], values[ 1]);
		}

		// --------------------------------------------
		/// <summary>
		/// サイズ文字列を Size 型に変換する。
		/// </summary>
		/// <param name="sizeString">
		/// サイズ文字列。
		/// </param>
		/// <exception cref="System.FormatException">
		/// 変換できない文字列。
		/// </exception>
		/// <returns>
		/// Size 型。
		/// </returns>
		// --------------------------------------------
		public static WSZ ToSize( string sizeString)
		{
			return ToSize( sizeString, null);
		}

		// --------------------------------------------
		/// <summary>
		/// Size 型をサイズ文字列に変換する。
		/// </summary>
		/// <param name="size">
		/// Size 型。
		/// </param>
		/// <returns>
		/// サイズ文字列。
		/// </returns>
		// --------------------------------------------
		public static string ToString( WSZ size)
		{
			return ToString( size, 0);
		}

		// --------------------------------------------
		/// <summary>
		/// Size 型をサイズ文字列に変換する。
		/// </summary>
		/// <param name="size">
		/// Size 型。
		/// </param>
		/// <param name="precision">
		/// 精度。
		/// </param>
		/// <returns>
		/// サイズ文字列。
		/// </returns>
		// --------------------------------------------
		public static string ToString( WSZ size, int? precision)
		{
			CultureInfo ci = CI.GetCultureInfo( "en-US");

			if ( precision.HasValue)
			{
				if ( precision.Value == 0)
				{
					return String.Format( "{0},{1}", (int) Math.Floor( size.Width), (int) Math.Floor( size.Height));
				}

				string format = String.Format( "{0}:F{1}}},{2}:F{3}}}", "{0", precision.Value, "{1", precision.Value);
				return String.Format( ci, format, size.Width, size.Height);
			}

			return String.Format( ci, "{0},{1}", size.Width, size.Height);
		}
		#endregion
		#region ValueNames

		// --------------------------------------------
		/// <summary>
		/// 値の文字列定義。
		/// </summary>
		// --------------------------------------------
		public class ValueNames
		{
			#region Boolean

			// --------------------------------------------
			/// <summary>
			/// Booleanの文字列定義。
			/// </summary>
			/// <seealso cref="ToString(bool)"/>
			// --------------------------------------------
			public class Boolean
			{
				/// <summary>
				/// Trueの文字列。
				/// </summary>
				public static string True
				{
					get
					{
						return "True";
					}
				}

				/// <summary>
				/// Falseの文字列。
				/// </summary>
				public static string False
				{
					get
					{
						return "False";
					}
				}
			}
			#endregion

			#region TextAlignment

			// --------------------------------------------
			/// <summary>
			/// TextAlignmentの文字列定義。
			/// </summary>
			/// <seealso cref="ToString(WTA)"/>
			// --------------------------------------------
			public class TextAlignment
			{
				/// <summary>
				/// Leftの文字列。
				/// </summary>
				public static string Left
				{
					get
					{
						return "Left";
					}
				}

				/// <summary>
				/// Rightの文字列。
				/// </summary>
				public static string Right
				{
					get
					{
						return "Right";
					}
				}

				/// <summary>
				/// Centerの文字列。
				/// </summary>
				public static string Center
				{
					get
					{
						return "Center";
					}
				}

				/// <summary>
				/// Justifyの文字列。
				/// </summary>
				public static string Justify
				{
					get
					{
						return "Justify";
					}
				}
			}
			#endregion

			#region FontWeight

			// --------------------------------------------
			/// <summary>
			/// FontWeightの文字列定義。
			/// </summary>
			/// <seealso cref="ToString(WF)"/>
			// --------------------------------------------
			public class FontWeight
			{
				/// <summary>
				/// Blackの文字列。
				/// </summary>
				public static string Black
				{
					get
					{
						return "Black";
					}
				}

				/// <summary>
				/// Boldの文字列。
				/// </summary>
				public static string Bold
				{
					get
					{
						return "Bold";
					}
				}

				/// <summary>
				/// DemiBoldの文字列。
				/// </summary>
				public static string DemiBold
				{
					get
					{
						return "DemiBold";
					}
				}

				/// <summary>
				/// ExtraBlackの文字列。
				/// </summary>
				public static string ExtraBlack
				{
					get
					{
						return "ExtraBlack";
					}
				}

				/// <summary>
				/// ExtraBoldの文字列。
				/// </summary>
				public static string ExtraBold
				{
					get
					{
						return "ExtraBold";
					}
				}

				/// <summary>
				/// ExtraLightの文字列。
				/// </summary>
				public static string ExtraLight
				{
					get
					{
						return "ExtraLight";
					}
				}

				/// <summary>
				/// Heavyの文字列。
				/// </summary>
				public static string Heavy
				{
					get
					{
						return "Heavy";
					}
				}

				/// <summary>
				/// Lightの文字列。
				/// </summary>
				public static string Light
				{
					get
					{
						return "Light";
					}
				}

				/// <summary>
				/// Mediumの文字列。
				/// </summary>
				public static string Medium
				{
					get
					{
						return "Medium";
					}
				}

				/// <summary>
				/// Normalの文字列。
				/// </summary>
				public static string Normal
				{
					get
					{
						return "Normal";
					}
				}

				/// <summary>
				/// Regularの文字列。
				/// </summary>
				public static string Regular
				{
					get
					{
						return "Regular";
					}
				}

				/// <summary>
				/// SemiBoldの文字列。
				/// </summary>
				public static string SemiBold
				{
					get
					{
						return "SemiBold";
					}
				}

				/// <summary>
				/// Thinの文字列。
				/// </summary>
				public static string Thin
				{
					get
					{
						return "Thin";
					}
				}

				/// <summary>
				/// UltraBlackの文字列。
				/// </summary>
				public static string UltraBlack
				{
					get
					{
						return "UltraBlack";
					}
				}

				/// <summary>
				/// UltraBoldの文字列。
				/// </summary>
				public static string UltraBold
				{
					get
					{
						return "UltraBold";
					}
				}

				/// <summary>
				/// UltraLightの文字列。
				/// </summary>
				public static string UltraLight
				{
					get
					{
						return "UltraLight";
					}
				}
			}
			#endregion

			#region FontStyle

			// --------------------------------------------
			/// <summary>
			/// FontStyleの文字列定義。
			/// </summary>
			/// <seealso cref="ToString(WFS)"/>
			// --------------------------------------------
			public class FontStyle
			{
				/// <summary>
				/// Italicの文字列。
				/// </summary>
				public static string Italic
				{
					get
					{
						return "Italic";
					}
				}

				/// <summary>
				/// Normalの文字列。
				/// </summary>
				public static string Normal
				{
					get
					{
						return "Normal";
					}
				}

				/// <summary>
				/// Obliqueの文字列。
				/// </summary>
				public static string Oblique
				{
					get
					{
						return "Oblique";
					}
				}
			}
			#endregion

			#region ClippingType

			// --------------------------------------------
			/// <summary>
			/// ClippingTypeの文字列定義。
			/// </summary>
			// --------------------------------------------
			public class ClippingType
			{
				/// <summary>
				/// Noneの文字列。
				/// </summary>
				public static string None
				{
					get
					{
						return "None";
					}
				}

				/// <summary>
				/// Rectangleの文字列。
				/// </summary>
				public static string Rectangle
				{
					get
					{
						return "Rectangle";
					}
				}

				/// <summary>
				/// Ellipseの文字列。
				/// </summary>
				public static string Ellipse
				{
					get
					{
						return "Ellipse";
					}
				}

				/// <summary>
				/// Pathの文字列。
				/// </summary>
				public static string Path
				{
					get
					{
						return "Path";
					}
				}
			}
			#endregion

			#region InterpolationType

			// --------------------------------------------
			/// <summary>
			/// InterpolationTypeの文字列定義。
			/// </summary>
			// --------------------------------------------
			public class InterpolationType
			{
				/// <summary>
				/// Discreteの文字列。
				/// </summary>
				public static string Discrete
				{
					get
					{
						return "Discrete";
					}
				}

				/// <summary>
				/// Linearの文字列。
				/// </summary>
				public static string Linear
				{
					get
					{
						return "Linear";
					}
				}

				/// <summary>
				/// Splineの文字列。
				/// </summary>
				public static string Spline
				{
					get
					{
						return "Spline";
					}
				}
			}
			#endregion
		}
		#endregion
	}
}
