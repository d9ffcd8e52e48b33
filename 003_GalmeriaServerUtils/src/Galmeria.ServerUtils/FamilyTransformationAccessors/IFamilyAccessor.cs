/*
 * Declares the base contract shared by family accessors: each one reports the family Type it
 * supports.
 */
using System;

namespace Galmeria.ServerUtils.FamilyTransformationAccessors
{
    internal interface IFamilyAccessor
    {
		Type BaseSupportingFamilyType { get; }
	}
}
