/*
 * Declares a parameterless callback type, Reorganization, that returns nothing.
 */
namespace Galnevex.Library
{
	public delegate void Reorganization();
}
