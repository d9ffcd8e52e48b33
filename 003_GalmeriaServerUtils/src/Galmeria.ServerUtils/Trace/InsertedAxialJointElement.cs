/*
 * Couples an axial joint element with the product instance id it was inserted under. A null
 * element throws, while the id is stored as given.
 */
using Galmeria.Geometry.Axes;
using Galmeria.ModelsRepository.DataProvider;

namespace Galmeria.ServerUtils.Trace;

public sealed class InsertedAxialJointElement
{
    public InsertedAxialJointElement(
        AxialJointElement axialJointElement, ProductInstanceId productInstanceId)
    {
        Guard.ThrowIf.Argument.IsNull(axialJointElement, nameof(axialJointElement));
        
        AxialJointElement = axialJointElement;
        InstanceId = productInstanceId;
    }

    public AxialJointElement AxialJointElement { get; }
    public ProductInstanceId InstanceId { get; }
}
