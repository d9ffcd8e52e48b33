/*
 * Declares three operations on a cloned repository object: adding it to a destination product and
 * view, transforming it with a matrix using a clone map and clone pair, and modifying it for the
 * destination product.
 */
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ModelsRepository.Products;
using Galmeria.ModelsRepository.Views;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.CloningAdapters
{
	public interface IConcurrentClonedSpaceObjectAdapter
	{
		/// <summary>
		/// Takes a writable cloned object together with the product and view it is to be placed in.
		/// </summary>
		void AddClonedObjectToModel(IReadWriteRepositoryObject clonedObject, IProduct destinationProduct, IProductView destinationView);
		/// <summary>
		/// Works from read access only and receives the pairing from the clone map together with
		/// the matrix to apply.
		/// </summary>
		void TransformClonedObject(IRepositoryReadAccess readAccess, ICloneMap cloneMap, ClonePair clonePair, TransformationMatrix transformBy);
		/// <summary>
		/// Unlike the add step, this receives no view, only the destination product.
		/// </summary>
		void ModifyClonedObject(IReadWriteRepositoryObject clonedObject, IProduct destinationProduct);
	}
}
