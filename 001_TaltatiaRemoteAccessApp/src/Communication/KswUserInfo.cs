/*
 * Converts a user record to and from two formats: an XML string and a TaltatiaByteArray binary
 * stream. It also exposes the module and setting string lists as cached key/value dictionaries. On
 * the XML side, each field becomes a child of a KswUserInfo root element. A marker string stands
 * in for null, and each list is flattened to a count followed by numbered elements. On the binary
 * side, fields are read and written in one fixed order behind a version number. Each step returns
 * null on success or an error string from the first failure.
 */
using ISTaltatia.Loader.CommunicationCore.Tcp.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Xml;
using Taltatia.RemoteAccess.App.Utils;

namespace Taltatia.RemoteAccess.App.Communication
{
    /// <summary>
    /// Two formats carry the same fields: XML (ToXml and the XmlDocument constructor) and a binary
    /// stream (ToTaltatiaByteArray/FromTaltatiaByteArray). A new field has to be added to all four, in
    /// the same order on both binary sides.
    /// </summary>
    [Serializable]
    public class KswUserInfo : ITaltatiaByteArraySerializable
    {
        public enum LoginStatus
        {
            /// <summary>
            /// Numeric values are set explicitly, so they stay the same if members are reordered or
            /// inserted.
            /// </summary>
            LoginError = 0,
            LoginOk = 1,
            Logoff = 2,
        }

        /// <summary>
        /// Leaves every field at its default: null strings, false flags and null lists, which ToXml
        /// and the dictionary properties accept.
        /// </summary>
        public KswUserInfo()
        {
        }

        /// <summary>
        /// nacte ze stringu
        /// </summary>
        /// <param name="xmlString"></param>
        public KswUserInfo(string xmlString)
            : this(new XmlDocument().LoadXmlDocumentString(xmlString))
        {

        }

        /// <summary>
        /// nacte z XmlDocument
        /// </summary>
        /// <param name="xml"></param>
        public KswUserInfo(XmlDocument xml)
            : this()
        {
            // Every read goes through readElement, so a missing element and a stored null marker
            // both come back as null.
            int serializationVersion = readElement(xml, @"SerializationVersion").PBToInt();
            id_kswxxx = readElement(xml, @"id_kswxxx");
            nazev = readElement(xml, @"nazev");
            zprava = readElement(xml, @"zprava");
            // Booleans are parsed from the text that ToXml writes with bool.ToString, which is
            // "True" or "False".
            platnost = readElement(xml, @"platnost").TryParseBool(false);
            e_mail = readElement(xml, @"e_mail");
            uzivatel_hotline = readElement(xml, @"uzivatel_hotline");
            uzivatel_domeny_ift = readElement(xml, @"uzivatel_domeny_ift");
            id_firmy = readElement(xml, @"id_firmy");
            zadatDuvod = readElement(xml, @"zadatDuvod").TryParseBool(false);
            // Lists are stored as a count element followed by elements named moduly0, moduly1 and
            // so on. For example, modulyCnt of 2 reads moduly0 and moduly1.
            int modulyCnt = readElement(xml, @"modulyCnt").PBToInt();
            // A new list is created even when the count is zero, so this constructor never leaves
            // moduly or settings null.
            moduly = new List<string>();
            for (int i = 0; i < modulyCnt; i++)
            {
                // An index whose element is missing adds a null entry rather than stopping the
                // loop.
                moduly.Add(readElement(xml, @"moduly" + i.ToString()));
            }
            int settingsCnt = readElement(xml, @"settingsCnt").PBToInt();
            settings = new List<string>();
            for (int i = 0; i < settingsCnt; i++)
            {
                settings.Add(readElement(xml, @"settings" + i.ToString()));
            }
        }

        /// <summary>
        /// Builds the XML in memory and returns it as a string; the XmlDocument constructor accepts
        /// this layout.
        /// </summary>
        public string ToXml()
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = @" ";

