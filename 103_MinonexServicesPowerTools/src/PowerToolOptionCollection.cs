/*
 * Options keyed by Name, so Add throws on a repeated name. Plain enumeration yields the options
 * themselves, and GetDictionaryEnumerator yields name/option entries. Clone fills a new collection
 * with the same option objects.
 */
using System;
using System.Collections;

using System.Collections.Specialized;

namespace Minonex.Services.PowerTools
{
	[Serializable]
	public class PowerToolOptionCollection : ListDictionary, ICloneable
	{
		public void Add(PowerToolOption option)
		{
			base.Add(option.Name, option);
		}

		public new PowerToolOption this[string key]
		{
			get
			{
				return base[key] as PowerToolOption;
			}
		}

		public IDictionaryEnumerator GetDictionaryEnumerator()
		{
			return base.GetEnumerator();
		}

		public new IEnumerator GetEnumerator()
		{
			return Values.GetEnumerator();
		}

		virtual public object Clone()
		{
			PowerToolOptionCollection cloned = new PowerToolOptionCollection();
			foreach (PowerToolOption option in this)
			{
				cloned.Add(option);
			}

			return cloned;
		}		
}
}
