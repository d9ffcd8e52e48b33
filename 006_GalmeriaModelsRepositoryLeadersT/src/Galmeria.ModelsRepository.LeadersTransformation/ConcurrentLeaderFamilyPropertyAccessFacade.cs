/*
 * Sets and clears the placement and binding properties of leader families. The constructor
 * resolves the field ids of the five position and binding properties once and keeps them in a
 * field. Both setters and ClearPositionAndBindingKindProperties work through the family's editable
 * facade. ClearPropertiesExceptPositionAndBinding instead walks every property of the family as a
 * repository object and clears each one whose id is not among the five.
 */
using System.Collections.Immutable;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelRepository.CommonFamilyHelpers.Leaders;
using Galmeria.ModelsRepository.BasicData.Leaders;
using Galmeria.ModelsRepository.BasicData.Leaders.Enums;
using Galmeria.ModelsRepository.DataProvider;
using Galmeria.ModelsRepository.Families;
using Galmeria.ModelsRepository.ObjectsProperties;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ModelsRepository.Services;
using Prisarix.Common.Guard;
using Prisarix.Common.InternationalSystemOfUnits;
using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ModelsRepository.LeadersTransformation;

[InstancePerMatchingLifetimeScope(typeof(IProjectLifetimeTag))]
internal sealed class ConcurrentLeaderFamilyPropertyAccessFacade : IConcurrentLeaderFamilyPropertyAccessFacade
{
	/// <summary>
	/// Holds the ids of Position, ExtensionLinePosition, PositionHeight, IdOfBoundProductInstance
	/// and PositionBindingKind, which mark the properties ClearPropertiesExceptPositionAndBinding
	/// leaves untouched.
	/// </summary>
	private readonly ImmutableArray<DataValueFieldId> _positionAndBindingPropertyIds;

	public ConcurrentLeaderFamilyPropertyAccessFacade(IConcurrentFamilyFacadeFieldIdProvider fieldIdProvider)
	{
		ThrowIf.Argument.IsNull(fieldIdProvider);

		_positionAndBindingPropertyIds = GetPositionAndBindingPropertyIds(fieldIdProvider);
	}

	public void SetPositionProperties<TLeader>(PredefinedFamily<TLeader> leaderFamily,
		LeaderFamilyPositionProperties properties) where TLeader : class, ILeaderBase
	{
		var facade = leaderFamily.EditableFacade();

		// Writes the three position values. The binding values are written separately by
		// SetBindingProperties.
		facade.SetProperty(l => l.Position, properties.LeaderPosition);
		facade.SetProperty(l => l.ExtensionLinePosition, properties.ExtensionLinePosition);
		facade.SetProperty(l => l.PositionHeight, properties.LeaderPositionHeight);
	}

	public void SetBindingProperties<TLeader>(PredefinedFamily<TLeader> leaderFamily,
		LeaderFamilyBindingProperties bindingProperties) where TLeader : class, ILeaderBase
	{
		var facade = leaderFamily.EditableFacade();

		facade.SetProperty(l => l.IdOfBoundProductInstance, bindingProperties.BoundInstanceId);
		facade.SetProperty(l => l.PositionBindingKind, bindingProperties.PositionBindingKind);
	}

	public void ClearPositionAndBindingKindProperties<TLeader>(PredefinedFamily<TLeader> leaderFamily)
		where TLeader : class, ILeaderBase
	{
		// Clears the three position values and the binding kind. IdOfBoundProductInstance keeps
		// its value here, although it is one of the five ids kept by
		// ClearPropertiesExceptPositionAndBinding.
		leaderFamily.EditableFacade()
			.ClearValue(l => l.Position)
			.ClearValue(l => l.ExtensionLinePosition)
			.ClearValue(l => l.PositionHeight)
			.ClearValue(l => l.PositionBindingKind);
	}

	public void ClearPropertiesExceptPositionAndBinding<TLeader>(PredefinedFamily<TLeader> leaderFamily)
		where TLeader : class, ILeaderBase
	{
		var facadeProperties =
			((IFamily) leaderFamily.AsRepositoryObject()).GetProperties();

		foreach (var currentProperty in facadeProperties)
		{
			// Checks the id against the five stored ids. Every property outside them, whatever its
			// kind, reaches ClearInstanceValue.
			if (_positionAndBindingPropertyIds.Contains(currentProperty.PropertyDescription.PropertyId))
			{
				continue;
			}

			currentProperty.ClearInstanceValue();
		}
	}

	private static ImmutableArray<DataValueFieldId> GetPositionAndBindingPropertyIds(
		IConcurrentFamilyFacadeFieldIdProvider fieldIdProvider)
	{
		// Ids are taken through the ILeaderBase facade rather than TLeader, so a single array
		// serves every leader type passed to the generic methods.
		return
			ImmutableArray.Create(
				fieldIdProvider.FromMultipleFacade<ILeaderBase, Position2D>(l => l.Position),
				fieldIdProvider.FromMultipleFacade<ILeaderBase, Position2D>(l => l.ExtensionLinePosition),
				fieldIdProvider.FromMultipleFacade<ILeaderBase, Meter>(l => l.PositionHeight),
				fieldIdProvider.FromMultipleFacade<ILeaderBase, ProductInstanceId>(l => l.IdOfBoundProductInstance),
				fieldIdProvider.FromMultipleFacade<ILeaderBase, LeaderPositionBindingKind>(l =>
					l.PositionBindingKind)
			);
	}
}
