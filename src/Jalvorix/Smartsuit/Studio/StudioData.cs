/*
 * Abstract list of IValuable items that UI can index, count and search by display value.
 * Subclasses announce changes to listeners through OnDataChange by calling TriggerDataChagne.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	public abstract class StudioData : ScriptableObject
	{
		public delegate void DataSourceDel();
        
		public abstract int GetIndex(string value);
		public abstract int GetIndex(IValuable value);
        
		public event DataSourceDel OnDataChange;

		protected void TriggerDataChagne()
		{
			if (OnDataChange != null) OnDataChange();
		}

		public abstract IValuable this[int i]{
			get;
		}

		public abstract int Count{
			get;
		}
	}
}
