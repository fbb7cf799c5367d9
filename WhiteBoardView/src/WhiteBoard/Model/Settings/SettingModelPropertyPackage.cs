using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using WpfApplicationFramework.Model.Settings;

namespace WhiteBoard.Model.Settings
{
    /// <summary>
    /// <see cref="SettingModel"/>の設定プロパティのまとまり(パッケージ)の基底クラス。
    /// 値は<see cref="SettingModel"/>のアプリケーション設定またはユーザー設定に、
    /// <see cref="SettingsPropertyHelper.GetPropertyID{T}"/>が返すIDで格納される。
    /// 値を設定すると、ユーザー設定の変更イベントが発生する。
    /// </summary>
    public abstract class SettingModelPropertyPackage
    {
        /// <summary>
        /// true:アプリケーション設定 false:ユーザー設定
        /// </summary>
        private readonly bool _isAppSettings;

        /// <summary>
        /// プロパティ名ごとの設定プロパティID
        /// </summary>
        private readonly Dictionary<string, string> _ids = new Dictionary<string, string>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="isAppSettings">true:アプリケーション設定 false:ユーザー設定</param>
        protected SettingModelPropertyPackage(bool isAppSettings)
        {
            _isAppSettings = isAppSettings;
        }

        /// <summary>
        /// 設定値を取得する。設定が無い(または読めない)場合は既定値を返す。
        /// </summary>
        /// <typeparam name="T">値の型</typeparam>
        /// <param name="defaultValue">既定値</param>
        /// <param name="propertyName">プロパティ名</param>
        /// <returns>設定値</returns>
        protected T GetValue<T>(T defaultValue, [CallerMemberName] string propertyName = null)
        {
            var model = SettingModel.Current;
            if (model == null)
            {
                return defaultValue;
            }

            var prop = model.GetSettingsProperty(_isAppSettings, GetPropertyID(propertyName));
            if (prop == null)
            {
                return defaultValue;
            }

            object value;
            try
            {
                value = prop.Value;
            }
            catch (Exception)
            {
                return defaultValue;
            }

            if (value is T)
            {
                return (T)value;
            }
            if (value == null && (object)default(T) == null)
            {
                return default(T);
            }
            return defaultValue;
        }

        /// <summary>
        /// 設定値を設定する。
        /// </summary>
        /// <typeparam name="T">値の型</typeparam>
        /// <param name="value">設定値</param>
        /// <param name="propertyName">プロパティ名</param>
        protected void SetValue<T>(T value, [CallerMemberName] string propertyName = null)
        {
            var model = SettingModel.Current;
            if (model == null)
            {
                return;
            }

            model.SetSettingsProperty(_isAppSettings, GetPropertyID(propertyName), value, typeof(T));
        }

        /// <summary>
        /// このパッケージのプロパティの設定プロパティIDを取得する。
        /// (呼び出し側が () => SettingModel.UserProperties.General.Xxx から得るIDと同じ)
        /// </summary>
        /// <param name="propertyName">プロパティ名</param>
        /// <returns>設定プロパティID</returns>
        private string GetPropertyID(string propertyName)
        {
            lock (_ids)
            {
                string id;
                if (!_ids.TryGetValue(propertyName, out id))
                {
                    var propertyInfo = GetType().GetProperty(propertyName);
                    var expression = Expression.Lambda<Func<object>>(
                        Expression.Convert(Expression.Property(Expression.Constant(this), propertyInfo), typeof(object)));
                    id = SettingsPropertyHelper.GetPropertyID(expression);
                    _ids.Add(propertyName, id);
                }
                return id;
            }
        }
    }
}
