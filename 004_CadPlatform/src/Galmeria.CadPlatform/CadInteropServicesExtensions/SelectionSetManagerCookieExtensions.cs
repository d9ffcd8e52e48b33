using System.Linq;
using Galmeria.CadInterop.Objects.Primitives;
using Guard;

namespace Galmeria.CadPlatform.CadInteropServicesExtensions
{
    /// <summary>
    /// Contains <see cref="SelectionSetManagerCookie"/> extension methods.
    /// </summary>
    public static class SelectionSetManagerCookieExtensions
    {
        /// <summary>
        /// Tries select one any level entity if entity is not selected.
        /// </summary>
        /// <param name="selectionSetManager">Selection set manager cookie.</param>
        /// <param name="prompt">Prompt.</param>
        /// <param name="selectionItem">User select <see cref="SelectionItem"/>.</param>
        /// <returns>True, if entity was selected.</returns>
        public static bool TrySelectOneAnyLevelEntityIfNotSelected(
            this SelectionSetManagerCookie selectionSetManager,
            string prompt,
            out SelectionItem selectionItem)
        {
            // The prompt is checked even when a preselection makes it unnecessary, so a null
            // prompt always throws.
            ThrowIf.Argument.IsNull(prompt, nameof(prompt));
            ThrowIf.Argument.IsNull(selectionSetManager, nameof(selectionSetManager));

            selectionSetManager.GetSelectionSet(out var selectionSet);
            // A preselection is reused only if it holds exactly one item with zero or one
            // subentity path; two preselected items or a deeper path fall through to a prompt.
            if (selectionSet.Items.Count == 1
                && selectionSet.Items[0].SubentityPaths.Count < 2)
            {
                selectionItem = selectionSet.Items.First();
                return true;
            }

            return selectionSetManager.SelectOneAnyLevelEntity(prompt, out selectionItem);
        }

        /// <summary>
        /// Tries select one top level entity if entity is not selected.
        /// </summary>
        /// <param name="selectionSetManager">Selection set manager cookie.</param>
        /// <param name="prompt">Prompt.</param>
        /// <param name="objectId">User select entity <see cref="ObjectId"/>.</param>
        /// <returns>True, if entity was selected.</returns>
        public static bool TrySelectOneTopLevelEntityIfNotSelected(
            this SelectionSetManagerCookie selectionSetManager,
            string prompt,
            out ObjectId objectId)
        {
            ThrowIf.Argument.IsNull(prompt, nameof(prompt));
            ThrowIf.Argument.IsNull(selectionSetManager, nameof(selectionSetManager));

            selectionSetManager.GetSelectionSet(out var selectionSet);
            // Only an item with no subentity paths counts as top level; a nested pick is ignored
            // and the user is prompted instead.
            if (selectionSet.Items.Count == 1
                && selectionSet.Items[0].SubentityPaths.IsEmpty)
            {
                objectId = selectionSet.Items.First().Id;
                return true;
            }

            return selectionSetManager.SelectOneTopLevelEntity(prompt, out objectId);
        }

        /// <summary>
        /// Tries select any level entities if entities are not selected.
        /// </summary>
        /// <param name="selectionSetManager">Selection set manager cookie.</param>
        /// <param name="prompt">Prompt.</param>
        /// <param name="selectionSet">User select many any level entities <see cref="SelectionSet"/>.</param>
        /// <returns>True, if entities was selected.</returns>
        public static bool TrySelectAnyLevelEntitiesIfNotSelected(
            this SelectionSetManagerCookie selectionSetManager,
            string prompt,
            out SelectionSet selectionSet)
        {
            ThrowIf.Argument.IsNull(prompt, nameof(prompt));
            ThrowIf.Argument.IsNull(selectionSetManager, nameof(selectionSetManager));

            selectionSetManager.GetSelectionSet(out var presetSelectionSet);
            // Any non-empty preselection is returned as is, whatever levels its items were picked
            // at.
            if (presetSelectionSet.Items.Count > 0)
            {
                selectionSet = presetSelectionSet;
                return true;
            }

            return selectionSetManager.SelectManyAnyLevelEntities(prompt, false, out selectionSet);
        }

        /// <summary>
        /// Tries select top level entities if entities are not selected.
        /// </summary>
        /// <param name="selectionSetManager">Selection set manager cookie.</param>
        /// <param name="prompt">Prompt.</param>
        /// <param name="objectIds">User select many top level entities <see cref="SelectedObjectIdsCollection"/>.</param>
        /// <returns>True, if entities was selected.</returns>
        public static bool TrySelectTopLevelEntitiesIfNotSelected(
            this SelectionSetManagerCookie selectionSetManager,
            string prompt,
            out SelectedObjectIdsCollection objectIds)
        {
            ThrowIf.Argument.IsNull(prompt, nameof(prompt));
            ThrowIf.Argument.IsNull(selectionSetManager, nameof(selectionSetManager));

            selectionSetManager.GetSelectionSet(out var selectionSet);
            // All() is true on an empty collection, so the count check keeps an empty preselection
            // from being returned. One nested item among many discards the whole preselection.
            if (selectionSet.Items.Count > 0
                && selectionSet.Items.All(i => i.SubentityPaths.IsEmpty))
            {
                // Ids are taken from the preselection only after every item is confirmed top
                // level.
                objectIds = selectionSet.Ids;
                return true;
            }

            return selectionSetManager.SelectManyTopLevelEntities(prompt, false, out objectIds);
        }
    }
}
