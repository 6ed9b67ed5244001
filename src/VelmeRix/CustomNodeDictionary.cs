/*
 * Maps byte keys to TrieNode children using two parallel arrays that are searched linearly and
 * kept compact, so entries always sit in slots 0 to _count-1. Add grows the arrays by doubling.
 * Remove moves the last entry into the freed slot and halves the arrays once they are half empty.
 * The indexer setter either updates an entry, adds one or removes one. Entry order follows
 * insertion only until the first removal.
 */
namespace VelmeRix;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

public class CustomNodeDictionary : IEnumerable<KeyValuePair<byte, TrieNode>>
{
	private byte[] _keys;
	private TrieNode[] _values;

	private byte _count;

	public void Add(byte key, TrieNode value)
	{
		if (ContainsKey(key))
		{
			throw new ArgumentException($"Key {key} already exists.");
		}

		if (_keys == null || this._count >= _keys.Length)
		{
			// Capacities go 2, 4, 8 and so on, capped at 256, which is one slot per possible byte
			// key.
			var newSize = _keys == null ? 2 : Math.Min(_keys.Length * 2, 256);
			Array.Resize(ref _keys, newSize);
			Array.Resize(ref _values, newSize);
		}

		_keys[this._count] = key;
		_values[this._count] = value;
		this._count++;
	}

	public IEnumerable<TrieNode> Values
	{
		get
		{
			if (this._count == 0) {
				yield break;
			}

			for (var i = 0; i < this._count; i++) {
				yield return _values[i];
			}
		}
	}

	public bool TryGetValue(byte key, [NotNullWhen(true)] out TrieNode value)
	{
		if (this._count == 0 || _keys == null)
		{
			value = null;
			return false;
		}

		for (var i = 0; i < this._count; i++) {
			if (_keys[i] == key)
			{
				value = _values[i];
				return true;
			}
		}

		value = null;
		return false;
	}

	public TrieNode this[byte key]
	{
		set {
			// Assigning null deletes the key instead of storing a null child.
			if (value == null) {
				Remove(key);
				return;
			}

			for (var i = 0; i < this._count; i++) {
				if (_keys[i] == key) {
					_values[i] = value;
					return;
				}
			}

			// Reached only when the key is absent, so Add's duplicate check passes, and Add may
			// resize.
			Add(key, value);
		}
	}

	public bool ContainsKey(byte key)
	{
		if (this._count == 0) {
			return false;
		}

		for (var i = 0; i < this._count; i++) {
			if (_keys[i] == key)
			{
				return true;
			}
		}

		return false;
	}

	public bool Remove(byte key)
	{
		if (_keys == null)
		{
			return false;
		}

		for (var i = 0; i < this._count; i++) {
			if (_keys[i] == key) {
				// Move the last element to this position for efficiency
				_keys[i] = _keys[this._count - 1];
				_values[i] = _values[this._count - 1];
				this._count--;

				// Shrink the array if it's mostly empty
				if (this._count <= _keys.Length / 2 && _keys.Length > 4) {
					var newSize = Math.Max(4, _keys.Length / 2);
					Array.Resize(ref _keys, newSize);
					Array.Resize(ref _values, newSize);
				}

				return true;
			}
		}

		return false;
	}

	public IEnumerator<KeyValuePair<byte, TrieNode>> GetEnumerator() {
		for (var i = 0; i < this._count; i++) {
			yield return new KeyValuePair<byte, TrieNode>(_keys[i], _values[i]);
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public void Clear()
	{
		this._count = 0;
		// With the arrays dropped, the next Add starts again at 2 slots.
		_keys = null;
		_values = null;
	}
}
