/*
 * Declares a provider that chooses, for a property instance and a clone map, one of three ways to
 * modify a cloned property.
 */
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.ObjectsProperties;

namespace Galmeria.ServerUtils.CloningPostprocessing
{
    /// <summary>
    /// The three outcomes a provider can return.
    /// </summary>
    internal enum WayToModifyClonedProperty
    {
        SetConstant,
        KeepDependentValue,
        ClearDependentValueAndSetConstant
    }
	internal interface IConcurrentWayToModifyClonedTransformationProvider
	{
		WayToModifyClonedProperty Provide(IReadOnlyPropertyInstance property, ICloneMap cloneMap);
	}
}
