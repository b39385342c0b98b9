using System.Data;

namespace Galnevex.Library
{
    /// <summary>
    /// Element drzewa.
    /// </summary>
    public class TreeElement
    {
        /// <summary>
        /// Konstruktor elementu.
        /// </summary>
        /// <param name="text">
        /// Tekst.
        /// </param>
        /// <param name="value">
        /// Wartość.
        /// </param>
        /// <param name="parent">
        /// Element-rodzic.
        /// </param>
        /// <param name="level">
        /// Poziom.
        /// </param>
        /// 
        public TreeElement(string text, object value = null, TreeElement parent = null, int level = 0)
        {
            // The defaults, a null parent and level 0, describe the root element.
            this.text = text;
            this.value = value;
            this.parent = parent;
            this.level = level;
        }

        /// <summary>
        /// Tekstowa reprezentacja.
        /// </summary>
        /// <returns>
        /// Tekst.
        /// </returns>
        /// 
        public override string ToString()
        {
            return text;
        }

        /// <summary>
        /// Tekst.
        /// </summary>
        /// 
        public string Text
        {
            get { return text; }
        }

        /// <summary>
        /// Odpowiadająca wartość.
        /// </summary>
        /// 
        public object Value
        {
            get { return value; }
        }

        /// <summary>
        /// Element-rodzic.
        /// </summary>
        /// 
        public TreeElement Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// Poziom.
        /// </summary>
        /// 
        public int Level
        {
            get { return level; }
        }

        /// <summary>
        /// Jeżeli true, to element jest rozwinięty.
        /// </summary>
        /// 
        public bool IsExpand
        {
            // Tree.SaveSettings saves this and Tree.LoadSettings restores it.
            get { return isExpand; }
            set { isExpand = value; }
        }

        /// <summary>
        /// Identyfikator (obiektu odpowiadającemu elementowi).
        /// </summary>
        /// 
        public string Id
        {
            // The Id is a DataRow's first column, a string as it is, or an int or long as digits.
            // Any other value, including null, gives "", which is how the root is found.
            get
            {
                if (Value is DataRow)
                {
                    return (Value as DataRow)[0].ToString();
                }
                else if (Value is string)
                {
                    return Value.ToString();
                }
                else if (Value is long || Value is int)
                {
                    return Value.ToString();
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Zaznaczony.
        /// </summary>
        /// 
        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        // Private fields

        string text;
        object value;
        TreeElement parent;
        int level;
        bool isExpand;
        bool selected;
    }
}
