/*
 * Keeps a dictionary that Unity and XmlSerializer can store by flattening it into parallel key and
 * value arrays. The live Dictionary is never serialized and is created lazily. OnBeforeSerialize
 * copies its entries into _keys and _values, and OnAfterDeserialize rebuilds it and drops the
 * arrays. WriteXml and ReadXml run those same callbacks, so both formats carry the same arrays. A
 * null _dict reads as empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace Y3.Utils {
	[Serializable]
	public class SerializableDictionaryBase<TKey, TValue> : DrawableDictionary, IDictionary<TKey, TValue>, ISerializationCallbackReceiver, IXmlSerializable {
		/// <summary>
		/// Stays null until something writes to it, or until Keys, Values or the public
		/// GetEnumerator is read.
		/// </summary>
		[NonSerialized]
		private Dictionary<TKey, TValue> _dict;
		/// <summary>
		/// These arrays hold data only between OnBeforeSerialize and the next OnAfterDeserialize.
		/// Null means no entries.
		/// </summary>
		[SerializeField]
		private TKey[] _keys;
		[SerializeField]
		private TValue[] _values;

		void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) {
			if(_dict == null) {
				_dict = new Dictionary<TKey, TValue>();
			}
			((ICollection<KeyValuePair<TKey, TValue>>)_dict).Add(item);
		}

		bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) {
			if(_dict == null) {
				return false;
			}
			return ((ICollection<KeyValuePair<TKey, TValue>>)_dict).Contains(item);
		}

		void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) {
			if(_dict == null) {
				return;
			}
			((ICollection<KeyValuePair<TKey, TValue>>)_dict).CopyTo(array, arrayIndex);
		}

		bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) {
			if(_dict == null) {
				return false;
			}
			return ((ICollection<KeyValuePair<TKey, TValue>>)_dict).Remove(item);
		}

		bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly {
			get {
				return false;
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			if(_dict == null) {
				return Enumerable.Empty<KeyValuePair<TKey, TValue>>().GetEnumerator();
			}
			return _dict.GetEnumerator();
		}

		IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() {
			if(_dict == null) {
				return Enumerable.Empty<KeyValuePair<TKey, TValue>>().GetEnumerator();
			}
			return _dict.GetEnumerator();
		}

		void ISerializationCallbackReceiver.OnAfterDeserialize() {
			// When either array is null, _dict is left as it was, not cleared.
			if(_keys != null && _values != null) {
				if(_dict == null) {
					_dict = new Dictionary<TKey, TValue>(_keys.Length);
				} else {
					_dict.Clear();
				}
				for(int i = 0; i < _keys.Length; i++) {
					// Assignment rather than Add makes a repeated key keep its last value, and
					// missing values get the default. For example, keys [a, b, c] with values [1,
					// 2] give c the default value.
					_dict[_keys[i]] = i < _values.Length ? _values[i] : default(TValue);
				}
			}
			_keys = null;
			_values = null;
		}

		void ISerializationCallbackReceiver.OnBeforeSerialize() {
			// An empty dictionary is stored as null arrays, and WriteXml then writes empty arrays
			// instead.
			if(_dict == null || _dict.Count == 0) {
				_keys = null;
				_values = null;
				return;
			}
			int count = _dict.Count;
			_keys = new TKey[count];
			_values = new TValue[count];
			int index = 0;
			foreach(var pair in _dict) {
				_keys[index] = pair.Key;
				_values[index] = pair.Value;
				index++;
			}
		}

		System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema() {
			return null;
		}

		// XmlSerializer writes the same key and value arrays that Unity serializes.
		void IXmlSerializable.WriteXml(XmlWriter writer) {
			((ISerializationCallbackReceiver)this).OnBeforeSerialize();
			new XmlSerializer(typeof(TKey[])).Serialize(writer, _keys ?? new TKey[0]);
			new XmlSerializer(typeof(TValue[])).Serialize(writer, _values ?? new TValue[0]);
		}

		void IXmlSerializable.ReadXml(XmlReader reader) {
			var keys = new XmlSerializer(typeof(TKey[]));
			// ReadStartElement consumes an empty wrapper element whole, and such an element has no
			// end tag, so nothing more is read.
			bool empty = reader.IsEmptyElement;
			reader.ReadStartElement();
			if(!empty) {
				// Reads the arrays only if the reader sits on a key array. The values array is
				// expected right after it, in the order WriteXml wrote them.
				if(keys.CanDeserialize(reader)) {
					_keys = (TKey[])keys.Deserialize(reader);
					_values = (TValue[])new XmlSerializer(typeof(TValue[])).Deserialize(reader);
				}
				// Files written before hold only empty pairs, which carry nothing to read.
				while(reader.NodeType != XmlNodeType.EndElement) {
					reader.Skip();
				}
				reader.ReadEndElement();
			}
			((ISerializationCallbackReceiver)this).OnAfterDeserialize();
		}

		public int Count {
			get {
				return _dict == null ? 0 : _dict.Count;
			}
		}

		public void Add(TKey key, TValue value) {
			if(_dict == null) {
				_dict = new Dictionary<TKey, TValue>();
			}
			_dict.Add(key, value);
		}

		public void Add(KeyValuePair<TKey, TValue> value) {
			if(_dict == null) {
				_dict = new Dictionary<TKey, TValue>();
			}
			_dict.Add(value.Key, value.Value);
		}

		public bool ContainsKey(TKey key) {
			if(_dict == null) {
				return false;
			}
			return _dict.ContainsKey(key);
		}

		public ICollection<TKey> Keys {
			get {
				if(_dict == null) {
					_dict = new Dictionary<TKey, TValue>();
				}
				return _dict.Keys;
			}
		}

		public bool Remove(TKey key) {
			if(_dict == null) {
				return false;
			}
			return _dict.Remove(key);
		}

		public bool TryGetValue(TKey key, out TValue value) {
			if(_dict == null) {
				value = default(TValue);
				return false;
			}
			return _dict.TryGetValue(key, out value);
		}

		public ICollection<TValue> Values {
			get {
				if(_dict == null) {
					_dict = new Dictionary<TKey, TValue>();
				}
				return _dict.Values;
			}
		}

		public TValue this[TKey key] {
			get {
				if(_dict == null) {
					// Matches Dictionary, which throws the same exception for a missing key.
					throw new KeyNotFoundException();
				}
				return _dict[key];
			}
			set {
				if(_dict == null) {
					_dict = new Dictionary<TKey, TValue>();
				}
				_dict[key] = value;
			}
		}

		public void Clear() {
			if(_dict != null) {
				_dict.Clear();
			}
		}

		/// <summary>
		/// Returns the struct enumerator, so foreach over this type avoids boxing. The explicit
		/// interface versions above return an empty enumerator instead of creating _dict.
		/// </summary>
		public Dictionary<TKey, TValue>.Enumerator GetEnumerator() {
			if(_dict == null) {
				_dict = new Dictionary<TKey, TValue>();
			}
			return _dict.GetEnumerator();
		}
	}
}
