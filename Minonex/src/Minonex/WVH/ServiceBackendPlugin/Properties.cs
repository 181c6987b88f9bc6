namespace Minonex.WVH.ServiceBackendPlugin
{
	// Values another plug-in exports, imported into a field marked [Import]: calling Invoke()
	// reads the current value from the exporting plug-in.
	public delegate string StringProperty();
	public delegate int IntProperty();
	public delegate bool BoolProperty();
	public delegate long LongProperty();
	/// <summary>An exported function from one string to another (e.g. a site name to a URL).</summary>
	public delegate string StringString(string value);
}
