/*
 * Lets Unity serialize a dictionary by mirroring its entries into two parallel lists.
 * OnBeforeSerialize copies the pairs out in enumeration order, and OnAfterDeserialize rebuilds the
 * dictionary from them. Every other member forwards to the inner Dictionary, which holds the live
 * data between those callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SerializableDictionary<TKey, TValue> : ISerializationCallbackReceiver {
	#region inspector
	[SerializeField]
	private List<TKey> keys = new List<TKey>();


	[SerializeField]
	private List<TValue> values = new List<TValue>();
	#endregion

	/// <summary>
	/// Every constructor replaces this instance; a null comparer means the default comparer.
	/// </summary>
	private Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();

	public SerializableDictionary() : this(0, null) { }

	public SerializableDictionary(int capacity) : this(capacity, null) { }

	public SerializableDictionary(IEqualityComparer<TKey> comparer) : this(0, comparer) { }
	
	public SerializableDictionary(int capacity, IEqualityComparer<TKey> comparer) {
		dictionary = new Dictionary<TKey, TValue>(capacity, comparer);
	}

	/// <summary>
	/// The copy uses the default comparer, not the comparer of the source dictionary.
	/// </summary>
	public SerializableDictionary(Dictionary<TKey, TValue> dict) {
		dictionary = new Dictionary<TKey, TValue>(dict);
	}
	public SerializableDictionary(Dictionary<TKey, TValue> dict, IEqualityComparer<TKey> comparer) {
		dictionary = new Dictionary<TKey, TValue>(dict, comparer);
	}

	public ICollection<TKey> Keys { get { return dictionary.Keys; } }

	public ICollection<TValue> Values { get { return dictionary.Values; } }

	public int Count { get { return dictionary.Count; } }

	/// <summary>
	/// Reading a missing key throws KeyNotFoundException; writing adds the key or overwrites its
	/// value.
	/// </summary>
	public virtual TValue this[TKey key] {
		get {
			return dictionary[key];
		}
		set {
			dictionary[key] = value;
		}
	}

	public void OnAfterDeserialize() {
		// Clearing discards the entries but keeps the dictionary's existing comparer.
		dictionary.Clear();

		// Lists of unequal length throw here; a duplicate key in the lists makes Add throw below.
		if(keys.Count != values.Count) {
			throw new System.Exception("Keys and Values do not match up, ensure that both are serializable.");
		}

		for(int i = 0; i < keys.Count; i++) {
			dictionary.Add(keys[i], values[i]);
		}
	}

	public void OnBeforeSerialize() {
		keys.Clear();
		values.Clear();
		foreach(KeyValuePair<TKey, TValue> pair in dictionary) {
			keys.Add(pair.Key);
			values.Add(pair.Value);
		}
	}

	public void Add(TKey key, TValue value) {
		dictionary.Add(key, value);
	}

	public bool ContainsKey(TKey key) {
		return dictionary.ContainsKey(key);
	}

	public bool ContainsValue(TValue value) {
		return dictionary.ContainsValue(value);
	}

	public bool Remove(TKey key) {
		return dictionary.Remove(key);
	}

	public bool TryGetValue(TKey key, out TValue value) {
		return dictionary.TryGetValue(key, out value);
	}

	public void Clear() {
		dictionary.Clear();
	}

	/// <summary>
	/// Returning the struct enumerator lets foreach work over this class without boxing, even
	/// though it does not implement IEnumerable.
	/// </summary>
	public Dictionary<TKey, TValue>.Enumerator GetEnumerator() {
		return dictionary.GetEnumerator();
	}

	public IEqualityComparer<TKey> Comparer { get { return dictionary.Comparer; } }

	public override int GetHashCode() {
		return dictionary.GetHashCode();
	}
}