            // With character checking turned off, the writer does not reject characters that are
            // invalid in XML inside field text.
            settings.CheckCharacters = false;
            using (XmlWriter wr = XmlWriter.Create(sb, settings))
            {
                wr.WriteStartDocument();
                wr.WriteStartElement(@"KswUserInfo");

                // Writes version 2, the same number that ToTaltatiaByteArray writes into the
                // binary stream.
                writeElement(wr, @"SerializationVersion", @"2");
                writeElement(wr, @"id_kswxxx", id_kswxxx);
                writeElement(wr, @"nazev", nazev);
                writeElement(wr, @"zprava", zprava);
                writeElement(wr, @"platnost", platnost.ToString());
                writeElement(wr, @"e_mail", e_mail);
                writeElement(wr, @"uzivatel_hotline", uzivatel_hotline);
                writeElement(wr, @"uzivatel_domeny_ift", uzivatel_domeny_ift);
                writeElement(wr, @"id_firmy", id_firmy);
                writeElement(wr, @"zadatDuvod", zadatDuvod.ToString());
                // A null list is written as count 0, so after a round trip through XML it comes
                // back as an empty list rather than null.
                int modulyCnt = moduly == null ? 0 : moduly.Count;
                writeElement(wr, @"modulyCnt", modulyCnt.ToString());
                for (int i = 0; i < modulyCnt; i++)
                {
                    writeElement(wr, @"moduly" + i.ToString(), moduly[i]);
                }
                // this.settings is the list field; the local settings variable above holds the
                // writer options.
                int settingsCnt = this.settings == null ? 0 : this.settings.Count;
                writeElement(wr, @"settingsCnt", settingsCnt.ToString());
                for (int i = 0; i < settingsCnt; i++)
                {
                    writeElement(wr, @"settings" + i.ToString(), this.settings[i]);
                }

                // The writer is disposed at the end of the using block, which flushes everything
                // into sb before it is read.
                wr.WriteEndElement();
                wr.WriteEndDocument();
            }
            return sb.ToString();
        }

        /// <summary>
        /// Uses an absolute XPath below the KswUserInfo root, so a document with a different root
        /// element yields null for every field.
        /// </summary>
        private string readElement(XmlDocument xml, string elName)
        {
            XmlElement el = xml.SelectSingleNode(@"/KswUserInfo/" + elName) as XmlElement;
            if (el == null)
            {
                return null;
            }
            string elData = el.InnerText;
            // Turns the marker written by writeElement back into null, so null strings survive the
            // XML round trip.
            if (elData == @"*null*")
            {
                elData = null;
            }
            return elData;
        }

        /// <summary>
        /// Substitutes a marker for null because an empty element would read back as an empty
        /// string, not null.
        /// </summary>
        private void writeElement(XmlWriter wr, string elName, string elData)
        {
            if (elData == null)
            {
                elData = @"*null*";
            }
            wr.WriteElementString(elName, elData);
        }

        public string id_kswxxx;
        public string nazev;
        public string zprava;
        public bool platnost;
        public string e_mail;
        public string uzivatel_hotline;
        public string uzivatel_domeny_ift;
        public string id_firmy;
        public bool zadatDuvod;
        /// <summary>
        /// These raw lists feed the Modules and Settings properties, which split each entry around
        /// "=".
        /// </summary>
        public List<string> moduly;
        public List<string> settings;


        /// <summary>
        /// These caches are marked NonSerialized, so .NET serialization leaves them out. After
        /// deserialization they start null and are rebuilt on first access.
        /// </summary>
        [NonSerialized] private Dictionary<string, string> _modules = null;
        [NonSerialized] private Dictionary<string, string> _settings = null;

        public Dictionary<string, string> Modules
        {
            get
            {
                // [b]  Řetězce je vhodné začínat jménem modulu. Pokud chceme do stejné kolekce přiřadit více hodnot, je dobré 
                //      aby řetězce byly "ključ" + "=" + hodnota a nebyly tak velmi podobné.
                //      Do kolekce Settings je vhodné dávat řetězce "ključ" + "=" + "hodnota"
                if (_modules != null)
                {
                    // The dictionary is built only once. Later changes to moduly are not seen
                    // until the cache is cleared, and it is never cleared here.
                    return this._modules;
                }
                if (this.moduly == null)
                {
                    // A null list gives an empty dictionary, which is cached so every call returns
                    // the same instance.
                    _modules = new Dictionary<string, string>(1);
                    return this._modules;
                }

                // ToDictionary throws an ArgumentException if two entries produce the same key,
                // and that exception surfaces from the property getter.
                _modules = this.moduly.ToDictionary(m => m.TextBeforeText("=", m), m => m.TextAfterText("="));
                return this._modules;
            }
        }
        /// <summary>
        /// Works the same way as Modules, but over the settings list and with its own cache.
        /// </summary>
        public Dictionary<string, string> Settings
        {
            get
            {
                if (_settings != null)
                {
                    return this._settings;
                }
                if (this.settings == null)
                {
                    _settings = new Dictionary<string, string>(1);
                    return this._settings;
                }
                // Duplicate keys in settings make this ToDictionary call throw, just as in
                // Modules.
                _settings = this.settings.ToDictionary(m => m.TextBeforeText("=", m), m => m.TextAfterText("="));
                return this._settings;
            }
        }

