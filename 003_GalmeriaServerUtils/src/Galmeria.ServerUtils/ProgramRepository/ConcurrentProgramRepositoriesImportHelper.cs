/*
 * Resolves program families and products that live in shared repository files and imports them
 * into a project repository. The constructor scans a ProgramOptions folder under local app data
 * for repository files. Each injected loader reads the file whose name matches its RepositoryName,
 * and the results build two maps from family facade id and product model id to repository path.
 * The Try methods look up that path and pass the import to the import-to-project helper, with a
 * selector that picks the single matching root object. A missing folder or repository raises an
 * error notification instead of an exception and leaves the affected ids unmapped.
 */
using System.Diagnostics.CodeAnalysis;
using Galmeria.Application;
using Galmeria.Cloning.Data;
using Galmeria.Core.Container.Abstractions;
using Galmeria.Core.Container.ProjectScope;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.EventBroker;
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Families;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ModelsRepository.Products;
using Galmeria.Notification;
using Galmeria.ServerUtils.ImportToProject;
using Prisarix.Collections.WriteProtected.Constant.List;
using Prisarix.Collections.WriteProtected.ReadOnly.List;
using Prisarix.Common.Extensions;
using Prisarix.Common.Guard;

namespace Galmeria.ServerUtils.ProgramRepository;

