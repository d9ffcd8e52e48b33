/*
 * Declares three Try operations on a cloning repository access: importing a program family by
 * facade id, creating a product from a template by model id, and getting or importing a program
 * product.
 */
using System.Diagnostics.CodeAnalysis;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Products;

namespace Galmeria.ServerUtils.ProgramRepository
{
	public interface IConcurrentProgramRepositoriesImportHelper
	{
		bool TryImportProgramFamily(FamilyFacadeId facadeId, ICloningRepositoryAccess cloningAccess);
		
		bool TryCreateProductFromTemplate(ModelId modelId, ICloningRepositoryAccess cloningAccess);

		/// <summary>
		/// MaybeNullWhen(false) means product must not be used when the method returns false.
		/// </summary>
		bool TryGetOrImportProgramProduct(ModelId modelId, ICloningRepositoryAccess cloningAccess, [MaybeNullWhen(false)] out IProduct product);
	}
}
