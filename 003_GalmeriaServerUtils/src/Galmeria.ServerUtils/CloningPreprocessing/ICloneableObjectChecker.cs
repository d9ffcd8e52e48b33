/*
 * Declares a yes/no check of whether a repository object can be cloned.
 */
using Galmeria.ModelsRepository.Objects;

namespace Galmeria.ServerUtils.CloningPreprocessing
{
    internal interface ICloneableObjectChecker
	{
		bool CanBeCloned(IReadOnlyRepositoryObject targetObject);
	}
}
