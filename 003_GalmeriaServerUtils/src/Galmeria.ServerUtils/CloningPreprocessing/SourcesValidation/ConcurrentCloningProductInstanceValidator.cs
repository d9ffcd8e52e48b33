/*
 * Decides whether a product instance may be cloned as a component into a destination product.
 * SourceDataTypeId comes from the schema's product instance data and is fixed at construction.
 * CanClone treats the source as a product instance and asks each insertion validator, in list
 * order, whether that instance's product can be added to the destination. The first refusal stops
 * the loop and returns a wrapped message, and an empty list accepts every instance.
 */
namespace Galmeria.ServerUtils.CloningPreprocessing.SourcesValidation;

using System.Collections.Generic;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Objects;
using Galmeria.ModelsRepository.Products;
using Galmeria.ServerUtils.Resources;
using Guard;
using Prisarix.Collections.WriteProtected.ReadOnly.List;

/// <summary>
/// Исчерпывает проверку возможности клонирования <see cref="IProduct"/> как компонента
/// </summary>
[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentCloningProductInstanceValidator : IConcurrentCloneSourceValidator
{
    private readonly IReadOnlyList<IProductInsertionValidator> _insertionValidators;

    /// <summary>
    /// Создает экземпляр объекта
    /// </summary>
    public ConcurrentCloningProductInstanceValidator(
        IConcurrentRepositoryDataSchema dataSchema,
        IReadOnlyList<IProductInsertionValidator> insertionValidators)
    {
        ThrowIf.Argument.IsNull(dataSchema);
        ThrowIf.Argument.IsNull(insertionValidators);

        SourceDataTypeId = dataSchema.GetProductInstanceData().DataTypeId;
        _insertionValidators = insertionValidators;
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
        ThrowIf.Argument.IsNull(destinationProduct);
        ThrowIf.Argument.IsNull(cloneSource);

        // This is a direct cast, so a source of another kind throws InvalidCastException.
        var productInstance = (IReadOnlyProductInstance)cloneSource;
        // One error variable is passed by ref to every validator in turn. A validator therefore
        // sees whatever an earlier one left in it and may overwrite it.
        string? error = null;

        foreach (var insertionValidator in _insertionValidators.ToReadOnly())
        {
            // The check concerns the product behind the instance, not the instance itself.
            if (!insertionValidator.CanAddProduct(destinationProduct, productInstance.Product, ref error))
            {
                // The message is built from whatever error holds at this point, including null if
                // the refusing validator set nothing.
                errorDescription = Strings.CantInsertComponentInstance(error);
                return false;
            }
        }

        errorDescription = null;
        return true;
    }
}
