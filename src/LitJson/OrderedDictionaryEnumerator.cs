/*
 * Adapts an enumerator of string/JsonData pairs to the non-generic IDictionaryEnumerator, so the
 * pairs can be walked as dictionary entries. Movement and reset go straight to the wrapped
 * enumerator, and every accessor reads its current pair.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Permissions;

namespace LitJson {
    internal class OrderedDictionaryEnumerator : IDictionaryEnumerator,
                                                 IEnumerator {
        IEnumerator<KeyValuePair<string, JsonData>> list_enumerator;
        public object Current {
            // Returns a boxed DictionaryEntry rather than the pair, as non-generic dictionary
            // enumeration expects.
            get { return Entry; }
        }

        public DictionaryEntry Entry {
            get {
                KeyValuePair<string, JsonData> curr = list_enumerator.Current;
                return new DictionaryEntry(curr.Key, curr.Value);
            }
        }
     
        public object Key {
            get { return list_enumerator.Current.Key; }
        }

        public object Value {
            get { return list_enumerator.Current.Value; }
        }


        public OrderedDictionaryEnumerator (
            IEnumerator<KeyValuePair<string, JsonData>> enumerator) {
            list_enumerator = enumerator;
        }

        public bool MoveNext () {
            return list_enumerator.MoveNext ();
        }

        public void Reset () {
            list_enumerator.Reset ();
        }
    }
}
