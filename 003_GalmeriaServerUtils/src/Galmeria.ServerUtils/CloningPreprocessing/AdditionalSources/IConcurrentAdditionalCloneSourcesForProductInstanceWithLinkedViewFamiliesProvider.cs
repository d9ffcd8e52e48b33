/*
 * Declares a provider that yields additional clone sources for a product instance within a given
 * source view. The result is an enumerable, which may be empty.
 */
using System.Collections.Generic;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Views;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources
{
	internal interface IConcurrentAdditionalCloneSourcesForProductInstanceWithLinkedViewFamiliesProvider
	{
		IEnumerable<AdditionalCloneSource> Provide(IReadOnlyProductView sourceView, IReadOnlyProductInstance productInstance);
	}
}
