/*
 * Translates Polish print labels into one chosen language by looking them up in translator.xml. On
 * WinForms the file is read from the application path, and otherwise from Contents/Resources under
 * the current directory. The language defaults to Polish, which means no translation. The
 * DwaJezyki setting in the Wydruk section turns on two-language output, which combines the
 * original and the translation.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;

namespace TalroVia.Faktura
{
    public class Translator
    {
        private TranslatorLanguage language;
        private bool multiLanguage;
        private XmlDocument xml;

        public Translator()
        {
            this.language = TranslatorLanguage.Polish;
            this.xml = new XmlDocument();
            if (Galnevex.Library.Utils.IsWinForms)
            {
                this.xml.Load(Galnevex.Library.Utils.CurrentPath + "translator.xml");
            }
            else
            {
                this.xml.Load(System.IO.Directory.GetCurrentDirectory() + "/Contents/Resources/translator.xml");
            }
            this.multiLanguage = Galnevex.Library.Settings.ReadBool("Wydruk", "DwaJezyki", false);
        }

        public Collection<Galnevex.Library.DataFieldListItem> Languages()
        {
            // Returns a fixed list of twelve languages numbered 0 to 11, with Polish display
            // names.
            return new Collection<Galnevex.Library.DataFieldListItem>()
            {
                new Galnevex.Library.DataFieldListItem(0, "Polski"),
                new Galnevex.Library.DataFieldListItem(1, "Angielski"),
                new Galnevex.Library.DataFieldListItem(2, "Niemiecki"),
                new Galnevex.Library.DataFieldListItem(3, "Francuski"),
                new Galnevex.Library.DataFieldListItem(4, "Hiszpański"),
                new Galnevex.Library.DataFieldListItem(5, "Włoski"),
                new Galnevex.Library.DataFieldListItem(6, "Czeski"),
                new Galnevex.Library.DataFieldListItem(7, "Słowacki"),
                new Galnevex.Library.DataFieldListItem(8, "Ukraiński"),
                new Galnevex.Library.DataFieldListItem(9, "Rosyjski"),
                new Galnevex.Library.DataFieldListItem(10, "Węgierski"),
                new Galnevex.Library.DataFieldListItem(11, "Szwedzki")
            };
        }

        public string Translate(string word, bool wordWrap = false, bool onlyForeignLanguage = false)
        {
            // Words containing an apostrophe are returned unchanged, because the word is placed
            // inside an apostrophe-delimited XPath literal.
            if (this.Language == TranslatorLanguage.Polish || word.IndexOf("'") >= 0)
            {
                return word;
            }
            // Finds the first Item whose Polish child equals the word, then the descendant element
            // named after the current enum value.
            XmlNode node = this.xml.SelectSingleNode("descendant::Item[Polish='" + word + "']//" + this.Language);
            if (node != null)
            {
                // In two-language mode a translation identical to the word is returned once.
                // Otherwise the result is the word and the translation, joined by a line break
                // when wordWrap is set or by " / " when it is not. onlyForeignLanguage skips this
                // and returns the translation alone.
                if (this.multiLanguage && !onlyForeignLanguage)
                {
                    if (word == node.InnerText)
                    {
                        return node.InnerText;
                    }
                    else if (wordWrap)
                    {
                        return (word + "\r\n" + node.InnerText);
                    }
                    else
                    {
                        return (word + " / " + node.InnerText);
                    }
                }
                return node.InnerText;
            }
            // Words with no entry fall back to the Polish original.
            return word;
        }

        public TranslatorLanguage Language
        {
            get
            {
                return this.language;
            }
            set
            {
                this.language = value;
            }
        }

        public bool IsMultiLanguage
        {
            get
            {
                return this.multiLanguage;
            }
        }

        public bool IsTranslate
        {
            get
            {
                // Any language other than Polish counts as translating.
                return (this.Language != TranslatorLanguage.Polish);
            }
        }
    }
}
