using Minonex.Lib.WVH;

namespace Minonex.WVH
{
	/// <summary>
	/// Engine data that carries a configuration table (a virtual service, a component of it):
	/// callers reach the table as config, or by name straight on the object.
	/// </summary>
	public class ConfigData
	{
		public EDictionary config = new EDictionary();

		public object this[string name]
		{
			get { return config[name]; }
			set { config[name] = value; }
		}
	}
}
