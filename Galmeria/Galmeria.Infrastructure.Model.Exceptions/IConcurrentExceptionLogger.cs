namespace Galmeria.Infrastructure.Model.Exceptions;

/// <summary>
/// Принимает исключения, которые некому бросить (фоновые обработчики, подписки).
/// </summary>
public interface IConcurrentExceptionLogger
{
    void Post(Exception exception);
}
