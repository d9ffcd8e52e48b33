/*
 * Chooses how an import treats an object: always clone it, skip it when it already exists, or
 * restore or clone it.
 */
namespace Galmeria.ServerUtils.ImportToProject
{
	public enum ImportStrategy
	{
		ForceCloneObject,
		SkipObjectIfExist,
		RestoreOrCloneObject
	}
}
