/*
 * Decides how a cloned property's value is treated by the kind of value it holds. No
 * current-context value, or a constant, gives SetConstant. A value with dependencies or an
 * indirect formula is kept only when each object it refers to by top object id also has a clone in
 * the map, and is otherwise cleared and set as a constant. Any other value kind throws.
 */
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.DataProvider.EvaluableFields;
using Galmeria.ModelsRepository.ObjectsProperties;

namespace Galmeria.ServerUtils.CloningPostprocessing
{
	[InstancePerMatchingLifetimeScope( typeof( IProjectLifetimeTag ) )]
	internal sealed class ConcurrentWayToModifyClonedTransformationProvider : IConcurrentWayToModifyClonedTransformationProvider
	{
		public WayToModifyClonedProperty Provide( IReadOnlyPropertyInstance property, ICloneMap cloneMap )
		{
			Guard.ThrowIf.Argument.IsNull(property, nameof(property));
			Guard.ThrowIf.Argument.IsNull(cloneMap, nameof(cloneMap));

			if ( !property.TryGetCurrentContextInstanceValue( out IEvaluableValue evaluableValue ) )
			{
				return WayToModifyClonedProperty.SetConstant;
			}

			// The type checks run in this order, so a value implementing more than one of these
			// interfaces is handled by the first match.
			if ( evaluableValue is IValueWithDependencies valueWithDependencies )
			{
				return HandleValueWithDependencies( valueWithDependencies, cloneMap );
			}
			else if ( evaluableValue is IIndirectFormulaValue indirectFormula )
			{
				return HandleIndirectFormula( indirectFormula, cloneMap );
			}
			else if ( evaluableValue is IConstantValue )
			{
				return WayToModifyClonedProperty.SetConstant;
			}

			throw new System.ArgumentOutOfRangeException( $"Unexpected type {evaluableValue.ValueType} of {nameof( evaluableValue )}" );
		}

		private static WayToModifyClonedProperty HandleValueWithDependencies( IValueWithDependencies valueWithDependencies, ICloneMap cloneMap )
		{
			// The first dependency whose top object was not cloned decides the result, and an
			// empty dependency list gives KeepDependentValue. For example, dependencies on A and B
			// with only A cloned give ClearDependentValueAndSetConstant.
			foreach ( var dependency in valueWithDependencies.Dependencies )
			{
				if ( !cloneMap.ContainsCloneOf( dependency.FamilyId.TopObjectId ) )
				{
					return WayToModifyClonedProperty.ClearDependentValueAndSetConstant;
				}
			}

			return WayToModifyClonedProperty.KeepDependentValue;

		}

		private static WayToModifyClonedProperty HandleIndirectFormula( IIndirectFormulaValue indirectFormula, ICloneMap cloneMap )
		{
			foreach ( var param in indirectFormula.Parameters )
			{
				// Parameters without a product instance id place no condition on the clone map.
				if ( param.ProductInstanceId != null )
				{
					if ( !cloneMap.ContainsCloneOf( param.ProductInstanceId.Value.TopObjectId ) )
					{
						return WayToModifyClonedProperty.ClearDependentValueAndSetConstant;
					}
				}
			}

			return WayToModifyClonedProperty.KeepDependentValue;
		}
	}
}
