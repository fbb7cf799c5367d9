/*
 * The program's version, which the About dialog shows (Directory.Build.props generates no assembly info): the one the
 * code names (SettingDialog.Partial.cs). The project names no copyright holder, so the dialog's copyright line stays empty.
 */
using System.Reflection;

[assembly: AssemblyVersion("4.2.0.0")]
