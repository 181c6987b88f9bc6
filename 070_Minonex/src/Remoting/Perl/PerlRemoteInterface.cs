using System;

namespace Minonex.Remoting.Perl
{
	/// <summary>
	/// Serializable so it can be returned by value across remoting.
	/// </summary>
	[Serializable]
	public class PerlMapping
	{
		/// <summary>
		/// 0 means every extension succeeded, and -1 means at least one failed or none is
		/// configured.
		/// </summary>
		public int Number;
		public string[] Message;

		public PerlMapping()
		{
			Number = 0;
			Message = null;
		}

	}

    /// <summary>
    /// Contract shared by the remote service and local mode; ids are IIS site indexes.
    /// </summary>
    public interface PerlInterface
    {
        /// <summary>
        /// Add Perl Mapping
        /// </summary>
        PerlMapping AddPerl(int id);

        /// <summary>
        /// Delete Perl Mapping
        /// </summary>
        PerlMapping DeletePerl(int id);
            
        /// <summary>
        /// Retrieve the Perl Mapping
        /// </summary>
        string[] GetPerlMapping(int id);
    }
}
