/*
 * Declares how to turn a list of moved object ids into an ordered list of those objects together
 * with their dependencies.
 */
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Prisarix.Collections.WriteProtected.Constant.List;

namespace Galmeria.ServerUtils.Moving.DependencyProviders
{
	public interface IMovedObjectDependencyProvider
	{
		ConstantList<MovedObjectWithDependencies> GetOrderedMovedObjectsWithDependencies(ConstantList<ProductInstanceOrFamilyId> movedObjects, IRepositoryReadAccess connection);
	}
}