/// <summary>
/// Instance per project lifetime scope, so the folder scan and the repository loading run once for
/// each project scope.
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentProgramRepositoriesImportHelper : IConcurrentProgramRepositoriesImportHelper
{
	private readonly IConcurrentImportToProjectRepositoryHelper _importHelper;
	/// <summary>
	/// Applied to every subfolder (SearchOption.AllDirectories), not just the top folder.
	/// </summary>
	private const string RepositorySearchPattern = "*.repository";

	/// <summary>
	/// These empty defaults stay in place when the folder is missing, so every lookup then returns
	/// false instead of failing; the maps are only read after construction.
	/// </summary>
	private readonly IReadOnlyDictionary<FamilyFacadeId, string> _familyToRepositoryPaths = new Dictionary<FamilyFacadeId, string>();
	private readonly IReadOnlyDictionary<ModelId, string>        _productToRepositoryPaths = new Dictionary<ModelId, string>();


	public ConcurrentProgramRepositoriesImportHelper(
		IConcurrentImportToProjectRepositoryHelper importHelper,
		IApplicationInformation                    applicationInformation,
		IProjectLocation                           projectLocation,
		IConcurrentEventPublisher                  eventPublisher,
		IReadOnlyList<IConcurrentRepositoryLoader> programRepositoryLoaders)
	{
		ThrowIf.Argument.IsNull(programRepositoryLoaders);
		ThrowIf.Argument.IsNull(eventPublisher);
		ThrowIf.Argument.IsNull(applicationInformation);
		ThrowIf.Argument.IsNull(importHelper);
		ThrowIf.Argument.IsNull(projectLocation);

		_importHelper = importHelper;
		// Builds the path LocalAppDataFolder/common/ProgramOptions; repositories are looked up
		// only there.
		var programOptionsPath = Path.Combine(applicationInformation.LocalAppDataFolder, "common", "ProgramOptions");
		if (TryGetRepositories(programOptionsPath, projectLocation, out var repositories))
		{
			LoadProgramRepositoriesData(repositories, eventPublisher, programRepositoryLoaders.ToReadOnly(), out var productToRepositoryPaths, out var familyToRepositoryPaths);
			_productToRepositoryPaths = productToRepositoryPaths;
			_familyToRepositoryPaths = familyToRepositoryPaths;
		}
		else
		{
			// A missing folder is reported to the user as an error notification and construction
			// still succeeds.
			eventPublisher.Publish(typeof(object), new ShowNotificationEventArgs(Resources.Strings.CouldntFindTheDirectory(programOptionsPath), NotificationLevel.Error));
		}
	}

	/// <summary>
	/// Loaders run in list order, and each one's family and product ids are mapped to that loader's
	/// repository file; because Dictionary.Add throws on a duplicate key, the same id reported
	/// twice, by one repository or by two, makes the constructor throw.
	/// </summary>
	private static void LoadProgramRepositoriesData(
		IReadOnlyDictionary<string, string>          repositories,
		IConcurrentEventPublisher                    eventPublisher,
		ReadOnlyList<IConcurrentRepositoryLoader>    programRepositoryLoaders,
		out Dictionary<ModelId, string>              productToRepositoryPaths,
		out Dictionary<FamilyFacadeId, string>       familyToRepositoryPaths)
	{
		productToRepositoryPaths = new();
		familyToRepositoryPaths = new();

		foreach (var loader in programRepositoryLoaders)
		{
			if (repositories.TryGetValue(loader.RepositoryName, out var repositoryPath))
			{
				var loadedData = loader.LoadData(repositoryPath);
				// The lambdas are static and take the maps and the path through the state tuple,
				// so they capture nothing from the loop.
				loadedData.ApplyForAllData(static (facadeId, ctx) => ctx.familyToRepositoryPath.Add(facadeId, ctx.repositoryPath),
					static (productId, ctx) => ctx.productToRepositoryPath.Add(productId, ctx.repositoryPath),
					(familyToRepositoryPath: familyToRepositoryPaths, productToRepositoryPath: productToRepositoryPaths, repositoryPath));
			}
			else
			{
				// A loader whose repository name is not among the found files is reported and
				// skipped; the other loaders still run.
				eventPublisher.Publish(typeof(object),
					new ShowNotificationEventArgs(Resources.Strings.CouldntFindTheRepository(loader.RepositoryName), NotificationLevel.Error));
			}
		}
	}

	public bool TryImportProgramFamily(FamilyFacadeId facadeId, ICloningRepositoryAccess cloningAccess)
	{
		ThrowIf.Argument.IsNull(cloningAccess);
		ThrowIf.Argument.IsNull(facadeId);
		if (_familyToRepositoryPaths.TryGetValue(facadeId, out var repositoryPath))
		{
			// DoNotRestoreDeletedFamilyElement is used by all three import paths in this class.
			var reimportStrategyMap = new ReimportStrategyMap(ReimportStrategy.DoNotRestoreDeletedFamilyElement);
			_importHelper.ImportFrom(repositoryPath,
				GenerateImportFamilySelector(facadeId),
				cloningAccess,
				new CloningParameters().WithReimportStrategyMap(reimportStrategyMap),
				ImportStrategy.SkipObjectIfExist);
			// True means only that the facade id was mapped and ImportFrom returned; whether the
			// selector found the family is not checked here.
			return true;
		}

		return false;
	}

	public bool TryCreateProductFromTemplate(ModelId modelId, ICloningRepositoryAccess cloningAccess)
	{
		ThrowIf.Argument.IsNull(cloningAccess);
		if (_productToRepositoryPaths.TryGetValue(modelId, out var repositoryPath))
		{
			var reimportStrategyMap = new ReimportStrategyMap(ReimportStrategy.DoNotRestoreDeletedFamilyElement);
			_importHelper.ImportFrom(repositoryPath,
				GenerateImportProductSelector(modelId),
				cloningAccess,
				new CloningParameters().WithReimportStrategyMap(reimportStrategyMap),
				ImportStrategy.ForceCloneObject);
			return true;
		}

		return false;
	}

	public bool TryGetOrImportProgramProduct(ModelId modelId, ICloningRepositoryAccess cloningAccess, [MaybeNullWhen(false)] out IProduct product)
	{
		ThrowIf.Argument.IsNull(cloningAccess);
		
		// A product already in the target repository is returned without touching any program
		// repository.
		if (cloningAccess.TryGetRootObject<IProduct>(modelId, out product))
		{
			return true;
		}
		
		var reimportStrategyMap = new ReimportStrategyMap(ReimportStrategy.DoNotRestoreDeletedFamilyElement);
		return TryImportProgramProduct(modelId, cloningAccess, reimportStrategyMap, out product);
	}
	
	/// <summary>
	/// Succeeds only if the model id is mapped, the import reports success, and the model id of the
	/// first imported object resolves to a root IProduct in the target; note that the lookup uses
	/// that imported id, not the requested one.
	/// </summary>
	private bool TryImportProgramProduct(ModelId modelId, ICloningRepositoryAccess cloningAccess, ReimportStrategyMap reimportStrategyMap, [MaybeNullWhen(false)] out IProduct importedProductInstance)
	{
		if (_productToRepositoryPaths.TryGetValue(modelId, out var repositoryPath) &&
		    _importHelper.TryImportFrom(repositoryPath,
			    GenerateImportProductSelector(modelId),
			    cloningAccess,
			    new CloningParameters().WithReimportStrategyMap(reimportStrategyMap), ImportStrategy.SkipObjectIfExist,
			    out var importedObjects))
		{
			if (importedObjects.FirstOrDefault()?.Id.DataObjectId.ModelId is { } id && cloningAccess.TryGetRootObject<IProduct>(id, out importedProductInstance))
			{
				return true;
			}
		}

		// Covers every failure branch, including an empty import result, so the out value is null
		// whenever false is returned.
		importedProductInstance = null;
		return false;
	}

	/// <summary>
	/// Builds a map from file name without extension to full path, with case-insensitive keys; for
	/// example, Levels.repository and sub/levels.repository both map to the key "Levels", and
	/// TryAdd keeps whichever file GetFiles lists first.
	/// </summary>
	private static bool TryGetRepositories(string repositoryFolderPath, IProjectLocation projectLocation, [MaybeNullWhen(false)] out IReadOnlyDictionary<string, string> repositoryPathByName)
	{
		if (!Directory.Exists(repositoryFolderPath))
		{
			repositoryPathByName = null;
			return false;
		}

		var files = Directory.GetFiles(repositoryFolderPath, RepositorySearchPattern, SearchOption.AllDirectories);

		string projectFullPath = Path.GetFullPath(projectLocation.FullPath);
		var dictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		foreach (var file in files)
		{
			// Leaves out the project's own file when it sits inside the scanned folder, so the
			// project cannot be loaded as a program repository.
			if (!Path.GetFullPath(file).Equals(projectFullPath, StringComparison.OrdinalIgnoreCase))
			{
				dictionary.TryAdd(Path.GetFileNameWithoutExtension(file), file);
			}
		}

		repositoryPathByName = dictionary;
		return true;
	}
	
	/// <summary>
	/// The selector returns one product whose ProductId equals modelId, or an empty array; the
	/// importer then has nothing to copy.
	/// </summary>
	private static Func<ICloningRepositoryReadAccess, IReadOnlyList<IReadOnlyRepositoryRootObject>> GenerateImportProductSelector(ModelId modelId)
		=> connection => connection.GetRootObjects<IReadOnlyProduct>()
		                  .FirstOrDefault(d => d.ProductId.Equals(modelId))
		                  is { } product
			                  ? new[] { product }
			                  : Array.Empty<IReadOnlyRepositoryRootObject>();

	/// <summary>
	/// Same shape as the product selector, matching custom family descriptions by FacadeId.
	/// </summary>
	private static Func<ICloningRepositoryReadAccess, IReadOnlyList<IReadOnlyRepositoryRootObject>> GenerateImportFamilySelector(FamilyFacadeId facadeId)
		=> connection => connection.GetRootObjects<IReadOnlyCustomFamilyDescription>()
		                  .FirstOrDefault(d => d.FacadeId.Equals(facadeId))
		                  is { } familyDescription
			                  ? new[] { familyDescription }
			                  : Array.Empty<IReadOnlyRepositoryRootObject>();
}
