/*
 * Looks up localized strings by key in XML files found under Source. On the first lookup it reads
 * Strings.xml, chooses a locale file from its Locale entries by LCID, and loads that file once.
 * Each uncached lookup scans the loaded file's String elements, builds each id with the root's
 * Namespace prefix, and compares it with the key ignoring case. A matching element is unescaped
 * and cached under the key. Counting resources is not supported and always throws.
 */
namespace WpfApplicationFramework.Service.Application
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Markup;
    using System.Xml;

    /// <summary>
    /// Represents the string resource dictionary.
    /// </summary>
    /// <CreateDate>2010/06/10</CreateDate>
    class StringResourceDictionary : ResourceDictionaryBase
    {
        /// <summary>
        /// Loaded on first lookup and never reloaded; when no locale file matches it is an empty
        /// document with no root, so every later lookup returns null.
        /// </summary>
        private XmlDocument _document;
        /// <summary>
        /// Read from the root once; GetAttribute gives an empty string when the attribute is
        /// absent, which means ids are used without a prefix.
        /// </summary>
        private string _nsAttribute;
        /// <summary>
        /// Keyed by the caller's key, compared ignoring case in the same way as matching against
        /// ids.
        /// </summary>
        private Dictionary<string, XmlElement> _elemDict = new Dictionary<string, XmlElement>(StringComparer.CurrentCultureIgnoreCase);

        /// <summary>
        /// Initializes a new instance of the <see cref="StringResourceDictionary"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <CreateDate>2010/06/01</CreateDate>
        public StringResourceDictionary(ResourceDictionary owner)
            : base(owner, "String")
        {
        }

        #region Protected Method

        protected override int OnGetResourceCount()
        {
            var ex = new NotImplementedException("Not implemented.");
            throw new ApplicationServiceException(ex.Message, MethodBase.GetCurrentMethod(), ex);
        }

        protected override object OnGetResource(string key)
        {
            XmlElement xe;
            // A cache hit returns the element's text, which was already unescaped when it was
            // first found.
            if (_elemDict.TryGetValue(key, out xe))
            {
                return xe.InnerText;
            }

            if (_document == null)
            {
                _document = CreateXmlDocument(LocaleID);
            }

            if (_document != null && _document.DocumentElement != null)
            {
                if (_nsAttribute == null)
                {
                    _nsAttribute = _document.DocumentElement.GetAttribute("Namespace");
                }

                foreach (var child in _document.DocumentElement)
                {
                    xe = child as XmlElement;
                    if (xe == null)
                        continue;

                    if (string.Compare(xe.Name, "String", true) != 0)
                        continue;

                    var id = xe.GetAttribute("id");
                    if (string.IsNullOrEmpty(id))
                        continue;

                    // With Namespace="App" and id="Title" the id becomes "App.Title", which
                    // matches the key "app.title" because the comparison below ignores case.
                    if (!string.IsNullOrEmpty(_nsAttribute))
                        id = string.Format("{0}.{1}", _nsAttribute, id);

                    if (string.Compare(key, id, true) == 0)
                    {
                        // The unescaped text is written back into the element, so the in-memory
                        // document holds the converted text from here on.
                        xe.InnerText = ReplaceEscapeSequence(xe.InnerText);
                        _elemDict.Add(key, xe);
                        return xe.InnerText;
                    }
                }
            }
            // Misses are not cached, so a key with no element rescans the whole document on every
            // request.
            return null;
        }

        #endregion

        #region Privete Method

        /// <summary>
        /// Resolves which locale file to load. The default LCID starts at 9 and can be replaced by
        /// the root's DefaultLcid attribute. An explicit lcid wins; otherwise the thread's current
        /// culture LCID is used unless AutoProbing disables probing. Candidates are tried in order:
        /// the wanted LCID, its low 10 bits, the default, then the default's low 10 bits. For
        /// example, 0x0409 (1033) falls back to 0x0409 &amp; 0x3ff = 9.
        /// </summary>
        private XmlDocument CreateXmlDocument(int? lcid)
        {
            var xmlDoc = new XmlDocument();
            // With a null XmlResolver, external resources such as DTDs and external entities are
            // not fetched while loading.
            xmlDoc.XmlResolver = null;
            var result = new XmlDocument();
            result.XmlResolver = null;
            var defaultLcid = 9;
            var wLcid = lcid ?? defaultLcid;
            string source = null;

            // Strings.xml must exist under Source with a root element; Load throws otherwise, and
            // the exception propagates out of OnGetResource.
            xmlDoc.Load(Path.Combine(Source, @"Strings.xml"));

            var attribute = xmlDoc.DocumentElement.GetAttribute("DefaultLcid");
            if (!string.IsNullOrEmpty(attribute))
            {
                defaultLcid = Xml.XmlValueConverter.ToInt32(attribute);
                wLcid = lcid ?? defaultLcid;
            }

            // An explicitly supplied lcid skips culture probing entirely.
            if (lcid == null)
            {
                bool autoProbing = true;

                attribute = xmlDoc.DocumentElement.GetAttribute("AutoProbing");
                if (!string.IsNullOrEmpty(attribute))
                    autoProbing = string.Compare(attribute, "False", true) != 0;

                if (autoProbing)
                    wLcid = Thread.CurrentThread.CurrentCulture.LCID;
            }

            var dicLacaleSource = new Dictionary<int, string>();
            foreach (var child in xmlDoc.DocumentElement)
            {
                var xe = child as XmlElement;
                if (xe == null)
                    continue;

                if (string.Compare(xe.Name, "Locale", true) != 0)
                    continue;

                var lcidStr = xe.GetAttribute("Lcid");
                if (string.IsNullOrEmpty(lcidStr))
                    continue;
                var sourceStr = xe.GetAttribute("Source");
                if (string.IsNullOrEmpty(sourceStr))
                    continue;

                var localeID = Xml.XmlValueConverter.ToInt32(lcidStr);
                // When several Locale elements share an Lcid, the first one in document order
                // wins.
                if (!dicLacaleSource.ContainsKey(localeID))
                    dicLacaleSource.Add(localeID, sourceStr);
            }

            if (!dicLacaleSource.TryGetValue(wLcid, out source))
                if (!dicLacaleSource.TryGetValue((wLcid & 0x3ff), out source))
                    if (!dicLacaleSource.TryGetValue(defaultLcid, out source))
                        dicLacaleSource.TryGetValue((defaultLcid & 0x3ff), out source);


            // When no candidate matched, result stays an empty document, which OnGetResource
            // treats as having no strings.
            if (!string.IsNullOrEmpty(source))
                result.Load(Path.Combine(Source, source));

            return result;
        }

        /// <summary>
        /// Turns the two-character sequences backslash-backslash, backslash-n and backslash-r into
        /// a single backslash, a newline and a carriage return; any other backslash pair is kept as
        /// written. Stepping idx past each inserted character keeps it from being re-read: the
        /// input backslash, backslash, n becomes backslash followed by n, not a newline.
        /// </summary>
        private string ReplaceEscapeSequence(string str)
        {
            var idx = 0;
            while ((idx = str.IndexOf('\\', idx)) >= 0)
            {
                // A lone backslash at the very end has nothing to escape and is left in place.
                if (idx >= (str.Length - 1))
                    break;

                char? rep = null;
                switch (str[(idx + 1)])
                {
                    case '\\':
                        rep = '\\';
                        break;
                    case 'n':
                        rep = '\n';
                        break;
                    case 'r':
                        rep = '\r';
                        break;
                }

                if (rep != null)
                    str = string.Format("{0}{1}{2}", str.Substring(0, idx), rep, str.Substring(idx + 2, str.Length - (idx + 2)));

                idx++;

            }
            return str;
        }

        #endregion
    }
}
