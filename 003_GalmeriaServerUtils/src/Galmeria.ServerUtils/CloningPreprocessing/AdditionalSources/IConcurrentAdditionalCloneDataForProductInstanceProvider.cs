/*
 * Declares a provider that builds AdditionalCloneData for a product instance from a views cloning
 * context and read access.
 */
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Products;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources
{
	internal interface IConcurrentAdditionalCloneDataForProductInstanceProvider
	{
		AdditionalCloneData Provide(IReadOnlyProductInstance productInstance, ViewsCloningContext viewsCloningContext, IRepositoryReadAccess connection);
	}
}
