using System;
using System.IO;
using WhiteBoard.Model.Application;
using WhiteBoard.Model.Service.Input;
using WpfApplicationFramework.Helper;
using WpfApplicationFramework.Model;
using WpfApplicationFramework.Model.Settings;

namespace WhiteBoard.Model.Settings
{
    /// <summary>
    /// 設定モデル。
    /// アプリケーション設定(<see cref="AppProperties"/>)とユーザー設定(<see cref="UserProperties"/>)を持ち、
    /// ユーザー設定を<see cref="UserConfigFileName"/>に保存する。
    /// 静的なプロパティは、最後に生成された設定モデルの値を参照する。
    /// </summary>
    [Model(NAME, AutoRegister = true)]
    public class SettingModel : SettingsModelBase
    {
        /// <summary>
        /// モデル名
        /// </summary>
        public const string NAME = "WhiteBoard.Model.Settings.SettingModel";

        /// <summary>
        /// ユーザー設定ファイル名
        /// </summary>
        private const string USER_CONFIG_FILE_NAME = "UserSettings.config";

        /// <summary>
        /// Nullable型の型名の接頭辞
        /// </summary>
        private const string NULLABLE_TYPE_NAME_PREFIX = "System.Nullable`1[";

        private static SettingModel _current;

        private static readonly UserSettingsPropertyPackage _userProperties = new UserSettingsPropertyPackage();

        private static readonly AppSettingsPropertyPackage _appProperties = new AppSettingsPropertyPackage();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SettingModel()
        {
            _current = this;
        }

        #region 静的プロパティ

        /// <summary>
        /// 静的なプロパティが参照する設定モデル
        /// </summary>
        internal static SettingModel Current
        {
            get { return _current; }
        }

        /// <summary>
        /// ユーザー設定
        /// </summary>
        public static UserSettingsPropertyPackage UserProperties
        {
            get { return _userProperties; }
        }

        /// <summary>
        /// アプリケーション設定
        /// </summary>
        public static AppSettingsPropertyPackage AppProperties
        {
            get { return _appProperties; }
        }

        /// <summary>
        /// ユーザー設定ファイルのパス
        /// </summary>
        public static string UserConfigFileName
        {
            get { return Path.Combine(ApplicationModel.AppDataDirectoryPath, USER_CONFIG_FILE_NAME); }
        }

        /// <summary>
        /// 設定ダイアログを最後に開いた日時
        /// </summary>
        public static DateTime LastSettingDialogAccess
        {
            get;
            set;
        }

        #endregion

        #region 静的メソッド

        /// <summary>
        /// タッチフレームの接続に合わせて、メニュータブの自動非表示を切り替える。
        /// 接続中は自動非表示を無効にして元の設定を退避し、切断されたら退避した設定に戻す。
        /// </summary>
        public static void CheckTalnobexTouchFrame()
        {
            var general = UserProperties.General;
            if (PenTouchMonitorUtil.IsTouchFrameDeviceConnected())
            {
                if (general.IsPrevMenuTabAutoHideEnabled < 0)
                {
                    general.IsPrevMenuTabAutoHideEnabled = general.IsMenuTabAutoHideEnabled ? 1 : 0;
                    general.IsMenuTabAutoHideEnabled = false;
                }
            }
            else if (general.IsPrevMenuTabAutoHideEnabled >= 0)
            {
                general.IsMenuTabAutoHideEnabled = general.IsPrevMenuTabAutoHideEnabled != 0;
                general.IsPrevMenuTabAutoHideEnabled = -1;
            }
        }

        /// <summary>
        /// タッチフレームが接続されているかどうか
        /// </summary>
        /// <returns>true:接続 false:切断</returns>
        public static bool CheckMinatoTouchFrame()
        {
            return PenTouchMonitorUtil.IsTouchFrameDeviceConnected();
        }

        #endregion

        #region 設定ファイルの読み込み

        /// <summary>
        /// 型名から型を取得する(Nullable型: System.Nullable`1[要素の型名])
        /// </summary>
        /// <param name="typeName">型名</param>
        /// <returns>型。取得できない場合はnull。</returns>
        protected override Type OnGetType(string typeName)
        {
            if (typeName.StartsWith(NULLABLE_TYPE_NAME_PREFIX, StringComparison.Ordinal) && typeName.EndsWith("]", StringComparison.Ordinal))
            {
                string underlyingTypeName = typeName.Substring(NULLABLE_TYPE_NAME_PREFIX.Length, typeName.Length - NULLABLE_TYPE_NAME_PREFIX.Length - 1);
                Type underlyingType = new TypeGenerator().GetType(underlyingTypeName);
                if (underlyingType != null && underlyingType.IsValueType)
                {
                    return typeof(Nullable<>).MakeGenericType(underlyingType);
                }
            }
            return base.OnGetType(typeName);
        }

        /// <summary>
        /// 値の文字列から値を取得する(Nullable型は要素の型の値として読む)
        /// </summary>
        /// <param name="type">値の型</param>
        /// <param name="valueString">値の文字列</param>
        /// <param name="serializeAs">保存形式</param>
        /// <returns>値</returns>
        protected override object OnDeserializeValue(Type type, string valueString, SettingsSerializeAs serializeAs)
        {
            return base.OnDeserializeValue(Nullable.GetUnderlyingType(type) ?? type, valueString, serializeAs);
        }

        #endregion
    }
}
