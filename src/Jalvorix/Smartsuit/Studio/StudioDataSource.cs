/*
 * Generic list-backed StudioData. It stores items in a serialized list and raises OnDataChange
 * after Add, AddRange, Remove and Clear. When RequireInitialize is true, it runs the subclass's
 * Init before the first read through Data, Count, the indexer or GetIndex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Jalvorix.Smartsuit.Studio
{
	[Serializable]
	public abstract class StudioDataSource<T> : StudioData where T : IValuable
	{
		[SerializeField]
		protected List<T> _data = new List<T>();
	    
		/// <summary>
		/// Not serialized, so it starts false again after each load and Init can run again then.
		/// </summary>
		[NonSerialized]
		bool initialized = false;

		protected virtual bool RequireInitialize { get { return false; } }


		public abstract void Init();

		void InitIfRequired()
		{
			if (!initialized && RequireInitialize)
			{
				Init();
				initialized = true;
			}
		}

		public T[] Data { 
			get
			{
				InitIfRequired();
				return _data.ToArray();
			}
		}
	
		public void Add(T item)
		{
			_data.Add(item);
			TriggerDataChagne();
		}

		public void AddRange(IEnumerable<T> items)
		{
			_data.AddRange(items);
			TriggerDataChagne();
		}
		
		/// <summary>
		/// Clears without an event, so listeners get one change notification, raised after the new
		/// items are added.
		/// </summary>
		public void ResetRange(IEnumerable<T> items)
		{
			_data.Clear();
			AddRange(items);
		}
	    
		public void Remove(T item)
		{
			_data.Remove(item);
			TriggerDataChagne();
		}

		public bool Contains(T item)
		{
			return _data.Contains(item);
		}
	    
		/// <summary>
		/// Returns the position of the first item whose AsValue equals value, or -1 when none does.
		/// </summary>
		public override int GetIndex(string value)
		{
			InitIfRequired();
			var i = 0;
			foreach (var val in _data)
			{
				if (val.AsValue() == value) 
					return i;
				i++;
			}
			return -1;
		}
		
		public override int GetIndex(IValuable value)
		{
			InitIfRequired();
			// The cast throws when value is not a T; an item that is not in the list gives -1.
			return _data.IndexOf((T) value);
		}
	    
		public override IValuable this[int i]{
			get
			{
				InitIfRequired();
				return _data[i];
			}
		}

		public override int Count
		{
			get
			{
				InitIfRequired();
				return _data.Count;
			}
		}

		public virtual void Clear()
		{
			_data.Clear();
			TriggerDataChagne();
		}
		
		/// <summary>
		/// Walks _data directly without InitIfRequired, unlike Data, Count and the indexer.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			foreach (var foo in _data)
			{
				yield return foo;
			}
		}
		
		protected static string readFile(string fileName, System.Text.Encoding desiredEncoding)
		{
			return File.ReadAllText(fileName);
		}
	}
}
