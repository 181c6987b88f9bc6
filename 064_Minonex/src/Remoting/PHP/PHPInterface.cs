/*
 * Declares the three PHP script-map operations that the remoting server exposes, each keyed by a
 * site number.
 */
namespace Minonex.Remoting.PHP
{
	public interface PHPInterface
	{
		PHPMapping AddPHP(int id, int PhpType );

		PHPMapping DeletePHP(int id, int PhpType);

		string[] GetPHPMapping(int id);
	}
}
