/*
 * Declares the preprocessing step that turns cloning data and read access into a
 * ClonePreprocessingResult.
 */
using Galmeria.ModelsRepository.Connection;
using Galmeria.ServerUtils.Cloning;

namespace Galmeria.ServerUtils.CloningPreprocessing
{
    /// <summary>
    /// Distinguishes three view situations: no views available, views that differ, and views that
    /// are the same.
    /// </summary>
    internal enum ViewsCloningContextStatus
    {
        ViewsAreNotAvailable,
        ViewsAreNotSame,
        ViewsAreSame
    }
	internal interface IConcurrentCloneSourcesPreprocessor
	{
		ClonePreprocessingResult Preprocess(CloningMultipleObjectsData cloningData, IRepositoryReadAccess connection);
	}
}
