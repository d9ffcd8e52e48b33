using Prisarix.Common.ValueObjects.Common;

namespace Galmeria.ServerUtils.Moving.DependencyProviders
{
	/// <summary>
	/// Используется в качестве входного префикса для вычисления конечной
	/// матрицы трансформации перемещаемого объекта. Например,
	/// для текстовых надписей дополнительно требуется матрица трансформации
	/// владельца до перемещения.
	/// </summary>
	/// <param name="InitialOwnerMatrix">Матрица трансформации прочитанная
	/// из БД для владельца объекта до перемещения.</param>
	public sealed record MovedObjectAdditionalParameters(TransformationMatrix InitialOwnerMatrix)
	{
		/// <summary>
		/// Представляет экземпляр класса <see cref="MovedObjectAdditionalParameters"/>
		/// с матрицей <see cref="TransformationMatrix.Identity"/>.
		/// </summary>
		/// <value>Экземпляр класса <see cref="MovedObjectAdditionalParameters"/>
		/// с матрицей <see cref="TransformationMatrix.Identity"/>.</value>
		public static readonly MovedObjectAdditionalParameters Empty =
			new MovedObjectAdditionalParameters(TransformationMatrix.Identity);
	}
}
