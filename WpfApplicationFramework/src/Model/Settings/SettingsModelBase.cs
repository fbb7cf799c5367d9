/*
 * Holds application and user settings as two property collections filled from XML files of the
 * form Configuration > AppSettings/UserSettings > Setting > Value. Load reads a file into either
 * or both collections and remembers its path, so Reload can clear the collections and read every
 * remembered file again, followed by the user settings file. Save writes only the user collection
 * to UserSettingFileName. Reading keeps each property's raw value strings, and DeserializeProperty
 * turns them into typed values later. The virtual On* methods let subclasses change how values and
 * type names are written and read. Static helpers find a named model through IApplicationService
 * and pass calls on to it.
 */
#region Using Directives
using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Xml;

using WpfApplicationFramework.Helper;
using WpfApplicationFramework.Service;
using WpfApplicationFramework.Service.Application;
#endregion

namespace WpfApplicationFramework.Model.Settings
{
    /// <summary>
    /// Abstract base for a settings model; subclasses get XML persistence and may override the
    /// virtual hooks to handle more value types.
    /// </summary>
    public abstract class SettingsModelBase : ModelBase, ISettingsModel
    {
        /// <summary>
        /// Resolves Type attribute names while a file is being read; it is created at the start of
        /// LoadSettingFile and set back to null in its finally block, so it is non-null only during
        /// deserialization.
        /// </summary>
        private TypeGenerator _typeGenerator;

        /// <summary>
        /// Remembers the last model found by GetSettingsModel without keeping it alive, so repeated
        /// static calls for the same model name skip the service lookup.
        /// </summary>
        private static WeakReference _settingsModel;

        /// <summary>
        /// Creates both collections and the loaded-file list, so none of these properties is ever
        /// null after construction.
        /// </summary>
        public SettingsModelBase()
        {
            AppSettingsProperties = new SettingsPropertyCollection(this);
            UserSettingsProperties = new SettingsPropertyCollection(this);
            LoadedFiles = new List<String>();

            // Only value changes in the user collection are forwarded, with this model as the
            // sender; changes in the application collection raise no event here.
            UserSettingsProperties.SettingsPropertyValueChanged +=
                (sender, e) =>
                    {
                        if (SettingsPropertyValueChanged != null)
                            SettingsPropertyValueChanged(this, e);
                    };
        }

        #region SettingsModelBase members

#       region Fields/Constants
        #endregion

#       region Properties
        /// <summary>
        /// Settings read from AppSettings sections; Save never writes them.
        /// </summary>
        public SettingsPropertyCollection AppSettingsProperties
        {
            get;
            private set;
        }

        /// <summary>
        /// Settings read from UserSettings sections; this is the only collection that Save
        /// persists.
        /// </summary>
        public SettingsPropertyCollection UserSettingsProperties
        {
            get;
            private set;
        }

        /// <summary>
        /// Paths passed to Load that were read without error, in load order. Contains uses ordinal
        /// string equality, so the same path written two ways is stored twice.
        /// </summary>
        public IList<String> LoadedFiles
        {
            get;
            private set;
        }

        /// <summary>
        /// File that Save writes to and that Reload reads last, after all loaded files; it may also
        /// be set without the file existing yet.
        /// </summary>
        public String UserSettingFileName
        {
            get;
            set;
        }
        #endregion

#       region Events
        /// <summary>
        /// Raised with this model as sender for each value change reported by
        /// UserSettingsProperties.
        /// </summary>
        public event EventHandler<SettingsPropertyValueChangedEventArgs> SettingsPropertyValueChanged;
        #endregion

#       region Creational Methods/Destructor
        #endregion

#       region Methods

        #region public

        /// <summary>
        /// Reads both the application and the user sections of the file.
        /// </summary>
        public void Load(String fileName)
        {
            Load(fileName, true, true);
        }

