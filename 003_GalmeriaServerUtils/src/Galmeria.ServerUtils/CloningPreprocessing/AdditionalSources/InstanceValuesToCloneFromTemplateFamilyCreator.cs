using Galmeria.ModelsRepository;
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.DataProvider;
using System.Diagnostics.CodeAnalysis;
using Galmeria.ModelsRepository.Objects;
using Prisarix.Collections.WriteProtected.Extensions;
using Prisarix.StructLinq;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources;

/// <summary>
/// Создаёт <see cref="InstanceValuesToClone"/> для экземпляром полей, которые заведены от имени
/// шаблонного семейства
/// <paramref name="templateFamilyId"/> при клонировании вида в
/// <paramref name="viewsCloningContext"/>.
/// </summary>
internal static class InstanceValuesToCloneFromTemplateFamilyCreator
{
    /// <summary>
    /// Создаёт <see cref="InstanceValuesToClone"/> для экземпляром полей, которые заведены от имени
    /// шаблонного семейства
    /// <paramref name="templateFamilyId"/> при клонировании вида в <paramref name="viewsCloningContext"/>.
    /// </summary>
    /// <param name="viewsCloningContext">Контекст клонирования.</param>
    /// <param name="templateFamilyId">Идентификатор семейства, экземпляры полей которого клонируются.</param>
    /// <param name="instanceValuesToClone">Результирующий объект.</param>
    /// <returns>Истина - успешное создание объекта с экземплярами полей для клонирования.</returns>
    public static bool TryCreateInstanceValuesToCloneFromTemplateFamily(
        ViewsCloningContext viewsCloningContext,
        FamilyId templateFamilyId,
        [MaybeNullWhen(false)] out InstanceValuesToClone instanceValuesToClone)
    {
        Guard.ThrowIf.Argument.IsNull(viewsCloningContext, nameof(viewsCloningContext));
        // The out value is set first, so every false return leaves it null, as
        // MaybeNullWhen(false) declares.
        instanceValuesToClone = null;

        // Values are copied only when the views are the same and non-null. In all other cases the
        // method returns false.
        if (!viewsCloningContext.AreViewsSameAndNotNull)
            return false;

        var sourceView = viewsCloningContext.SourceView;
        var reflection = sourceView.GetObjectReflection();

        var valuesFromSource = reflection.GetCurrentContextInstanceValues();
        var openedFieldsFromSource = reflection.GetCurrentContextOpenedFields();

        // Keeps only values whose instance key belongs to templateFamilyId. The list is
        // materialized here, so the filter runs once.
        var valuesFromSourceWithLeaders = valuesFromSource
            .Where(pair => pair.Key.FamilyId == templateFamilyId)
            .Select(pair => new InstanceValue(instanceId: pair.Key, pair.Value))
            .ToConstantList();

        // Opened fields are filtered by the same family id, so values and field ids describe the
        // same template.
        var openedFieldsFromSourceWithLeaders = openedFieldsFromSource
            .Where(i => i.FamilyId == templateFamilyId)
            .ToConstantList();

        instanceValuesToClone = new InstanceValuesToClone(
            objectToGetFrom: sourceView,
            objectToSetInto: viewsCloningContext.DestinationView,
            instanceValues: valuesFromSourceWithLeaders,
            instanceFieldIds: openedFieldsFromSourceWithLeaders);

        // Returns true even when both lists are empty, so success does not mean there is anything
        // to copy.
        return true;
    }
}
