/*
 * Keeps an ordered list of Option entries. The Add overloads mirror the Option constructors: each
 * appends the new entry and returns it, so callers can set further properties such as Check or
 * Tag. AddSeparator appends a separator entry. Entries keep insertion order, and duplicates are
 * kept.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;

namespace Galnevex.Library
{
    public class Options
    {
        Collection<Option> options;

        public Options()
        {
            options = new Collection<Option>();
        }

        public void Clear()
        {
            options.Clear();
        }

        public void Add(Option option)
        {
            options.Add(option);
        }

        public Option Add(EventHandler onClick, string text, string imageFileName = "", string description = "", string shortCut = "", string toolTip = "", bool isContext = false)
        {
            Option option = new Option(onClick, text, imageFileName, description, shortCut, toolTip, isContext);
            options.Add(option);
            return option;
        }

        public Option Add(Type type, OptionActions optionAction, string text, string imageFileName = "", string description = "", string shortCut = "", string toolTip = "", bool isContext = false)
        {
            Option option = new Option(type, optionAction, text, imageFileName, description, shortCut, toolTip, isContext);
            options.Add(option);
            return option;
        }

        /// <summary>
        /// The parameter options becomes the new entry's child list, while this.options is the list
        /// the entry is appended to.
        /// </summary>
        public Option Add(Options options, string text, string imageFileName = "", string description = "", string shortCut = "", string toolTip = "", bool isContext = false)
        {
            Option option = new Option(options, text, imageFileName, description, shortCut, toolTip, isContext);
            this.options.Add(option);
            return option;
        }

        /// <summary>
        /// The separator is not returned, since it has no caption or action to set afterwards.
        /// </summary>
        public void AddSeparator()
        {
            Option option = new Option();
            options.Add(option);
        }

        public int Count
        {
            get { return options.Count; }
        }

        public Option this[int index]
        {
            get { return options[index]; }
        }

        /// <summary>
        /// Returns a non-generic enumerator, so foreach over an Options yields object items that
        /// the loop variable's type casts to Option.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return options.GetEnumerator();
        }

        /// <summary>
        /// Clears Check on the entries of this list only; entries inside child lists keep their
        /// Check state.
        /// </summary>
        public void UnselectAll()
        {
            foreach (Option option in options)
                option.Check = false;
        }
    }
}
