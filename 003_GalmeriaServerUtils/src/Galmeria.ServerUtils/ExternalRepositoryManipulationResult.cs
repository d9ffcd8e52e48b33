/*
 * Carries the outcome of opening or creating an external repository: a descriptor on success, or
 * an error message on failure. Only Success and Fail can build a result, and each of them rejects
 * a null argument.
 */
using Galmeria.ModelsRepository.DataProvider;

namespace Galmeria.ServerUtils;

public sealed class ExternalRepositoryManipulationResult<TRepositoryDescriptor>
    where TRepositoryDescriptor : IExternalRepositoryDescriptor
{
    private readonly TRepositoryDescriptor _data;
    private readonly string _error;

    private ExternalRepositoryManipulationResult(TRepositoryDescriptor data)
    {
        _data = data;
        _error = null;
    }

    private ExternalRepositoryManipulationResult(string error)
    {
        _data = default;
        _error = error;
    }

    public bool TryGetData([MaybeNullWhen(false)] out TRepositoryDescriptor data, [MaybeNullWhen(true)] out string error)
    {
        data = _data;
        error = _error;

        // Both out values are always assigned. Success is decided only by whether the descriptor
        // field is non-null.
        return _data is not null;
    }

    public static ExternalRepositoryManipulationResult<TRepositoryDescriptor> Success(TRepositoryDescriptor descriptor)
    {
        Guard.ThrowIf.Argument.IsNull(descriptor);

        return new ExternalRepositoryManipulationResult<TRepositoryDescriptor>(descriptor);
    }

    public static ExternalRepositoryManipulationResult<TRepositoryDescriptor> Fail(string errorMessage)
    {
        Guard.ThrowIf.Argument.IsNull(errorMessage);

        return new ExternalRepositoryManipulationResult<TRepositoryDescriptor>(errorMessage);
    }
}
