/*
 * Registers a cloned-family transformation setter for graphic symbol families whose method has an
 * empty body. A cloned graphic symbol therefore stays exactly as cloning produced it, whatever
 * matrix is passed.
 */
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Cloning;
using Galmeria.ModelsRepository.Common;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ServerUtils.Moving.DependencyProviders;
using Galmeria.Core.Container.Attributes;
using Prisarix.Common.Guard;
using Galmeria.Core.Container.LifetimeScopes;
using System;
using System.Linq.Expressions;
using Prisarix.Common.ValueObjects.Common;
using Galmeria.ModelsRepository.Connection.Context;
using Galmeria.ModelsRepository.Objects;

namespace Galmeria.ServerUtils.FamilyTransformationAccessors
{
	[InstancePerRequest(lifetimeScope: typeof(IApplicationLifetimeTag))]
	internal sealed class ClonedGraphicSymbolTransformer :  IClonedFamilyTransformationSetter
	{
		/// <summary>
		/// The setter is chosen by this family type, IGraphicSymbol, fixed when the instance is
		/// built.
		/// </summary>
		public Type BaseSupportingFamilyType { get; } = typeof(IGraphicSymbol);

		/// <summary>
		/// None of the arguments is read or checked, so nulls pass without an error.
		/// </summary>
		public void TransformClonedFamily(IRepositoryReadAccess readAccess, IReadOnlyPredefinedFamily sourceFamily, IPredefinedFamily clonedFamily, TransformationMatrix transformBy, ICloneMap cloneMap)
		{

		}
	}
}
