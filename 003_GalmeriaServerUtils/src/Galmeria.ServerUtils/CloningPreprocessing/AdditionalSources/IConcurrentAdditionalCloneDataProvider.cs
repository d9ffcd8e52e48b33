/*
 * Declares a provider that builds AdditionalCloneData for a clone source carrying a
 * transformation. SourceDataTypeId identifies the source data type it serves.
 */
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ServerUtils.Cloning;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources
{
	internal interface IConcurrentAdditionalCloneDataProvider
	{
		DataTypeId SourceDataTypeId { get; }
		
		AdditionalCloneData Provide(CloneSourceWithTransformation cloneSource, ViewsCloningContext viewsCloningContext, IRepositoryReadAccess connection);
	}
}
