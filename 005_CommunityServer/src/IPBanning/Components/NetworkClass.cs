/*
 * Lists network classes A to E, with Unknown as the zero default.
 */
using System.Net.Sockets;

namespace CommunityServer.IPBanning.Components
{
	public enum NetworkClass
	{
	Unknown = 0,
	A,
	B,
	C,
	D,
	E
	}
}
