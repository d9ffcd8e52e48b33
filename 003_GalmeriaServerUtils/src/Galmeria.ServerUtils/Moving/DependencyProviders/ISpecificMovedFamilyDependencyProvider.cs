/*
 * Declares a family dependency provider that also states, through FamilyType, which family type it
 * handles.
 */
using System;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Collections.WriteProtected.Constant.List;

namespace Galmeria.ServerUtils.Moving.DependencyProviders
{
	public interface ISpecificMovedFamilyDependencyProvider
	{
		Type FamilyType { get; }
		
		MovedObjectWithDependencies GetMovedFamilyDependencies(IReadOnlyPredefinedFamily family, ConstantList<ProductInstanceOrFamilyId> movedObjects, IRepositoryReadAccess connection);
	}
}
