/*
 * Lets Unity serialize a Dictionary as two parallel arrays. OnBeforeSerialize copies the entries
 * into keys and values, and OnAfterDeserialize rebuilds dict from them and drops the arrays. Every
 * IDictionary member forwards to dict, so each needs dict to be built first, which in the shown
 * code only OnAfterDeserialize does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Fire.Types {
	[Serializable]
	public class UnityDict<K,V> : IDictionary<K, V>, ISerializationCallbackReceiver {
		[SerializeField]
		K[] keys;
		[SerializeField]
		V[] values;

		protected Dictionary<K,V> dict;

		public void OnAfterDeserialize() {
			dict = new Dictionary<K, V>();
			// Pairs keys[i] with values[i], so values must be at least as long as keys; a repeated
			// key keeps its last value, e.g. keys {a, a} with values {1, 2} gives a→2.
			for (int i = 0; i < keys.Length; ++i) {
				dict [keys [i]] = values [i];
			}
			// From here dict is the only copy of the data until OnBeforeSerialize fills the arrays
			// again.
			keys = null;
			values = null;
		}
		public void OnBeforeSerialize() {
			// A null dict (not deserialized yet) leaves the arrays unchanged; an empty one empties them.
			if (dict == null) {
				return;
			}
			// A Dictionary enumerates Keys and Values in matching order, so index i still pairs
			// each key with its value when the arrays are read back.
			keys = dict.Keys.Cast<K> ().ToArray ();
			values = dict.Values.Cast<V> ().ToArray ();
		}

		#region IDictionary implementation
		public V this [K key] {
			get {
				return dict [key];
			}
			set {
				dict [key] = value;
			}
		}
		public ICollection<K> Keys {
			get {
				return dict.Keys;
			}
		}
		public ICollection<V> Values {
			get {
				return dict.Values;
			}
		}
		#endregion

		#region ICollection implementation
		public void Add (K key, V value)
		{
			dict.Add (key, value);
		}
		public void Add (KeyValuePair<K, V> item)
		{
			((ICollection<KeyValuePair<K, V>>)dict).Add (item);
		}
		public void Clear ()
		{
			dict.Clear ();
		}
		public bool Contains (KeyValuePair<K, V> item)
		{
			return ((ICollection<KeyValuePair<K, V>>)dict).Contains (item);
		}
		public bool ContainsKey (K key)
		{
			return dict.ContainsKey (key);
		}
		public void CopyTo (KeyValuePair<K, V>[] array, int arrayIndex)
		{
			((ICollection<KeyValuePair<K, V>>)dict).CopyTo (array, arrayIndex);
		}
		public int Count {
			get {
				return dict.Count;
			}
		}
		public bool IsReadOnly {
			get {
				return ((ICollection<KeyValuePair<K, V>>)dict).IsReadOnly;
			}
		}
		#endregion

		#region IEnumerable implementation
		public IEnumerator<KeyValuePair<K, V>> GetEnumerator ()
		{
			return dict.GetEnumerator ();
		}
		#endregion

		#region IEnumerable implementation
		IEnumerator IEnumerable.GetEnumerator ()
		{
			return dict.GetEnumerator ();
		}
		#endregion

		#region IDictionary implementation
		public bool Remove (K key)
		{
			return dict.Remove (key);
		}
		public bool Remove (KeyValuePair<K, V> item)
		{
			return ((ICollection<KeyValuePair<K, V>>)dict).Remove (item);
		}
		public bool TryGetValue (K key, out V value)
		{
			return dict.TryGetValue (key, out value);
		}
		#endregion
	}
}
