using System;
using System.Linq.Expressions;

namespace WpfApplicationFramework.Model.Settings
{
	/// <summary>
	/// <see cref="SettingsProperty"/> の拡張メソッドを提供する。
	/// </summary>
	public static class SettingsPropertyExtensions
	{
		/// <summary>
		/// <see cref="SettingsProperty.ID"/> が指定したプロパティの <see cref="SettingsPropertyHelper.GetPropertyID{T}"/> メソッドが返す値と等しいかどうかを判断する。
		/// </summary>
		/// <typeparam name="T">プロパティの型。</typeparam>
		/// <param name="prop">判定する設定プロパティ。</param>
		/// <param name="propExpression">プロパティのラムダ式。</param>
		/// <returns><see cref="SettingsProperty.ID"/> が指定したプロパティの <see cref="SettingsPropertyHelper.GetPropertyID{T}"/> が返す値と等しい場合は true、等しくない場合は false。</returns>
		public static bool IsEqualsID<T>(this SettingsProperty prop, Expression<Func<T>> propExpression)
		{
			string id;
			id = SettingsPropertyHelper.GetPropertyID(propExpression);
			return prop.ID == id;
		}
	}
}
