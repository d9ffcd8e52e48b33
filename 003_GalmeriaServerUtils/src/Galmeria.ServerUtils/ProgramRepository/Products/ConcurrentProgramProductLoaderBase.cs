/*
 * Base for loaders that read one program repository and register its products. LoadData has the
 * import helper open the repository and run ProductSelector on it. The selector offers each
 * product to the injected provider and collects the ids the provider accepts, and those ids become
 * the LoadedData that maps products to this repository's path. Subclasses supply only
 * RepositoryName.
 */
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Families;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ServerUtils.ImportToProject;
using Galmeria.ServerUtils.ProgramRepository.Families;
using Prisarix.Collections.WriteProtected.Constant.List;
using Prisarix.Collections.WriteProtected.ReadOnly.List;
using Prisarix.Common.Guard;

namespace Galmeria.ServerUtils.ProgramRepository.Products;

internal abstract class ConcurrentProgramProductLoaderBase : IConcurrentRepositoryLoader
{
	private readonly IConcurrentImportToProjectRepositoryHelper _importHelper;
	private readonly IConcurrentReadWriteProgramProductProvider _productDataProvider;

	public abstract string RepositoryName { get; }

	protected ConcurrentProgramProductLoaderBase(IConcurrentImportToProjectRepositoryHelper importHelper, IConcurrentReadWriteProgramProductProvider productDataProvider)
	{
		ThrowIf.Argument.IsNull(productDataProvider);
		ThrowIf.Argument.IsNull(importHelper);
		
		_importHelper = importHelper;
		_productDataProvider = productDataProvider;
	}

	public LoadedData LoadData(string repositoryPath)
	{
		ThrowIf.Argument.IsNull(repositoryPath);
		
		// If the repository cannot be read, the result is LoadedData.Empty, so no ids from this
		// file become importable.
		if (_importHelper.TryGetObjectsFromRepository(repositoryPath, ProductSelector, out ConstantList<ModelId> loadedData))
		{
			return LoadedData.CreateFromProducts(loadedData);
		}
				
		return LoadedData.Empty;
	}
	
	private ConstantList<ModelId> ProductSelector(IRepositoryReadAccess readConnection)
	{
		// The products are taken into a read-only list first so their count can size the builder.
		var productCollection = readConnection.GetProducts().ToReadOnly();
		
		// The product count is an upper bound, since rejected products are not added.
		ConstantList<ModelId>.Builder productIdListBuilder = ConstantList.CreateBuilder<ModelId>(productCollection.Count);
		
		foreach (var product in productCollection)
		{
			// Only products the provider accepts are listed, so a rejected product is never mapped
			// to this repository path.
			if(_productDataProvider.TryAdd(product))
			{
				productIdListBuilder.Add(product.ProductId);
			}
		}

		return productIdListBuilder.MoveToConstant();
	}
}
