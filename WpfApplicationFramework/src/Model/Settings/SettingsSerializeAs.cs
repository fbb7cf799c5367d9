/*
 * How a setting's values are written in the settings file (the SerializeAs attribute).
 */
namespace WpfApplicationFramework.Model.Settings
{
    public enum SettingsSerializeAs
    {
        Unknown,
        String,
        Xml,
        Binary,
    }
}
