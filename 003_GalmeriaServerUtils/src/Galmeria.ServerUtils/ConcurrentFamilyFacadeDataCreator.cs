/*
 * Turns a family description into an IFamilyFacadeData snapshot. CreateFamilyData derives the
 * family type from the kind of description and marks only custom families as editable.
 * CreateProgramFamilyData marks any description as the non-editable current-program family. Both
 * paths end in CreateData, which copies the description's fields and builds one PropertyData per
 * property. It resolves each property's value type through the shared type definition schema.
 */
using JetBrains.Annotations;
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Families;
using Galmeria.ModelsRepository.ObjectsProperties;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Prisarix.Collections.WriteProtected.Constant.List;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Prisarix.Common.Guard;

namespace Galmeria.ServerUtils;

[InstancePerMatchingLifetimeScope(typeof(IApplicationLifetimeTag))]
internal sealed class ConcurrentFamilyFacadeDataCreator : IConcurrentFamilyFacadeDataCreator
{
    /// <summary>
    /// Used for every property when data is built, to turn a value type definition id into its
    /// definition.
    /// </summary>
    private readonly IConcurrentTypeDefinitionSchema _typeDefinitionSchema;

    public ConcurrentFamilyFacadeDataCreator([NotNull] IConcurrentTypeDefinitionSchema typeDefinitionSchema)
    {
        Guard.ThrowIf.Argument.IsNull(typeDefinitionSchema);

        _typeDefinitionSchema = typeDefinitionSchema;
    }

    /// <inheritdoc />
    public IFamilyFacadeData CreateFamilyData(IFamilyDescription familyDescription)
    {
        Guard.ThrowIf.Argument.IsNull(familyDescription);

        // A custom family whose option type is Local, for example, maps to FamilyType.Local. Any
        // description that is neither custom nor predefined throws, and the exception reports its
        // runtime type.
        var type = familyDescription switch
                   {
                       IReadOnlyCustomFamilyDescription customFamily => ToOptionType(customFamily.OptionType),
                       IPredefinedFamilyDescription => FamilyType.Predefined,
                       _ => throw new ArgumentOutOfRangeException(nameof(familyDescription), familyDescription.GetType(), default),
                   };

        // Editability repeats the custom-family test, so a predefined family is always created as
        // non-editable.
        return CreateData(familyDescription, familyDescription is IReadOnlyCustomFamilyDescription, type);
    }

    /// <summary>
    /// Option types other than ExternalProject, ExternalSource and Local throw instead of falling
    /// back to a default family type.
    /// </summary>
    private static FamilyType ToOptionType(CustomOptionType type)
        => type switch
           {
               CustomOptionType.ExternalProject => FamilyType.ExternalProject,
               CustomOptionType.ExternalSource => FamilyType.ExternalSource,
               CustomOptionType.Local => FamilyType.Local,
               _ => throw new ArgumentOutOfRangeException(nameof(type), type, default),
           };

    /// <inheritdoc />
    public IFamilyFacadeData CreateProgramFamilyData(IFamilyDescription familyDescription)
    {
        Guard.ThrowIf.Argument.IsNull(familyDescription);

        return CreateData(familyDescription, false, FamilyType.CurrentProgram);
    }

    private IFamilyFacadeData CreateData(IFamilyDescription familyDescription, bool isEditable, FamilyType type)
        => new FamilyFacadeData(
            familyDescription.Name,
            familyDescription.IsNecessary,
            familyDescription.Accessibility,
            familyDescription.Properties.ToConstantList(property => new PropertyData(property.Name,
                property.CategoryName,
                property.PropertyId,
                _typeDefinitionSchema.GetTypeDefinition(property.ValueTypeDefinitionId),
                property.Clarification,
                property.RangeValidValues,
                property.EditMode,
                property.ReferencedObjectType)),
            familyDescription.FacadeId,
            isEditable,
            familyDescription.IsSingleFamily,
            type);
}
