namespace WpfApplicationFramework.View {
	using System.Windows;
	using System.Windows.Data;
    using System;
    using System.Windows.Media;
    using System.Collections.Generic;
    using System.Windows.Controls;

	#region Visibility/True/False

	/// <summary>
	/// 論理値を <see cref="Visibility"/> 列挙型に変換するコンバーターを定義します。
	/// </summary>
	[ValueConversion(typeof(bool), typeof(Visibility))]
	public class BooleanVisibilityValueConverter : ValueConverterBase {
		/// <summary>
		/// <see cref="IValueConverter"/> インターフェイスの <see cref="IValueConverter.Convert"/> メソッドを実装します。
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			try {
				var b = (bool)value;
				var prm = parameter as string;
				if (!string.IsNullOrEmpty(prm) && 0 == string.Compare(prm, "Hidden", true)) {
					return b ? Visibility.Visible : Visibility.Hidden;
				} else {
					return b ? Visibility.Visible : Visibility.Collapsed;
				}
			}
			catch (Exception) {
				return Visibility.Visible;
			}
		}
		/// <summary>
		/// <see cref="IValueConverter"/> インターフェイスの <see cref="IValueConverter.ConvertBack"/> メソッドを実装します。
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		protected override object OnConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			try {
				return ((Visibility)value) == Visibility.Visible;
			}
			catch (Exception) {
				return false;
			}
		}
	}

	/// <summary>
	/// 論理値を、その論理値の逆の値から <see cref="Visibility"/> 列挙型に変換するコンバーターを定義します。
	/// </summary>                           
	[ValueConversion(typeof(bool), typeof(Visibility))]
	public class InverseBooleanVisibilityValueConverter : ValueConverterBase {
		/// <summary>
		/// <see cref="IValueConverter"/> インターフェイスの <see cref="IValueConverter.Convert"/> メソッドを実装します。
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			try {
				var b = (bool)value;
				var prm = parameter as string;
				if (!string.IsNullOrEmpty(prm) && 0 == string.Compare(prm, "Hidden", true)) {
					return b ? Visibility.Hidden : Visibility.Visible;
				} else {
					return b ? Visibility.Collapsed : Visibility.Visible;
				}
			}
			catch (Exception) {
				return Visibility.Collapsed;
			}
		}
		/// <summary>
		/// <see cref="IValueConverter"/> インターフェイスの <see cref="IValueConverter.ConvertBack"/> メソッドを実装します。
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		protected override object OnConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			try {
				return ((Visibility)value) != Visibility.Visible;
			}
			catch (Exception) {
				return false;
			}
		}
	}

	/// <summary>
	/// 論理値を、その論理値の逆の値に変換するコンバーターを定義します。
	/// </summary>
	[ValueConversion(typeof(bool), typeof(bool))]
	public class InverseBooleanValueConverter : ValueConverterBase {
		/// <summary>
		/// <see cref="IValueConverter"/> インターフェイスの <see cref="IValueConverter.Convert"/> メソッドを実装します。
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			try {
				return !(bool)value;
			}
			catch (Exception) {
				return false;
			}
		}
		/// <summary>
		/// <see cref="IValueConverter"/> インターフェイスの <see cref="IValueConverter.ConvertBack"/> メソッドを実装します。
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		protected override object OnConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			try {
				return !(bool)value;
			}
			catch (Exception) {
				return false;
			}
		}
	}

	#endregion

	#region Enumerate/Boolean

	/// <summary>
	/// 列挙型の値との相互変換を行うコンバーターを定義します。
	/// </summary>
	[ValueConversion(typeof(Enum), typeof(bool))]
	public class EnumBooleanValueConverter : ValueConverterBase {
		/// <summary>
		/// <see cref="IValueConverter"/> インターフェイスの <see cref="IValueConverter.Convert"/> メソッドを実装します。
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			try {
				var s = parameter as string;
				if (string.IsNullOrEmpty(s)) {
					return DependencyProperty.UnsetValue;
				}
				if (!Enum.IsDefined(value.GetType(), s)) {
					return DependencyProperty.UnsetValue;
				}
				var prm = Enum.Parse(value.GetType(), s);
				return value.Equals(prm);
			}
			catch (Exception) {
				return DependencyProperty.UnsetValue;
			}
		}
		/// <summary>
		/// <see cref="IValueConverter"/> インターフェイスの <see cref="IValueConverter.ConvertBack"/> メソッドを実装します。
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		protected override object OnConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			try {
				var s = parameter as string;
				if (string.IsNullOrEmpty(s)) {
					return DependencyProperty.UnsetValue;
				}
				var b = (bool)value;
				if (!b) {
					return DependencyProperty.UnsetValue;
				}
				return Enum.Parse(targetType, s);
			}
			catch (Exception) {
				return DependencyProperty.UnsetValue;
			}
		}
	}

	/// <summary>
	/// <see cref="Color"/> 構造体のインスタンスを <see cref="SolidColorBrush"/> オブジェクトに変換するコンバーターを定義します。
	/// </summary>
	[ValueConversion(typeof(Color), typeof(SolidColorBrush))]
	public class SolidColorBrushValueConverter : ValueConverterBase {
		/// <summary>
		/// <see cref="IValueConverter"/> インターフェイスの <see cref="IValueConverter.Convert"/> メソッドを実装します。
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		protected override object OnConvert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			try {
				var color = (Color)value;
				return new SolidColorBrush(color);
			}
			catch (Exception) {
				return null;
			}
		}
		/// <summary>
		/// <see cref="IValueConverter"/> インターフェイスの <see cref="IValueConverter.ConvertBack"/> メソッドを実装します。
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		protected override object OnConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			try {
				var brush = value as SolidColorBrush;
				if (brush == null) {
					return null;
				}
				return brush.Color;
			}
			catch (Exception) {
				return null;
			}
		}
	}

	#endregion

	#region ViewModel Property Support

	/// <summary>
	/// <see cref="ViewModelBase"/> ViewModelオブジェクトで定義されたプロパティの情報を
	/// 保持するコレクションクラスを定義します。このクラスは継承できません。
	/// </summary>
	public sealed class ViewModelPropertyCollection : System.Collections.Generic.IEnumerable<ViewModelProperty> {
		private readonly System.Collections.Generic.Dictionary<string, ViewModelProperty> _props =
			new System.Collections.Generic.Dictionary<string,ViewModelProperty>();

		/// <summary>
		/// コレクションが示すViewModelオブジェクトを取得します。
		/// </summary>
		public IViewModel Owner { get; private set; }

		/// <summary>
		/// コレクションが保持しているViewModelPropertyオブジェクトの数を取得します。
		/// </summary>
		public int Count {
			get {
				lock (this._props) {
					return this._props.Count;
				}
			}
		}

		/// <summary>
		/// プロパティ名に該当するプロパティ情報を取得します。
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public ViewModelProperty this[string name] {
			get {
				lock (this._props) {
					ViewModelProperty prop;
					this._props.TryGetValue(name, out prop);
					return prop;
				}
			}
		}

		/// <summary>
		/// プロパティ名に該当するViewModelPropertyオブジェクトの中で、
		/// サブプロパティであるサブプロパティ名に該当するプロパティ情報を取得します。
		/// </summary>
		/// <param name="name"></param>
		/// <param name="subName"></param>
		/// <returns></returns>
		public ViewModelProperty this[string name, string subName] {
			get {
				lock (this._props) {
					ViewModelProperty prop = null;
					if (this._props.TryGetValue(name, out prop)) {
						var propCollection = prop.Value as ViewModelPropertyCollection;
						if (null != propCollection) {
							propCollection._props.TryGetValue(subName, out prop);
						} else {
							prop = null;
						}
					}
					return prop;
				}
			}
		}

		internal ViewModelPropertyCollection(IViewModel owner) {
			this.Owner = owner;
		}

		internal void Add(ViewModelProperty prop) {
			lock (this._props) {
				this._props.Add(prop.Name, prop);
			}
		}

		internal void Add(System.Reflection.PropertyInfo propInfo) {
			lock (this._props) {
				this.Add(new ViewModelProperty(this.Owner, propInfo));
			}
		}

		internal void Add(System.Reflection.PropertyInfo propInfo, string name) {
			lock (this._props) {
				this.Add(new ViewModelProperty(this.Owner, propInfo, name));
			}
		}

		internal void Clear() {
			lock (this._props) {
				this._props.Clear();
			}
		}

		/// <summary>
		/// 指定したプロパティ名のViewModelPropertyオブジェクトを含んでいるか否かを確認します。
		/// </summary>
		public bool Contains(string name) {
			lock (this._props) {
				return this._props.ContainsKey(name);
			}
		}

		internal bool Remove(string name) {
			lock (this._props) {
				return this._props.Remove(name);
			}
		}

		/// <summary>
		/// プロパティ名に該当するプロパティ情報を取得します。
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public bool TryGet(string name, out ViewModelProperty prop) {
			prop = null;
			if (string.IsNullOrEmpty(name)) {
				return false;
			}
			lock (this._props) {
				return this._props.TryGetValue(name, out prop);
			}
		}

		#region IEnumerable<ViewModelProperty> メンバ

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			lock (this._props) {
				return ((System.Collections.Generic.IEnumerable<ViewModelProperty>)this).GetEnumerator();
			}
		}

		System.Collections.Generic.IEnumerator<ViewModelProperty> IEnumerable<ViewModelProperty>.GetEnumerator() {
			lock (this._props) {
				var list = new System.Collections.Generic.List<ViewModelProperty>(this._props.Count);
				foreach (var item in this._props) {
					list.Add(item.Value);
				}
				return list.GetEnumerator();
			}
		}
		#endregion
	}

	/// <summary>
	/// ViewModelオブジェクトで定義されたプロパティの情報を保持するクラスを定義します。
	/// </summary>
	public class ViewModelProperty {
		private readonly IPropertyAccessor _accessor;

		/// <summary>
		/// ViewModelProperty クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="propInfo"></param>
		internal ViewModelProperty(IViewModel owner, System.Reflection.PropertyInfo propInfo)
			: this(owner, propInfo, null) {
		}

		/// <summary>
		/// ViewModelProperty クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="propInfo"></param>
		internal ViewModelProperty(IViewModel owner, System.Reflection.PropertyInfo propInfo, string name) {
			this.Owner = owner;
			this.Name = !string.IsNullOrEmpty(name) ? name : propInfo.Name;
			this.ActualName = propInfo.Name;
			this.ComponentType = propInfo.DeclaringType;
			this.PropertyType = propInfo.PropertyType;

			this._accessor = PropertyAccessorFactory.CreateAccessor(propInfo);
		}

		/// <summary>
		/// プロパティが属しているViewModelオブジェクトを取得します。
		/// </summary>
		public IViewModel Owner { get; private set; }

		/// <summary>
		/// プロパティ名を取得します。
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// プロパティの実際の名称を取得します。
		/// </summary>
		public string ActualName { get; private set; }

		/// <summary>
		/// プロパティの値を取得、設定します。
		/// </summary>
		public object Value {
			get {
				lock (this._accessor) {
					if (!this._accessor.HasGetAccessor) {
						throw new System.NotSupportedException("Get accessor is null.");
					}
					return this._accessor.GetValue(this.Owner);
				}
			}
			set {
				lock (this._accessor) {
					if (!this._accessor.HasSetAccessor) {
						throw new System.NotSupportedException("Set accessor is null.");
					}
					this._accessor.SetValue(this.Owner, value);
				}
			}
		}

		/// <summary>
		/// プロパティがセッターを持たない、Readonlyプロパティか否かを確認します。
		/// </summary>
		public bool IsReadOnly {
			get {
				return this._accessor.HasSetAccessor ? false : true;
			}
		}

		/// <summary>
		/// プロパティの宣言元の型を取得します。
		/// </summary>
		public Type ComponentType { get; private set; }

		/// <summary>
		/// プロパティの型を取得します。
		/// </summary>
		public Type PropertyType { get; private set; }
	}

	#endregion
}
