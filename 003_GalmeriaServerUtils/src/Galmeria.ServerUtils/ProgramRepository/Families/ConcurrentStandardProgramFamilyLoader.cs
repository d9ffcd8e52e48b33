/*
 * Binds the shared program-family loading logic to the standard family set. It passes its import
 * helper, facade data creator and standard family data provider to the base loader, and it
 * supplies the repository name.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ServerUtils.ImportToProject;

namespace Galmeria.ServerUtils.ProgramRepository.Families;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentStandardProgramFamilyLoader : ConcurrentProgramFamilyLoaderBase {
    public ConcurrentStandardProgramFamilyLoader(IConcurrentImportToProjectRepositoryHelper importHelper, IConcurrentFamilyFacadeDataCreator familyFacadeDataCreator, IConcurrentReadWriteStandardFamilyDataProvider programFamilyProvider) : base(importHelper, familyFacadeDataCreator, programFamilyProvider) {
        // The base constructor runs first, so the base has already received these arguments by the
        // time these checks run.
        Guard.ThrowIf.Argument.IsNull(programFamilyProvider);
        Guard.ThrowIf.Argument.IsNull(familyFacadeDataCreator);
        Guard.ThrowIf.Argument.IsNull(importHelper);
    }

    /// <summary>
    /// A fixed name, the same for every instance.
    /// </summary>
    public override string RepositoryName => "StandardProgramOptions";
}
