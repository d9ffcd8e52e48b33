/*
 * Declares a validator for clone sources of one data type, identified by SourceDataTypeId. It
 * returns whether the source can be cloned into the destination product and gives an error
 * description through an out parameter.
 */
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ModelsRepository.Products;

namespace Galmeria.ServerUtils.CloningPreprocessing.SourcesValidation
{
	internal interface IConcurrentCloneSourceValidator
	{
		DataTypeId SourceDataTypeId{ get; }
		
		bool CanClone(IReadOnlyProduct destinationProduct, ViewsCloningContext viewCloningContext, IReadOnlyRepositoryObject cloneSource, IRepositoryReadAccess connection, ICloneableObjectChecker cloneableObjectChecker, out string errorDescription);
	}
}
