/*
 * Runs an async database operation and reacts to two failure kinds: a DbException is reported to
 * the injected callback, tagged and rethrown, while a SocketException becomes an RgcException; all
 * other exceptions pass through.
 */
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.Connection;

using System.Data.Common;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

public class ExceptionHandler
{
    private Action<DbException, string> _handleException;

    public ExceptionHandler(Action<DbException, string> handleException)
    {
        _handleException = handleException;
    }

    internal async Task<T> WithExceptionHandling<T>(Func<Task<T>> func)
    {
        try
        {
            return await func();
        }
        catch (DbException exception)
        {
            _handleException.Invoke(exception, $"-- connecting");
            // A null SqlState is stored as "[null]"; both tags are marked known-safe, and the bare
            // throw keeps the original stack.
            exception.Data["SqlState"] = SensitiveString.KnownSafe(exception.SqlState ?? "[null]");
            exception.Data["IsTransient"] = SensitiveString.KnownSafe(exception.IsTransient.ToString());
            throw;
        }
        catch (SocketException exception)
        {
            throw new RgcException(ErrorCode.ConnectionToDatabaseFailed, SensitiveString.From($"Failed to connect to database: {exception.Message}"));
        }
    }
}
