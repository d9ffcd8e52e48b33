/*
 * Declares a provider of AdditionalCloneData for a predefined family. It receives a transformation
 * matrix, a views cloning context and read access, and FamilyBaseType states which family type it
 * serves.
 */
using System;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources
{
	internal interface IConcurrentAdditionalCloneDataForPredefinedFamilyProvider
	{
		Type FamilyBaseType { get; }
		
		AdditionalCloneData Provide(IReadOnlyPredefinedFamily family, TransformationMatrix transformBy, ViewsCloningContext viewsCloningContext, IRepositoryReadAccess connection);
	}
}
