/*
 * Result for commands that may fail with a message. Success always carries an empty message, and
 * Fail requires a non-null one.
 */
namespace Galmeria.RepositoryCommands.Base;

public sealed class FallibleCommandOutput : IFallibleCommandOutput<EmptyOutput>
{
    private FallibleCommandOutput(bool isSuccess, string errorMessage)
    {
        IsSuccess = isSuccess;
        ErrorMessage = errorMessage;
    }

    public bool IsSuccess { get; }

    public string ErrorMessage { get; }

    public static FallibleCommandOutput Success() => new(true, string.Empty);

    public static FallibleCommandOutput Fail(string errorMessage)
    {
        Guard.ThrowIf.Argument.IsNull(errorMessage);
        return new FallibleCommandOutput(false, errorMessage);
    }
}
