/*
 * Contract with two attempts, adding a page or evicting one; each reports success.
 */
namespace Galmeria.ParametricModeling.FasterHeapSizeTracking;

internal interface IFasterLogPagesManager
{
	bool TryAddNewPageForUse();

	bool TryEvictOldestUsedPage();
}
