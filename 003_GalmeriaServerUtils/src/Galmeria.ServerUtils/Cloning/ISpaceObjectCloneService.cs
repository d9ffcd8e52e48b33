/*
 * Declares cloning of several objects described by CloningMultipleObjectsInfo. One variant returns
 * nothing, and the other returns the instance ids of the resulting objects.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;

#nullable enable
namespace Galmeria.ServerUtils.Cloning
{
	public interface ISpaceObjectCloneService
	{
		/// <summary>
		/// The connection is annotated AllowNull, so implementations must accept a null write
		/// access.
		/// </summary>
		void CloneObjects([AllowNull] RepositoryWriteAccess connection, CloningMultipleObjectsInfo cloningInfo);

		/// <summary>
		/// Same inputs as CloneObjects, but the result is a List of InstanceId values.
		/// </summary>
		List<InstanceId> CloneAndGetObjects([AllowNull] RepositoryWriteAccess connection, CloningMultipleObjectsInfo cloningInfo);
	}
}
