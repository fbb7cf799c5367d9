/*
 * A settings model: reports each change of a user setting's value.
 */
using System;

namespace WpfApplicationFramework.Model.Settings
{
    public interface ISettingsModel : IModel
    {
        event EventHandler<SettingsPropertyValueChangedEventArgs> SettingsPropertyValueChanged;
    }
}
