namespace Minonex.Lib
{
	/// <summary>
	/// IPv4 addresses as numbers: the engine stores them in "DB order" (the address bytes as they
	/// stand in the packet, read as one little-endian number: System.Net.IPAddress's long); in
	/// "real order" the first byte is the highest, so numbers of a range count up one by one.
	/// </summary>
	public static class IPConvert
	{
		public static long DBToRealOrder(long address)
		{
			return ((address & 0xFF) << 24) | ((address & 0xFF00) << 8) | ((address >> 8) & 0xFF00) | ((address >> 24) & 0xFF);
		}
	}
}
