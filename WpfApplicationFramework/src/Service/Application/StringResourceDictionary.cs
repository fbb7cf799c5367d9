/*
 * Looks up localized strings by key from XML resource files. A config file named Strings.xml under
 * Source picks, by locale ID, which resource file to load. That file is loaded once, on the first
 * lookup that misses the cache, and is kept for the life of the dictionary. Each lookup scans the
 * resource file's String elements and prefixes each id with the root Namespace attribute when one
 * is present. It matches the key ignoring case, expands backslash escapes in the found text, and
 * caches the element under the caller's key so later lookups skip the scan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml;

using WpfApplicationFramework.Xml;

namespace WpfApplicationFramework.Service.Application
{
    internal class StringResourceDictionary : ResourceDictionaryBase
    {
        /// <summary>
        /// Cache from the key passed to OnGetResource, compared ignoring case as ids are, to its
        /// String element; the element's text has already had its escapes expanded when it is stored.
        /// </summary>
        private Dictionary<string, XmlElement>
            _elemDict = new Dictionary<string, XmlElement>( StringComparer.CurrentCultureIgnoreCase );
        /// <summary>
        /// Resource document loaded on the first miss and never reloaded, so a later change of
        /// culture does not switch files. If no locale matched, it stays an empty document and
        /// every uncached lookup returns null.
        /// </summary>
        private XmlDocument _document = null;
        /// <summary>
        /// Root Namespace attribute, read once; an empty value means ids are compared without a
        /// prefix.
        /// </summary>
        private string _nsAttribute = null;

        public StringResourceDictionary( ResourceDictionary owner )
            : base( owner, "String" )
        {
        }

        #region ResourceDictionaryBase

        protected override int OnGetResourceCount()
        {
            var ex = new NotImplementedException( "Not implemented." );
            throw new ApplicationServiceException( ex.Message,
                MethodBase.GetCurrentMethod(), ex );
        }

        protected override object OnGetResource( string key )
        {
            // Search from cache
            XmlElement stringElem;
            // The dictionary uses the default case-sensitive comparison, so only a key cased
            // exactly as before is a hit; a differently cased key takes the scanning path below.
            if ( _elemDict.TryGetValue( key, out stringElem ) )
            {
                return ((XmlElement)stringElem).InnerText;
            }

            // Load string resource document
            if ( _document == null )
            {
                // If loading throws, the field stays null and the next lookup tries again.
                _document = CreateXmlDocument( LocaleID );
            }

            // Search
            if ( _document != null &&
                 _document.DocumentElement != null )
            {
                if ( _nsAttribute == null )
                {
                    _nsAttribute = _document.DocumentElement.GetAttribute(
                        "Namespace" );
                }

                // Linear scan over the root's children; non-elements, non-String elements and
                // elements without an id are skipped. With Namespace "App" and id "Title", the
                // element matches the key "app.title", because the comparison ignores case.
                foreach ( var stringChild in _document.DocumentElement )
                {
                    stringElem = stringChild as XmlElement;
                    if ( stringElem == null )
                    {
                        continue;
                    }

                    if ( string.Compare( stringElem.Name, "String", true,
                        Thread.CurrentThread.CurrentCulture ) != 0 )
                    {
                        continue;
                    }

                    string id = stringElem.GetAttribute( "id" );
                    if ( string.IsNullOrEmpty( id ) )
                    {
                        continue;
                    }

                    // Append namespace to id if exists
                    if ( !string.IsNullOrEmpty( _nsAttribute ) )
                    {
                        id = string.Format( "{0}.{1}",
                            _nsAttribute, id );
                    }

                    if ( string.Compare( key, id, true,
                        Thread.CurrentThread.CurrentCulture ) == 0 )
                    {
                        // Escapes are expanded in place in the document, so the cached element
                        // later returns the expanded text without expanding it again.
                        stringElem.InnerText =
                            ReplaceEscapeSequence( stringElem.InnerText );

                        _elemDict.Add( key, stringElem );
                        return stringElem.InnerText;
                    }
                }
            }

            // Null when the document has no root or no element matches; misses are not cached, so
            // each one repeats the scan.
            return null;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Chooses and loads the resource file for a locale. The target is the lcid argument when
        /// one is given. Otherwise it is the current culture's LCID unless AutoProbing is "False",
        /// and failing that the DefaultLcid attribute, or 9 when that attribute is absent. The
        /// target is then matched against the Locale elements of Strings.xml.
        /// </summary>
        private XmlDocument CreateXmlDocument(
            int? lcid )
        {
            var configDoc = new XmlDocument();
            var resourceDoc = new XmlDocument();
            // A null resolver keeps the loader from fetching external resources, such as DTDs,
            // that either file refers to.
            configDoc.XmlResolver = null;
            resourceDoc.XmlResolver = null;
            int lcidDefault = 9;
            int lcidTarget = lcid ?? lcidDefault;
            string sourceName = null;

            // Load config document strings.config via strings.xml in
            // ResourceDictionaryBase.ApplicationResource.Source
            configDoc.Load( Path.Combine( Source, "Strings.xml" ) );

            // Check DefaultLcid attribute and use it for lcid if OK
            var defLcidAttr = configDoc.DocumentElement.GetAttribute(
                "DefaultLcid" );
            // The attribute is parsed by XmlValueConverter.ToInt32, and lcidTarget is recomputed
            // so that an absent lcid argument picks up the new default.
            if ( !string.IsNullOrEmpty( defLcidAttr ) )
            {
                lcidDefault = XmlValueConverter.ToInt32( defLcidAttr );
                lcidTarget = lcid ?? lcidDefault;
            }

            // If you do not specify the argument lcid, if AutoProbing attribute
            // value is not False (= True), use Thread.CurrentThread.CurrentCulture.LCID
            if ( lcid == null )
            {
                bool autoProb = true;
                var autoProbAttr = configDoc.DocumentElement.GetAttribute(
                    "AutoProbing" );
                if ( !string.IsNullOrEmpty( autoProbAttr ) )
                {
                    // Any value other than "False" in any casing, including "True" or other text,
                    // leaves probing on.
                    autoProb = ( string.Compare( autoProbAttr, "False", true,
                        Thread.CurrentThread.CurrentCulture ) != 0 ) ? true : false;
                }

                if ( autoProb )
                {
                    lcidTarget = Thread.CurrentThread.CurrentCulture.LCID;
                }
            }

            // Search from locale tags
            var localeDict = new Dictionary<int, string>();
            // Builds a map from Lcid to Source file name. Locale elements missing either attribute
            // are skipped, and for a repeated Lcid the first element wins.
            foreach ( var localeChild in configDoc.DocumentElement )
            {
                var localeElem = localeChild as XmlElement;
                if ( localeElem == null )
                {
                    continue;
                }

                if ( string.Compare( localeElem.Name, "Locale", true,
                    Thread.CurrentThread.CurrentCulture ) != 0 )
                {
                    continue;
                }

                var lcidAttr = localeElem.GetAttribute( "Lcid" );
                if ( string.IsNullOrEmpty( lcidAttr ) )
                {
                    continue;
                }

                var sourceAttr = localeElem.GetAttribute( "Source" );
                if ( string.IsNullOrEmpty( sourceAttr ) )
                {
                    continue;
                }

                int localeLCID = XmlValueConverter.ToInt32( lcidAttr );
                if ( !localeDict.ContainsKey( localeLCID ) )
                {
                    localeDict.Add( localeLCID, sourceAttr );
                }
            }

            // Cross reference LCID configuration to locale tags and
            // get resource source name
            if ( !localeDict.TryGetValue( lcidTarget, out sourceName ) &&
                 !localeDict.TryGetValue( ( lcidTarget & 0x3ff ), out sourceName ) &&
                 !localeDict.TryGetValue( lcidDefault, out sourceName ) )
            {
                // Last of four tries: the target, the target masked to its low ten bits, the
                // default, then the default masked. For a target of 1033 (0x409) with no exact
                // entry, 1033 & 0x3ff gives 9, so a Locale with Lcid 9 is used; if nothing
                // matches, sourceName stays null.
                localeDict.TryGetValue( ( lcidDefault & 0x3ff ), out sourceName );
            }

            // Load string resource document (ATTENTION!: ignore if null source)
            if ( !string.IsNullOrEmpty( sourceName ) )
            {
                // With no source, the returned document is empty and has no DocumentElement, which
                // OnGetResource treats as not found.
                resourceDoc.Load( Path.Combine( Source, sourceName ) );
            }

            return resourceDoc;
        }

        /// <summary>
        /// Expands a backslash followed by another backslash, n or r into one backslash, a newline
        /// or a carriage return, in a single left-to-right pass; other pairs such as backslash-t
        /// are left as typed. offset moves one past each replacement, so the input backslash,
        /// backslash, n becomes a backslash followed by n, not a newline.
        /// </summary>
        private string ReplaceEscapeSequence( string str )
        {
            int offset = 0;
            while ( ( offset = str.IndexOf( '\\', offset ) ) >= 0 )
            {
                // A backslash as the last character has nothing to pair with and ends the scan.
                if ( offset >= ( str.Length - 1 ) )
                {
                    break;
                }

                char? subst = null;
                switch ( str[offset + 1] )
                {
                    case '\\': subst = '\\'; break;
                    case 'n': subst = '\n'; break;
                    case 'r': subst = '\r'; break;
                }

                if ( subst != null )
                {
                    str = str.Substring( 0, offset ) + subst +
                        str.Substring( offset + 2, str.Length - ( offset + 2 ) );
                }
                offset += 1;
            }

            return str;
        }

        #endregion
    }
}
