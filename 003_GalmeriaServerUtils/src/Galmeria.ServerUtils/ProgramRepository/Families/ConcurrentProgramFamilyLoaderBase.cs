/*
 * Loads program family data from a repository path. The import helper reads the repository through
 * a selector that turns each custom family description into a ProgramFamilyData. The result is
 * registered in the shared family provider, and a LoadedData summary is returned. Subclasses only
 * supply RepositoryName.
 */
#nullable enable

using Galmeria.ServerUtils.ImportToProject;
using Prisarix.Collections.WriteProtected.Constant.List;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Objects;

using Galmeria.ServerUtils.ProgramRepository.Families;
using Galmeria.ModelsRepository.Families;
using Galmeria.ModelsRepository.BasicData;

namespace Galmeria.ServerUtils.ProgramRepository.Families;

internal abstract class ConcurrentProgramFamilyLoaderBase : IConcurrentRepositoryLoader
{
    private readonly IConcurrentImportToProjectRepositoryHelper _importHelper;
    private readonly IConcurrentFamilyFacadeDataCreator _familyFacadeDataCreator;
    private readonly IConcurrentReadWriteProgramFamilyProvider _programFamilyProvider;

    public abstract string RepositoryName { get; }

    protected ConcurrentProgramFamilyLoaderBase
        (IConcurrentImportToProjectRepositoryHelper importHelper
        , IConcurrentFamilyFacadeDataCreator familyFacadeDataCreator
        , IConcurrentReadWriteProgramFamilyProvider programFamilyProvider)
    {
        Guard.ThrowIf.Argument.IsNull(programFamilyProvider);
        Guard.ThrowIf.Argument.IsNull(familyFacadeDataCreator);
        Guard.ThrowIf.Argument.IsNull(importHelper);

        this._importHelper = importHelper;
        this._familyFacadeDataCreator = familyFacadeDataCreator;
        this._programFamilyProvider = programFamilyProvider;
    }

    public LoadedData LoadData(string repositoryPath)
    {
        Guard.ThrowIf.Argument.IsNull(repositoryPath);

        // The selector is handed to the import helper. If the helper reports failure, nothing is
        // added to the provider and LoadedData.Empty is returned.
        if (this._importHelper.TryGetObjectsFromRepository<ProgramFamilyData>(repositoryPath, this.StandardFamilyFacadeSelector, out var loadedFamilies))
        {
            // The families are registered before the summary is built, so if AddRange throws,
            // LoadData throws and returns no result.
            this._programFamilyProvider.AddRange(loadedFamilies);

            return LoadedData.CreateFromFamilies(loadedFamilies);
        }

        return LoadedData.Empty;
    }

    private ConstantList<ProgramFamilyData> StandardFamilyFacadeSelector(IRepositoryReadAccess readConnection)
    {
        // Capacity starts at 0 and one entry is added per custom family description, so a
        // connection with no descriptions yields an empty list.
        var builder = ConstantList.CreateBuilder<ProgramFamilyData>(0);

        foreach (var repositoryCustomFamily in readConnection.CustomFamilyDescriptions)
        {
            var familyData = this._familyFacadeDataCreator.CreateProgramFamilyData(repositoryCustomFamily);

            // Each entry pairs the description's Id with the facade data created from that same
            // description.
            builder.Add(new ProgramFamilyData(repositoryCustomFamily.Id, familyData));
        }

        return builder.MoveToConstant();
    }
}
