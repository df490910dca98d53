using UnityEngine;

namespace DriftwoodIsland
{
	/// <summary> Extra content of a logbook choice entry, about one model. </summary>
	public class LogbookAddon<U> : MonoBehaviour
	{
		private U data;

		public U Data
		{
			get { return data; }
			set
			{
				data = value;
				Refresh();
			}
		}

		protected virtual void Refresh() {}
	}
}
