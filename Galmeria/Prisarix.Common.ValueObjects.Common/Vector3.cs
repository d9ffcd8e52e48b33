/*
 * Plain three-component vector of doubles with value equality.
 */
namespace Prisarix.Common.ValueObjects.Common;

public readonly record struct Vector3(double X, double Y, double Z);
