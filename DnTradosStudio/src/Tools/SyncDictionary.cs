using System.Collections.Generic;

namespace DnTradosStudio.Tools
{
	/// <summary>
	/// A dictionary that locks itself on each call: the host calls from several threads.
	/// </summary>
	public class SyncDictionary<TKey, TValue>
	{
		/// <summary>
		/// The inner dictionary is the lock object and never leaves this class, so no outside code
		/// can hold its lock.
		/// </summary>
		private readonly Dictionary<TKey, TValue> _Dictionary = new Dictionary<TKey, TValue>();

		public int Count
		{
			get { lock(_Dictionary) return _Dictionary.Count; }
		}

		/// <summary>A copy of the values, safe to enumerate.</summary>
		public List<TValue> Values
		{
			// The copy is made under the lock, and later changes don't reach it.
			get { lock(_Dictionary) return new List<TValue>(_Dictionary.Values); }
		}

		public void Add(TKey key, TValue value)
		{
			// A duplicate key throws ArgumentException, as Dictionary.Add does.
			lock(_Dictionary) _Dictionary.Add(key, value);
		}

		public bool ContainsKey(TKey key)
		{
			lock(_Dictionary) return _Dictionary.ContainsKey(key);
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			lock(_Dictionary) return _Dictionary.TryGetValue(key, out value);
		}

		public void Clear()
		{
			lock(_Dictionary) _Dictionary.Clear();
		}
	}
}
