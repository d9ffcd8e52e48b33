/*
 * Declares a check of whether a new predefined family can be cloned into a destination product. A
 * cloneable-object checker is passed in, and an error description is returned through an out
 * parameter.
 */
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;

namespace Galmeria.ServerUtils.CloningPreprocessing.SourcesValidation
{
    internal interface IFamilyCloningValidator
	{
		bool CanCloneFamily(IReadOnlyProduct destinationProduct, ViewsCloningContext viewCloningContext, IReadOnlyPredefinedFamily newFamily, IRepositoryReadAccess connection, ICloneableObjectChecker cloneableObjectChecker, out string errorDescription);
	}
}