        /// <summary>
        /// Path checks run before any parsing, and the path is recorded only after LoadSettingFile
        /// returns, so a failed load is not repeated by Reload. A SettingsModelException is
        /// rethrown unchanged; every other exception is wrapped in one that keeps the original as
        /// its inner exception.
        /// </summary>
        public void Load(String fileName, Boolean app, Boolean user)
        {
            try
            {
                if (String.IsNullOrEmpty(fileName))
                    throw new ArgumentException("Invalid file name.", "fileName");

                if (!File.Exists(fileName))
                    throw new FileNotFoundException(String.Format("File not found. >> {0}", fileName));

                LoadSettingFile(fileName, app, user);

                if (!LoadedFiles.Contains(fileName))
                    LoadedFiles.Add(fileName);
            }
            catch (SettingsModelException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SettingsModelException(ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Reloads only the user settings; the application collection keeps its current contents.
        /// </summary>
        public void Reload()
        {
            Reload(false, true);
        }

        /// <summary>
        /// Clearing first matters because DeserializeSetting keeps the type and format of a
        /// property that already exists; without the clear, stale properties would survive and
        /// changed types would be ignored. Files that no longer exist are skipped rather than
        /// reported. Because later reads replace earlier value strings, the user settings file,
        /// read last, wins over any loaded file with the same IDs.
        /// </summary>
        public void Reload(Boolean app, Boolean user)
        {
            try
            {
                if (app)
                    AppSettingsProperties.Clear();
                if (user)
                    UserSettingsProperties.Clear();

                foreach (var item in LoadedFiles)
                {
                    if (!item.IsNullOrWhiteSpace() &&
                        File.Exists(item))
                        LoadSettingFile(item, app, user);
                }

                // Only the user section of this file is read, even when app is true.
                if (!UserSettingFileName.IsNullOrWhiteSpace() &&
                    File.Exists(UserSettingFileName))
                    LoadSettingFile(UserSettingFileName, false, user);
            }
            catch (SettingsModelException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SettingsModelException(ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// The parent directory is created when missing so the first save of a new user file
        /// succeeds; a bare file name has an empty directory part and skips this step.
        /// </summary>
        public void Save()
        {
            try
            {
                if (String.IsNullOrEmpty(UserSettingFileName))
                    throw new InvalidOperationException("User setting file name is invalid.");

                var dir = Path.GetDirectoryName(UserSettingFileName);
                if (!String.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                SaveSettingFile(UserSettingFileName);
            }
            catch (SettingsModelException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SettingsModelException(ex.Message, MethodBase.GetCurrentMethod(), ex);
            }
        }

        /// <summary>
        /// Returns null when the ID is unknown or the lookup throws, so callers only need to check
        /// for null.
        /// </summary>
        public SettingsProperty GetSettingsProperty(Boolean appSettings, String id)
        {
            try
            {
                SettingsProperty sp;
                var settings = appSettings ? AppSettingsProperties : UserSettingsProperties;
                settings.TryGet(id, out sp);

                return sp;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same lookup, restricted to the application collection.
        /// </summary>
        public SettingsProperty GetAppSettingsProperty(String id)
        {
            return GetSettingsProperty(true, id);
        }

        /// <summary>
        /// Same lookup, restricted to the user collection.
        /// </summary>
        public SettingsProperty GetUserSettingsProperty(String id)
        {
            return GetSettingsProperty(false, id);
        }

        /// <summary>
        /// An unknown ID adds a new property with a null initial value and the given type before
        /// the value is set, so setting a value also creates the setting. Any exception ends the
        /// call without being reported to the caller.
        /// </summary>
        public void SetSettingsProperty(Boolean appSettings, String id, Object value, Type valueType)
        {
            try
            {
                var settings = appSettings ? AppSettingsProperties : UserSettingsProperties;

                SettingsProperty sp;
                if (!settings.TryGet(id, out sp))
                {
                    // valueType may be null here, because the App/User wrappers default it to
                    // null.
                    sp = new SettingsProperty(id, null, valueType);
                    settings.Add(sp);
                }

                sp.Value = value;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes to the application collection, creating the setting if needed.
        /// </summary>
        public void SetAppSettingsProperty(String id, Object value, Type valueType = null)
        {
            SetSettingsProperty(true, id, value, valueType);
        }

        /// <summary>
        /// Writes to the user collection; the change event is raised through the forwarding handler
        /// set up in the constructor.
        /// </summary>
        public void SetUserSettingsProperty(String id, Object value, Type valueType = null)
        {
            SetSettingsProperty(false, id, value, valueType);
        }

        #endregion

        #region static

        /// <summary>
        /// Static form that first resolves the model by name; an unknown model name or any
        /// exception yields null.
        /// </summary>
        public static SettingsProperty GetSettingsProperty(String modelName, Boolean appSettings, String id)
        {
            try
            {
                var model = GetSettingsModel(modelName);
                if (model == null)
                    return null;

                return model.GetSettingsProperty(appSettings, id);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Static lookup in the named model's application collection.
        /// </summary>
        public static SettingsProperty GetAppSettingsProperty(String modelName, String id)
        {
            return GetSettingsProperty(modelName, true, id);
        }

        /// <summary>
        /// Static lookup in the named model's user collection.
        /// </summary>
        public static SettingsProperty GetUserSettingsProperty(String modelName, String id)
        {
            return GetSettingsProperty(modelName, false, id);
        }

        /// <summary>
        /// Static form of SetSettingsProperty; it does nothing when no model with that name is
        /// found.
        /// </summary>
        public static void SetSettingsProperty(String modelName, Boolean appSettings, String id, Object value, Type valueType)
        {
            try
            {
                var model = GetSettingsModel(modelName);
                if (model == null)
                    return;

                model.SetSettingsProperty(appSettings, id, value, valueType);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Static write to the named model's application collection.
        /// </summary>
        public static void SetAppSettingsProperty(String modelName, String id, Object value, Type valueType = null)
        {
            SetSettingsProperty(modelName, true, id, value, valueType);
        }

        /// <summary>
        /// Static write to the named model's user collection.
        /// </summary>
        public static void SetUserSettingsProperty(String modelName, String id, Object value, Type valueType = null)
        {
            SetSettingsProperty(modelName, false, id, value, valueType);
        }

        /// <summary>
        /// The cached model is reused only while it is still alive and its Name equals modelName;
        /// otherwise the application service is asked again. A successful lookup replaces the
        /// cache, so alternating between two names queries the service on every call.
        /// </summary>
        private static SettingsModelBase GetSettingsModel(String modelName)
        {
            // 取得設定模型
            SettingsModelBase model;
            if (_settingsModel == null)
            {
                var appSrv = ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));
                model = appSrv.GetModel<SettingsModelBase>(modelName);
            }
            else
            {
                model = _settingsModel.Target as SettingsModelBase;

                if (model == null ||
                    model.Name != modelName)
                {
                    var appSrv = ServiceProvider.Default.GetService<IApplicationService>(typeof(IApplicationService));
                    model = appSrv.GetModel<SettingsModelBase>(modelName);
                }
            }

            // A failed lookup returns before the cache is touched, so the previous cached model
            // stays.
            if (model == null)
                return null;

            _settingsModel = new WeakReference(model);

            return model;
        }
        #endregion

#       region private

        /// <summary>
        /// XML element names used when writing and reading settings files; they are matched
        /// case-insensitively on read.
        /// </summary>
        private class ElementNames
        {
            public static String Configuration { get { return "Configuration"; } }

            public static String AppSettings { get { return "AppSettings"; } }

            public static String UserSettings { get { return "UserSettings"; } }

            public static String Setting { get { return "Setting"; } }

            public static String Value { get { return "Value"; } }
        }

        /// <summary>
        /// Attribute names written on each Setting element; GetAttributeValue matches them
        /// case-insensitively.
        /// </summary>
        private class AttributeNames
        {
            public static String Version { get { return "Version"; } }

            public static String ID { get { return "ID"; } }

            public static String Type { get { return "Type"; } }

            public static String SerializeAs { get { return "SerializeAs"; } }
        }

        /// <summary>
        /// Text values used for the SerializeAs attribute when writing.
        /// </summary>
        private class ValueNames
        {
            public static String Version { get { return "Version"; } }

            public class SerializeAs
            {
                public static String Unknown { get { return "Unknown"; } }

                public static String String { get { return "String"; } }

                public static String Xml { get { return "Xml"; } }

                public static String Binary { get { return "Binary"; } }
            }
        }

        /// <summary>
        /// Builds a new document with a UTF-8 declaration, lets SerializeSetting fill it, and
        /// overwrites the file.
        /// </summary>
        private void SaveSettingFile(String fileName)
        {
            XmlDocument doc = new XmlDocument();
            XmlDeclaration d = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            doc.AppendChild(d);

            SerializeSetting(doc);

            doc.Save(fileName);
        }

        /// <summary>
        /// Writes only the UserSettings section under a new Configuration root. An override that
        /// adds more sections must still append a single root element, because the document already
        /// holds the declaration.
        /// </summary>
        protected virtual void SerializeSetting(XmlDocument doc)
        {
            XmlElement configElement = doc.CreateElement(ElementNames.Configuration);
            doc.AppendChild(configElement);

            var userSettingsElement = AddElement(doc, configElement, ElementNames.UserSettings);

            foreach (var item in UserSettingsProperties)
            {
                SerializeProperty(doc, userSettingsElement, item);
            }
        }

        /// <summary>
        /// The SerializeAs attribute is added after the try block, so it is written even when
        /// serializing the value throws, using whatever format was reached. Example: ID "Width",
        /// type System.Double, value 12.5 becomes &lt;Setting ID="Width" Type="System.Double"
        /// SerializeAs="String"&gt;&lt;Value&gt;12.5&lt;/Value&gt;&lt;/Setting&gt;.
        /// </summary>
        private void SerializeProperty(XmlDocument document, XmlElement parentElement, SettingsProperty prop)
        {
            SettingsSerializeAs serializeAs = SettingsSerializeAs.Unknown;

            XmlElement settingElement = AddElement(document, parentElement, ElementNames.Setting);
            AddAttribute(document, settingElement, AttributeNames.ID, prop.ID);
            AddAttribute(document, settingElement, AttributeNames.Type, prop.Type.ToString());

            try
            {
                List<object> valuesObjects = new List<object>();

                // A null value writes no Value element and leaves SerializeAs as Unknown. On
                // reload such a setting gets no value strings, and DeserializeProperty returns
                // null for it.
                if (prop.Value != null)
                {
                    OnSerializeProperty(prop, valuesObjects, out serializeAs);

                    // One Value element per collected item; an item whose runtime type does not
                    // match the chosen format, or any format other than String or Xml, is dropped.
                    foreach (var item in valuesObjects)
                    {
                        switch (serializeAs)
                        {
                            case SettingsSerializeAs.String:
                                var str = item as String;
                                if (str != null)
                                {
                                    var valueElement = AddElement(document, settingElement, ElementNames.Value);
                                    valueElement.InnerText = str;
                                }
                                break;
                            case SettingsSerializeAs.Xml:
                                var xml = item as XmlElement;
                                if (xml != null)
                                {
                                    var valueElement = AddElement(document, settingElement, ElementNames.Value);
                                    // Only the children of the returned element are copied, so its
                                    // own tag does not appear in the file.
                                    valueElement.InnerXml = xml.InnerXml;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch
            {
            }


            AddAttribute(document, settingElement, AttributeNames.SerializeAs, ConvertToSerializeAsString(serializeAs));
        }

        /// <summary>
        /// Array values contribute one item per element and the format reported is that of the last
        /// element; an empty array keeps Unknown. Any other value contributes exactly one item.
        /// </summary>
        protected virtual void OnSerializeProperty(SettingsProperty prop, IList<object> valuesObjects, out SettingsSerializeAs serializeAs)
        {
            serializeAs = SettingsSerializeAs.Unknown;

            if (prop.Type.IsArray)
            {
                var array = prop.Value as Array;

                for (int i = 0; i < array.Length; i++)
                {
                    valuesObjects.Add(OnSerializeValue(array.GetValue(i), out serializeAs));
                }
            }
            else
            {
                valuesObjects.Add(OnSerializeValue(prop.Value, out serializeAs));
            }
        }

        /// <summary>
        /// Formats with the en-US culture so numbers always use a period as the decimal separator,
        /// which matches the culture OnDeserializeValue parses with.
        /// </summary>
        protected virtual Object OnSerializeValue(Object value, out SettingsSerializeAs serializeAs)
        {
            serializeAs = SettingsSerializeAs.String;
            return Convert.ToString(value, CultureInfo.GetCultureInfo("en-US"));
        }

        /// <summary>
        /// When document is null, the parent's owner document is used. A null value creates an
        /// empty element with no text node.
        /// </summary>
        protected XmlElement AddElement(XmlDocument document, XmlElement parent, String name, String value)
        {
            if (document == null)
                document = parent.OwnerDocument;

            XmlElement e = document.CreateElement(name);
            parent.AppendChild(e);

            if (value != null)
            {
                XmlText t = document.CreateTextNode(value);
                e.AppendChild(t);
            }

            return e;
        }

        /// <summary>
        /// Adds an empty child element.
        /// </summary>
        protected XmlElement AddElement(XmlDocument document, XmlElement parent, string name)
        {
            return AddElement(document, parent, name, null);
        }

        /// <summary>
        /// When document is null, the element's owner document creates the attribute. Appending
        /// replaces an existing attribute of the same name on the element.
        /// </summary>
        protected XmlAttribute AddAttribute(XmlDocument document, XmlElement element, string name, string value)
        {
            if (document == null)
                document = element.OwnerDocument;

            var attribute = document.CreateAttribute(name);
            attribute.Value = value;
            element.Attributes.Append(attribute);

            return attribute;
        }

        /// <summary>
        /// Maps the format to the attribute text; any value outside String, Xml and Binary is
        /// written as "Unknown".
        /// </summary>
        private String ConvertToSerializeAsString(SettingsSerializeAs value)
        {
            switch (value)
            {
                case SettingsSerializeAs.String:
                    return ValueNames.SerializeAs.String;
                case SettingsSerializeAs.Xml:
                    return ValueNames.SerializeAs.Xml;
                case SettingsSerializeAs.Binary:
                    return ValueNames.SerializeAs.Binary;
                default:
                    return ValueNames.SerializeAs.Unknown;
            }
        }

        /// <summary>
        /// A fresh TypeGenerator per file keeps type resolution from one file separate from the
        /// next. Setting XmlResolver to null stops the parser from fetching external resources that
        /// the file refers to.
        /// </summary>
        private void LoadSettingFile(String fileName, Boolean app, Boolean user)
        {
            try
            {
                _typeGenerator = new TypeGenerator();

                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(fileName);

                DeserializeSetting(doc, app, user);
            }
            finally
            {
                _typeGenerator = null;
            }
        }

        /// <summary>
        /// The root must be named Configuration, compared case-insensitively, or the load fails.
        /// Missing AppSettings or UserSettings sections are allowed and just add nothing; if a
        /// section appears more than once, only the first is read.
        /// </summary>
        protected virtual void DeserializeSetting(XmlDocument doc, Boolean app, Boolean user)
        {
            var docElement = doc.DocumentElement;
            if (!IsEquals(docElement.Name, ElementNames.Configuration))
                throw new SettingsModelException(String.Format("<{0}> node not found.", ElementNames.Configuration));

            if (app)
            {
                var e1 = GetElement(docElement, ElementNames.AppSettings, false);
                if (e1 != null)
                {
                    var items = GetElements(e1, ElementNames.Setting);

                    foreach (var item in items)
                    {
                        DeserializeSetting(item, true);
                    }
                }
            }

            if (user)
            {
                var e2 = GetElement(docElement, ElementNames.UserSettings, false);
                if (e2 != null)
                {
                    var items = GetElements(e2, ElementNames.Setting);

                    foreach (var item in items)
                    {
                        DeserializeSetting(item, false);
                    }
                }
            }
        }

        /// <summary>
        /// Needs _typeGenerator, so it may only run from inside LoadSettingFile. GetAttributeValue
        /// throws when an attribute is absent; the checks here also reject an attribute that is
        /// present but empty.
        /// </summary>
        private void DeserializeSetting(XmlElement element, Boolean appSettings)
        {
            var settings = appSettings ? AppSettingsProperties : UserSettingsProperties;

            SettingsProperty sp;
            var id = GetAttributeValue(element, AttributeNames.ID);
            if (String.IsNullOrEmpty(id))
                throw new SettingsModelException(String.Format("<{0}> attribute value is invalid.", AttributeNames.ID));

            // When the ID already exists, its type and format are kept and the attributes of this
            // element are not read, so a later file can change a setting's values but not its
            // type.
            if (!settings.TryGet(id, out sp))
            {
                sp = new SettingsProperty(id);

                var type = GetAttributeValue(element, AttributeNames.Type);
                if (String.IsNullOrEmpty(type))
                    throw new SettingsModelException(String.Format("<{0}> attribute value is invalid.", AttributeNames.Type));

                // The TypeGenerator is tried first and OnGetType only when it returns null; if
                // both fail, the load fails.
                if ((sp.Type = _typeGenerator.GetType(type)) == null)
                {
                    if ((sp.Type = OnGetType(type)) == null)
                        throw new SettingsModelException(String.Format("<{0}> attribute value is invalid. >> {1}", AttributeNames.Type, type));
                }

                var serializeAs = GetAttributeValue(element, AttributeNames.SerializeAs);
                if (String.IsNullOrEmpty(serializeAs))
                    throw new SettingsModelException(String.Format("<{0}> attribute value is invalid.", AttributeNames.SerializeAs));

                // Unrecognized format text becomes Unknown, which later stores no value strings
                // for this setting.
                sp.SerializeAs = ConvertFromSerializeAsString(serializeAs);

                settings.Add(sp);
            }

            // Clearing first makes this file's values replace, not extend, those of an earlier
            // file.
            sp.ValueStrings.Clear();

            var es = GetElements(element, ElementNames.Value);
            switch (sp.SerializeAs)
            {
                case SettingsSerializeAs.String:
                    foreach (var item in es)
                    {
                        // String format keeps the element text; Xml format below keeps the inner
                        // markup so nested elements survive.
                        sp.ValueStrings.Add(item.InnerText);
                    }
                    break;
                case SettingsSerializeAs.Xml:
                    foreach (var item in es)
                    {
                        sp.ValueStrings.Add(item.InnerXml);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Converts the stored strings on demand. For arrays the length equals the number of
        /// strings, and an empty string leaves that slot at its default (null or zero). Example:
        /// strings "1", "", "3" for Int32[] give {1, 0, 3}. For other types only the first string
        /// is used, and no strings or an empty first string give null.
        /// </summary>
        internal Object DeserializeProperty(SettingsProperty prop)
        {
            if (prop.Type.IsArray)
            {
                var array = Array.CreateInstance(prop.Type.GetElementType(), prop.ValueStrings.Count);
                for (int i = 0; i < prop.ValueStrings.Count; i++)
                {
                    if (!String.IsNullOrEmpty(prop.ValueStrings[i]))
                    {
                        Object item = OnDeserializeValue(prop.Type.GetElementType(), prop.ValueStrings[i], prop.SerializeAs);
                        array.SetValue(item, i);
                    }
                }

                return array;
            }
            else
            {
                if (prop.ValueStrings.Count == 0 || String.IsNullOrEmpty(prop.ValueStrings[0]))
                    return null;

                return OnDeserializeValue(prop.Type, prop.ValueStrings[0], prop.SerializeAs);
            }
        }

        /// <summary>
        /// Only the String format is converted; Xml, Binary and Unknown return null. A type with no
        /// matching branch reaches the exception after the switch.
        /// </summary>
        protected virtual Object OnDeserializeValue(Type type, String valueString, SettingsSerializeAs serializeAs)
        {
            switch (serializeAs)
            {
                case SettingsSerializeAs.String:
                    Object value;
                    // When enum parsing fails, none of the branches below match an enum type, so
                    // the method throws.
                    if (type.IsEnum)
                    {
                        value = ConvertFromEnumString(type, valueString, serializeAs);
                        
                        if (value != null)
                            return value;
                    }

                    CultureInfo culture = CultureInfo.GetCultureInfo("en-US");

                    // Byte and the unsigned types pick their base with GetBase, so "0x1F" is read
                    // in base 16 as 31 while "31" is read in base 10; the signed types use the
                    // one-argument Convert overloads. Floating-point, decimal, Boolean and
                    // DateTime values use the en-US culture.
                    if (type == typeof(Boolean))
                        return Convert.ToBoolean(valueString, culture);
                    else if (type == typeof(Char))
                        return Convert.ToChar(valueString);
                    else if (type == typeof(SByte))
                        return Convert.ToSByte(valueString);
                    else if (type == typeof(Byte))
                        return Convert.ToByte(valueString, GetBase(valueString));
                    else if (type == typeof(Int16))
                        return Convert.ToInt16(valueString);
                    else if (type == typeof(Int32))
                        return Convert.ToInt32(valueString);
                    else if (type == typeof(Int64))
                        return Convert.ToInt64(valueString);
                    else if (type == typeof(UInt16))
                        return Convert.ToUInt16(valueString, GetBase(valueString));
                    else if (type == typeof(UInt32))
                        return Convert.ToUInt32(valueString, GetBase(valueString));
                    else if (type == typeof(UInt64))
                        return Convert.ToUInt64(valueString, GetBase(valueString));
                    else if (type == typeof(Single))
                        return Convert.ToSingle(valueString, culture);
                    else if (type == typeof(Double))
                        return Convert.ToDouble(valueString, culture);
                    else if (type == typeof(Decimal))
                        return Convert.ToDecimal(valueString, culture);
                    else if (type == typeof(DateTime))
                        return Convert.ToDateTime(valueString, culture);
                    else if (type == typeof(String))
                        return valueString;
                    else if (type == typeof(Point))
                        return ConvertFromPointString(valueString);
                    else if (type == typeof(Size))
                        return ConvertFromSizeString(valueString);
                    else if (type == typeof(Rect))
                        return ConvertFromRectString(valueString);
                    else if (type == typeof(Int32Rect))
                        return ConvertFromInt32RectString(valueString);
                    else if (type == typeof(Color))
                        return ConvertFromColorString(valueString);
                    break;
                default:
                    return null;
            }

            throw new SettingsModelException(String.Format("Cannot deserialize value. ValueType = {0}.", type.FullName));
        }

        /// <summary>
        /// Returns 16 only when the text starts with "0x" or "0X" followed by a hex digit. Example:
        /// "0xA" gives 16, while "0x" alone gives 10. The base-16 Convert overloads accept the "0x"
        /// prefix, so the string is passed on unchanged.
        /// </summary>
        private Int32 GetBase(String valueString)
        {
            var cs = valueString.ToCharArray();

            if (cs.Length >= 3 &&
                cs[0] == '0' &&
                Char.ToLower(cs[1]) == 'x' &&
                Uri.IsHexDigit(cs[2]))
                return 16;
            else
                return 10;
        }

        /// <summary>
        /// Same search, throwing when the child is absent.
        /// </summary>
        protected XmlElement GetElement(XmlElement parent, String name)
        {
            return GetElement(parent, name, true);
        }

        /// <summary>
        /// Returns the first direct child element whose name matches case-insensitively; text and
        /// comment nodes are skipped. With throwException false, absence yields null.
        /// </summary>
        protected XmlElement GetElement(XmlElement parent, String name, Boolean throwException)
        {
            foreach (XmlNode item in parent.ChildNodes)
            {
                if (item.NodeType == XmlNodeType.Element &&
                    String.Compare(item.Name, name, true) == 0)
                    return (XmlElement)item;
            }

            if (throwException)
                throw new SettingsModelException(String.Format("<{0}> node not found.", name));

            return null;
        }

        /// <summary>
        /// Returns all direct child elements with a case-insensitive name match, in document order;
        /// the list is empty, never null, when nothing matches.
        /// </summary>
        protected List<XmlElement> GetElements(XmlElement parent, String name)
        {
            var es = new List<XmlElement>();

            foreach (XmlNode item in parent.ChildNodes)
            {
                if (item.NodeType == XmlNodeType.Element &&
                    String.Compare(item.Name, name, true) == 0)
                    es.Add((XmlElement)item);
            }

            return es;
        }

        /// <summary>
        /// Case-insensitive form of the attribute lookup.
        /// </summary>
        protected String GetAttributeValue(XmlNode node, String name)
        {
            return GetAttributeValue(node, name, true);
        }

        /// <summary>
        /// The first matching attribute wins. A missing attribute throws, while a present but empty
        /// one returns an empty string, so callers must check for empty themselves.
        /// </summary>
        protected String GetAttributeValue(XmlNode node, String name, Boolean ignoreCase)
        {
            String value = null;

            foreach (XmlAttribute item in node.Attributes)
            {
                if (String.Compare(item.Name, name, ignoreCase) == 0)
                {
                    value = item.Value;
                    break;
                }
            }

            if (value == null)
                throw new SettingsModelException(String.Format("<{0}> attribute not found.", name));

            return value;
        }

        /// <summary>
        /// Case-insensitive string comparison.
        /// </summary>
        protected Boolean IsEquals(String s1, String s2)
        {
            return IsEquals(s1, s2, true);
        }

        /// <summary>
        /// Compares with String.Compare using the current culture.
        /// </summary>
        protected Boolean IsEquals(String s1, String s2, Boolean ignoreCase)
        {
            return String.Compare(s1, s2, ignoreCase) == 0;
        }

        /// <summary>
        /// Hex text is first turned into a decimal string of the enum's underlying type so
        /// Enum.Parse can read it. Example: "0x10" for an Int32-based enum becomes "16". Names and
        /// decimal numbers pass through unchanged, and Enum.Parse matches names case-sensitively.
        /// Any failure returns null.
        /// </summary>
        private Object ConvertFromEnumString(Type type, string valueString, SettingsSerializeAs serializeAs)
        {
            try
            {
                if (valueString.Length > 2 && valueString.Substring(0, 2).ToLower() == "0x")
                {
                    var baseType = Enum.GetUnderlyingType(type);
                    if (baseType == typeof(Byte))
                        valueString = String.Format("{0}", Convert.ToByte(valueString, 16));
                    else if (baseType == typeof(SByte))
                        valueString = String.Format("{0}", Convert.ToSByte(valueString, 16));
                    else if (baseType == typeof(Int16))
                        valueString = String.Format("{0}", Convert.ToInt16(valueString, 16));
                    else if (baseType == typeof(UInt16))
                        valueString = String.Format("{0}", Convert.ToUInt16(valueString, 16));
                    else if (baseType == typeof(Int32))
                        valueString = String.Format("{0}", Convert.ToInt32(valueString, 16));
                    else if (baseType == typeof(UInt32))
                        valueString = String.Format("{0}", Convert.ToUInt32(valueString, 16));
                    else if (baseType == typeof(Int64))
                        valueString = String.Format("{0}", Convert.ToInt64(valueString, 16));
                    else if (baseType == typeof(UInt64))
                        valueString = String.Format("{0}", Convert.ToUInt64(valueString, 16));

                }

                return Enum.Parse(type, valueString);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Expects exactly two comma-separated numbers in en-US format. Example: "10,20.5" gives
        /// Point(10, 20.5). A wrong part count throws ArgumentException, and unparsable numbers
        /// throw SettingsModelException.
        /// </summary>
        private Point ConvertFromPointString(String pointString)
        {
            if (pointString == null)
                throw new ArgumentNullException("pointString", "Point string is null.");
            if (pointString.Length == 0)
                throw new ArgumentException("Point string is empty.", "pointString");

            var cs = pointString.Split(',');
            if (cs.Length != 2)
                throw new ArgumentException(String.Format("Invalid point string. >> {0}", pointString), "pointString");

            Double[] vs = new Double[2];
            try
            {
                CultureInfo ci = CultureInfo.GetCultureInfo("en-US");
                for (int i = 0; i < 2; i++)
                {
                    vs[i] = Convert.ToDouble(cs[i], ci);
                }
            }
            catch (Exception ex)
            {
                throw new SettingsModelException(String.Format("Invalid point string. >> {0}", pointString), ex);
            }

            return new Point(vs[0], vs[1]);
        }

        /// <summary>
        /// Same "width,height" format as points, but negative values are rejected after parsing.
        /// </summary>
        private Size ConvertFromSizeString(String sizeString)
        {
            if (sizeString == null)
                throw new ArgumentNullException("sizeString", "Size string is null.");
            if (sizeString.Length == 0)
                throw new ArgumentException("Size string is empty.", "sizeString");

            var cs = sizeString.Split(',');
            if (cs.Length != 2)
                throw new ArgumentException(String.Format("Invalid size string. >> {0}", sizeString), "sizeString");

            Double[] vs = new Double[2];
            try
            {
                for (int i = 0; i < 2; i++)
                {
                    vs[i] = Convert.ToDouble(cs[i], CultureInfo.GetCultureInfo("en-US"));
                }
            }
            catch (Exception ex)
            {
                throw new SettingsModelException(String.Format("Invalid size string. >> {0}", sizeString), ex);
            }

            if (vs[0] < 0 || vs[1] < 0)
                throw new ArgumentException(String.Format("Invalid size string. >> {0}", sizeString), "sizeString");

            return new Size(vs[0], vs[1]);
        }

        /// <summary>
        /// Format is "x,y,width,height"; x and y may be negative, while a negative width or height
        /// is rejected.
        /// </summary>
        private Rect ConvertFromRectString(String rectString)
        {
            if (rectString == null)
                throw new ArgumentNullException("rectString", "Rect string is null.");
            if (rectString.Length == 0)
                throw new ArgumentException("Rect string is empty.", "rectString");

            var cs = rectString.Split(',');
            if (cs.Length != 4)
                throw new ArgumentException(String.Format("Invalid rect string. >> {0}", rectString), "rectString");

            Double[] vs = new Double[4];
            try
            {
                CultureInfo ci = CultureInfo.GetCultureInfo("en-US");
                for (int i = 0; i < 4; i++)
                {
                    vs[i] = Convert.ToDouble(cs[i], ci);
                }
            }
            catch (Exception ex)
            {
                throw new SettingsModelException(String.Format("Invalid rect string. >> {0}", rectString), ex);
            }

            if (vs[2] < 0 || vs[3] < 0)
                throw new ArgumentException(String.Format("Invalid rect string. >> {0}", rectString), "rectString");

            return new Rect(vs[0], vs[1], vs[2], vs[3]);
        }

        /// <summary>
        /// Same layout as Rect, with each part parsed as Int32; a negative width or height is
        /// rejected.
        /// </summary>
        private Int32Rect ConvertFromInt32RectString(String rectString)
        {
            if (rectString == null)
                throw new ArgumentNullException("rectString", "Rect string is null.");
            if (rectString.Length == 0)
                throw new ArgumentException("Rect string is empty.", "rectString");

            var cs = rectString.Split(',');
            if (cs.Length != 4)
                throw new ArgumentException(String.Format("Invalid rect string. >> {0}", rectString), "rectString");

            Int32[] vs = new Int32[4];
            try
            {
                for (int i = 0; i < 4; i++)
                {
                    vs[i] = Convert.ToInt32(cs[i]);
                }
            }
            catch (Exception ex)
            {
                throw new SettingsModelException(String.Format("Invalid rect string. >> {0}", rectString), ex);
            }

            if (vs[2] < 0 || vs[3] < 0)
                throw new ArgumentException(String.Format("Invalid rect string. >> {0}", rectString), "rectString");

            return new Int32Rect(vs[0], vs[1], vs[2], vs[3]);
        }

        /// <summary>
        /// Passes no default, so a null or empty string throws.
        /// </summary>
        private Color ConvertFromColorString(String colorString)
        {
            return ConvertFromColorString(colorString, null);
        }

        /// <summary>
        /// With a default, null or empty input returns it; without one, the checks inside always
        /// throw before defaultValue.Value is read.
        /// </summary>
        private Color ConvertFromColorString(String colorString, Color? defaultValue)
        {
            if (String.IsNullOrEmpty(colorString))
            {
                if (!defaultValue.HasValue)
                {
                    if (colorString == null)
                        throw new ArgumentNullException("colorString", "Color string is null.");
                    if (colorString.Length == 0)
                        throw new ArgumentException("Color string is empty.", "colorString");
                }

                return defaultValue.Value;
            }

            // "#RGB"-style short forms are rejected; only "#RRGGBB" and "#AARRGGBB" are accepted.
            if (colorString.Length < 7)
                throw new ArgumentException(String.Format("Invalid color string. >> {0}", colorString), "colorString");
            if (colorString.IndexOf('#') != 0)
                throw new ArgumentException(String.Format("Invalid color string. >> {0}", colorString), "colorString");

            var rgb = colorString.Substring(1);

            UInt32 argb = 0;
            // Six hex digits get full opacity. Example: "#336699" gives 0x336699 | 0xFF000000 =
            // 0xFF336699, so A=255, R=51, G=102, B=153. Eight digits already carry alpha first.
            if (rgb.Length == 6)
                argb = Convert.ToUInt32(rgb, 16) | (UInt32)0xFF000000;
            else if (rgb.Length == 8)
                argb = Convert.ToUInt32(rgb, 16);
            else
                throw new ArgumentException(String.Format("Invalid color string. >> {0}", colorString), "colorString");

            // Splits the packed ARGB value into bytes, with alpha in the top byte.
            return Color.FromArgb(
                (Byte)((argb & 0xFF000000) >> 24),
                (Byte)((argb & 0x00FF0000) >> 16),
                (Byte)((argb & 0x0000FF00) >> 8),
                (Byte)((argb & 0x000000FF)));
        }

        /// <summary>
        /// True when every character is a decimal digit; an empty string also gives true.
        /// </summary>
        private bool IsDigit(String digit)
        {
            for (int i = 0; i < digit.Length; i++)
            {
                if (!Char.IsDigit(digit, i))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Case-insensitive, so "xml" maps to Xml; unrecognized text maps to Unknown instead of
        /// throwing.
        /// </summary>
        private SettingsSerializeAs ConvertFromSerializeAsString(string valueString)
        {
            if (IsEquals(valueString, "String"))
            {
                return SettingsSerializeAs.String;
            }
            else if (IsEquals(valueString, "Xml"))
            {
                return SettingsSerializeAs.Xml;
            }
            else if (IsEquals(valueString, "Binary"))
            {
                return SettingsSerializeAs.Binary;
            }
            else
            {
                return SettingsSerializeAs.Unknown;
            }
        }

        /// <summary>
        /// Fallback for type names the TypeGenerator cannot resolve; returning null makes loading
        /// that setting fail.
        /// </summary>
        protected virtual Type OnGetType(string typeName)
        {
            return null;
        }

#       region Event Handlers
        #endregion

       #endregion
       #endregion
        #endregion
    }
}
