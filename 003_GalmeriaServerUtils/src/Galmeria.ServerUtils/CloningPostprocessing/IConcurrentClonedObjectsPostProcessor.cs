/*
 * Declares a single post-processing step that receives the cloning data, the clone map and the
 * cloning repository access.
 */
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ServerUtils.Cloning;

namespace Galmeria.ServerUtils.CloningPostprocessing
{
	internal interface IConcurrentClonedObjectsPostProcessor
	{
		void PostProcess(CloningMultipleObjectsData cloningData, ICloneMap cloneMap, ICloningRepositoryAccess connection);
	}
}
