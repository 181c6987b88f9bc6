/*
 * Handles the save step for an upload by getting the current provisioning engine and returning
 * true.
 */
using Minonex.CP.Lib;

namespace Minonex.CP
{
	public class UploadForm : GenericUploadForm
    {
        protected override bool SaveFile( string filename, byte[] data )
        {
            ConnectionManager.CurrentProvEngine();
            return true;
        }
    }
}