        /// <summary>
        /// Reads fields straight into this instance. If a step fails, the fields read before it
        /// have already been overwritten, and the error string is returned.
        /// </summary>
        public string FromTaltatiaByteArray(TaltatiaByteArray byteData)
        {
            string res;
            // toto je verze, kterou nacitam do dalsi proměnné.
            int nacitanaVersion;
            // The version is read into a local, not stored, and only controls whether the trailing
            // field is read.
            if ((res = byteData.ReadInt(out nacitanaVersion)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo FromTaltatiaByteArray failed - serializationVersion");
            }
            // Each read returns null on success. Otherwise FailExt combines the reader's error
            // with the name of the field that failed.
            if ((res = byteData.ReadString(out this.id_kswxxx)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo FromTaltatiaByteArray failed - id_kswxxx");
            }
            if ((res = byteData.ReadString(out this.nazev)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo FromTaltatiaByteArray failed - nazev");
            }
            if ((res = byteData.ReadString(out this.zprava)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo FromTaltatiaByteArray failed - zprava");
            }
            if ((res = byteData.ReadBool(out this.platnost)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo FromTaltatiaByteArray failed - platnost");
            }
            if ((res = byteData.ReadString(out this.e_mail)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo FromTaltatiaByteArray failed - e_mail");
            }
            if ((res = byteData.ReadString(out this.uzivatel_hotline)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo FromTaltatiaByteArray failed - uzivatel_hotline");
            }
            // In the binary order, id_firmy directly follows uzivatel_hotline. This differs from
            // the XML order, where uzivatel_domeny_ift sits between them.
            if ((res = byteData.ReadString(out this.id_firmy)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo FromTaltatiaByteArray failed - id_firmy");
            }
            if ((res = byteData.ReadBool(out this.zadatDuvod)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo FromTaltatiaByteArray failed - zadatDuvod");
            }
            // Both lists are read whole by ReadListString, with no count field of their own as in
            // the XML layout.
            if ((res = byteData.ReadListString(out this.moduly)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo FromTaltatiaByteArray failed - moduly");
            }
            if ((res = byteData.ReadListString(out this.settings)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo FromTaltatiaByteArray failed - settings");
            }
            // Version 1 streams end after the settings list, so uzivatel_domeny_ift is read only
            // when the stream says version 2 or later; on a version 1 stream it keeps whatever
            // value it had before. ToTaltatiaByteArray always writes it last, after settings, so the
            // write and read orders must match field for field.
            if (nacitanaVersion > 1)
            {
                if ((res = byteData.ReadString(out this.uzivatel_domeny_ift)) != null)
                {
                    return TaltatiaTcpShared.FailExt(res, @"KswUserInfo FromTaltatiaByteArray failed - uzivatel_domeny_ift");
                }
            }
            // Null means every field was read successfully.
            return null;
        }

        /// <summary>
        /// Writes the version and then every field, in the exact order FromTaltatiaByteArray reads
        /// them, stopping at the first writer error.
        /// </summary>
        public string ToTaltatiaByteArray(TaltatiaByteArray byteData)
        {
            string res;
            // Raising this number means adding a matching version check in FromTaltatiaByteArray for
            // every field added after uzivatel_domeny_ift, appended at the end so older readers
            // can still stop early.
            int serializationVersion = 2;
            // The version goes first so a reader can decide which trailing fields to expect before
            // reading anything else.
            if ((res = byteData.WriteInt(serializationVersion)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo ToTaltatiaByteArray failed - serializationVersion");
            }
            if ((res = byteData.WriteString(this.id_kswxxx)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo ToTaltatiaByteArray failed - id_kswxxx");
            }
            if ((res = byteData.WriteString(this.nazev)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo ToTaltatiaByteArray failed - nazev");
            }
            if ((res = byteData.WriteString(this.zprava)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo ToTaltatiaByteArray failed - zprava");
            }
            if ((res = byteData.WriteBool(this.platnost)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo ToTaltatiaByteArray failed - platnost");
            }
            if ((res = byteData.WriteString(this.e_mail)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo ToTaltatiaByteArray failed - e_mail");
            }
            if ((res = byteData.WriteString(this.uzivatel_hotline)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo ToTaltatiaByteArray failed - uzivatel_hotline");
            }
            if ((res = byteData.WriteString(this.id_firmy)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo ToTaltatiaByteArray failed - id_firmy");
            }
            if ((res = byteData.WriteBool(this.zadatDuvod)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo ToTaltatiaByteArray failed - zadatDuvod");
            }
            if ((res = byteData.WriteListString(this.moduly)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo ToTaltatiaByteArray failed - moduly");
            }
            if ((res = byteData.WriteListString(this.settings)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo ToTaltatiaByteArray failed - settings");
            }
            // This is the only field written after settings. It is the one that readers skip on
            // version 1 streams.
            if ((res = byteData.WriteString(this.uzivatel_domeny_ift)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, @"KswUserInfo ToTaltatiaByteArray failed - uzivatel_domeny_ift");
            }
            // Null means every write succeeded. Otherwise the returned string names the field that
            // failed.
            return null;
        }
    }
}
