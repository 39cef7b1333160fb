/*
 * Extends the framework's case-insensitive StringDictionary with constructors that copy entries
 * from other string or object dictionaries, and adds a debugger view. Each copying constructor
 * treats a null source as empty and adds entries one by one with Add, so keys that repeat or
 * differ only in case make Add throw. The nested debug view classes turn each entry into a named
 * row, splitting the stored value on semicolons so a list-like value shows as its parts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;

namespace DeployAgent.Utils
{
    [Serializable]
    [DebuggerTypeProxy(typeof(ConcatenatedStringDictionaryDebugView))]
    [DebuggerDisplay("Count = {Count}")]
    public class StringDictionary : System.Collections.Specialized.StringDictionary
    {
        public StringDictionary()
        {
        }

        public StringDictionary(System.Collections.Specialized.StringDictionary stringDictionary)
        {
            if (stringDictionary != null)
            {
                foreach (string key in stringDictionary.Keys)
                {
                    var value = stringDictionary[key];
                    Add(key, value);
                }
            }
        }
        public StringDictionary(IDictionary<string, string> strongTypedDictionary)
        {
            if (strongTypedDictionary != null)
            {
                foreach (var key in strongTypedDictionary.Keys)
                {
                    var value = strongTypedDictionary[key];
                    // Keys such as "Path" and "path" are distinct in the source but collide here,
                    // since the base class lowercases keys, so the second Add throws.
                    Add(key, value);
                }
            }
        }

        /// <summary>
        /// Convenience constructor for compatibility with existing use of Hashtable as properites container.
        /// </summary>
        public StringDictionary(Hashtable hashtable)
        {
            if (hashtable != null)
            {
                foreach (var key in hashtable.Keys)
                {
                    var value = hashtable[key];
                    // Keys and values of any type are stored as their ToString text, so an int 5
                    // becomes "5".
                    Add(key.ToString(), value.ToString());
                }
            }
        }

        /// <summary>
        /// Convenience constructor for compatibility with any dictionary.
        /// </summary>
        public StringDictionary(IDictionary dictionary)
        {
            if (dictionary != null)
            {
                foreach (var key in dictionary.Keys)
                {
                    var value = dictionary[key];
                    Add(key.ToString(), value.ToString());
                }
            }
        }

        /// <summary>
        /// Each row is titled with the key in upper case and shows either one string or the array
        /// of parts.
        /// </summary>
        [DebuggerDisplay("{ValueDebugView(value)}", Name = "{key.ToUpper()}")]
        internal sealed class ConcatenatedStringDictionaryKeyValuePairDebugView
        {
            private string key;
            private string[] value;

            public ConcatenatedStringDictionaryKeyValuePairDebugView(string key, string[] value)
            {
                this.key = key;
                this.value = value;
            }

            private object ValueDebugView(string[] value)
            {
                // A value without ';' splits into one part and is shown as a plain string, while
                // "a;b" shows as a two-element array.
                if (value.Length == 1)
                {
                    return value[0];
                }

                return value;
            }
        }

        internal sealed class ConcatenatedStringDictionaryDebugView
        {
            private StringDictionary stringdictionary;

            public ConcatenatedStringDictionaryDebugView(StringDictionary stringdictionary)
            {
                this.stringdictionary = stringdictionary;
            }

            /// <summary>
            /// RootHidden makes the debugger list the rows directly under the dictionary instead of
            /// under an Items node.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
            public ConcatenatedStringDictionaryKeyValuePairDebugView[] Items
            {
                get
                {
                    var count = this.stringdictionary.Count;
                    var enumerator = this.stringdictionary.Keys.GetEnumerator();
                    var parameterDebugViewArray = new ConcatenatedStringDictionaryKeyValuePairDebugView[count];
                    for (var i = 0; i < count; i++)
                    {
                        // Count and the key enumerator are read separately, so if the enumerator
                        // ends early the remaining slots stay null.
                        if (enumerator.MoveNext())
                        {
                            var key = (String)enumerator.Current;
                            parameterDebugViewArray[i] = new ConcatenatedStringDictionaryKeyValuePairDebugView(key, this.stringdictionary[key].Split(';'));
                        }
                    }

                    return parameterDebugViewArray;
                }
            }
        }
    }
}
