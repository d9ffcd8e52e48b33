/*
 * Decides whether a predefined family may be cloned into a destination product by running a list
 * of family cloning validators in order. SourceDataTypeId is read from the data schema once, at
 * construction. CanClone treats the clone source as a predefined family and passes it, with the
 * other inputs, to each validator in turn. The first refusal ends the check and returns its
 * message wrapped in the cloning failure text.
 */
namespace Galmeria.ServerUtils.CloningPreprocessing.SourcesValidation;

using System.Collections.Generic;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Products;
using Galmeria.ServerUtils.Resources;
using Guard;
using Prisarix.Collections.WriteProtected.ReadOnly.List;

/// <summary>
/// Исчерпывает проверку возможности клонирования предопределенных семейств
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentCloningPredefinedFamilyValidator : IConcurrentCloneSourceValidator
{
    /// <summary>
    /// List order is check order, so an earlier refusal hides any message a later validator would
    /// have given.
    /// </summary>
    private readonly IReadOnlyList<IFamilyCloningValidator> _familyCloningValidators;

    /// <summary>
    /// Создает экземпляр объекта
    /// </summary>
    public ConcurrentCloningPredefinedFamilyValidator(
        IConcurrentRepositoryDataSchema dataSchema,
        IReadOnlyList<IFamilyCloningValidator> familyCloningValidators)
    {
        ThrowIf.Argument.IsNull(dataSchema);
        ThrowIf.Argument.IsNull(familyCloningValidators);

        // Computed once here, so the reported id stays the same for the life of the instance.
        SourceDataTypeId = dataSchema.GetPredefinedFamilyData().DataTypeId;
        _familyCloningValidators = familyCloningValidators;
    }

    /// <inheritdoc />
    public DataTypeId SourceDataTypeId { get; }

    /// <inheritdoc />
    public bool CanClone(
        IReadOnlyProduct destinationProduct,
        ViewsCloningContext viewCloningContext,
        IReadOnlyRepositoryObject cloneSource,
        IRepositoryReadAccess connection,
        ICloneableObjectChecker cloneableObjectChecker,
        out string? errorDescription)
    {
        ThrowIf.Argument.IsNull(viewCloningContext);
        ThrowIf.Argument.IsNull(destinationProduct);
        ThrowIf.Argument.IsNull(cloneSource);
        ThrowIf.Argument.IsNull(connection);
        ThrowIf.Argument.IsNull(cloneableObjectChecker);

        // This is a direct cast: a clone source that is not a predefined family throws
        // InvalidCastException rather than returning false.
        var family = (IReadOnlyPredefinedFamily)cloneSource;

        // With an empty list the loop never runs, so every family passes with a null description.
        foreach (var familyCloningValidator in _familyCloningValidators.ToReadOnly())
        {
            if (!familyCloningValidator.CanCloneFamily(
                destinationProduct,
                viewCloningContext,
                family,
                connection,
                cloneableObjectChecker,
                out var error))
            {
                // A validator may refuse without a message; in that case the result is false with
                // a null description instead of wrapped empty text.
                errorDescription = error is not null
                    ? Strings.CloningFailed(error)
                    : null;

                return false;
            }
        }

        errorDescription = null;
        return true;
    }
}
