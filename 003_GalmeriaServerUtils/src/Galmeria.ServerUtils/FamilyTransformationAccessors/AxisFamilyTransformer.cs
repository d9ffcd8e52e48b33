/*
 * Shifts an axis family's interpolation points by the translation part of a transformation matrix,
 * both when an existing family is moved and when a freshly cloned copy is transformed. Both
 * overrides check the matrix for null and then go through one shared helper that reads only the
 * matrix's Translation.
 */
using Galmeria.ModelsRepository.BasicData;
using Galmeria.ModelsRepository.Connection;
using Galmeria.ModelsRepository.Connection.Context;
using Galmeria.ModelsRepository.PredefinedFamilies;
using Galmeria.ServerUtils.Moving.DependencyProviders;
using Galmeria.ModelsRepository.Cloning;
using Galmeria.Core.Container.Attributes;
using Galmeria.Core.Container.LifetimeScopes;
using System.Linq.Expressions;
using Prisarix.Common.ValueObjects.Common;
using Prisarix.Common.Guard;
using System.Linq;

namespace Galmeria.ServerUtils.FamilyTransformationAccessors
{
	[InstancePerRequest(lifetimeScope: typeof(IApplicationLifetimeTag))]
	internal sealed class AxisFamilyTransformer : FamilyTransformationSetter<IAxis>
    {
		/// <summary>
		/// Builds an offset from the translation's X, Y and Z meter values, adds it to every
		/// interpolation point, and writes the resulting new list back through the editable facade.
		/// Example: point (1, 2, 3) with translation (10, 0, -1) m becomes (11, 2, 2).
		/// </summary>
		private static void SetTransformationMatrix(PredefinedFamily<IAxis> axis, TransformationMatrix transformationMatrix)
		{
			var translation = transformationMatrix.Translation;

			axis
					.EditableFacade()
					.SetProperty(f => f.InterpolationPoints, points => points.Select(p => p + 
						Position3D.Create(translation.X.Meters, translation.Y.Meters, translation.Z.Meters)).ToList());
		}

		protected override void TransformBy(PredefinedFamily<IAxis> family, 
			MovedObjectAdditionalParameters additionalParameters,
			IRepositoryReadAccess readAccess, 
			TransformationMatrix transformationMatrix)
		{
			// The helper dereferences the matrix right away, so the guard makes a null fail with
			// an argument error that names the parameter.
			Guard.ThrowIf.Argument.IsNull(transformationMatrix, nameof(transformationMatrix));

			SetTransformationMatrix(family, transformationMatrix);
		}

		protected override void TransformClonedFamily(IRepositoryReadAccess readAccess, 
			ReadOnlyPredefinedFamily<IAxis> sourceFamily, 
			PredefinedFamily<IAxis> clonedFamily, 
			TransformationMatrix transformBy,
			ICloneMap cloneMap)
		{
			// Only the clone is edited; the source family is received read-only and stays as it
			// was.
			Guard.ThrowIf.Argument.IsNull(transformBy, nameof(transformBy));

			SetTransformationMatrix(clonedFamily, transformBy);
		}
	}
}
