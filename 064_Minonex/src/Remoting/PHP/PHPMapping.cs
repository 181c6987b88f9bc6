/*
 * Result carrier returned across remoting: Number 0 means success and -1 means failure, and
 * Message holds one text per mapping slot.
 */
using System;

namespace Minonex.Remoting.PHP
{
	
	/// <summary>
	/// Remoting Layer.
	/// </summary>
	[Serializable]
	public class PHPMapping
	{
		public int Number;

		public string[] Message;

		public PHPMapping ()
		{
			Number = 0;
			Message = null;
		}
	}
}
