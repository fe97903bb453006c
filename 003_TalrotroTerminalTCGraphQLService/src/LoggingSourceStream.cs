/*
 * Passes reads from an inner source stream through unchanged and writes one structured log entry
 * when it is disposed. The generic read returns the inner sequence directly, while the untyped
 * read re-yields each item as object.
 */
using HotChocolate.Execution;
using Serilog;

namespace Talrotro.Terminal.TCGraphQLService;

/// <summary>
///     Wraps an <see cref="ISourceStream{T}"/> to log when the stream is disposed.
/// </summary>
internal sealed class LoggingSourceStream<T>(ISourceStream<T> inner, ILogger logger, string subscriptionId) : ISourceStream<T>
{
    private readonly ISourceStream<T> _inner = inner;
    private readonly ILogger _logger = logger;
    private readonly string _subscriptionId = subscriptionId;

    IAsyncEnumerable<T> ISourceStream<T>.ReadEventsAsync() => _inner.ReadEventsAsync();

    IAsyncEnumerable<object> ISourceStream.ReadEventsAsync() => CastAsync(_inner.ReadEventsAsync());

    private static async IAsyncEnumerable<object> CastAsync(IAsyncEnumerable<T> source)
    {
        await foreach (var item in source)
        {
            // The null-forgiving operator only silences warnings; null items still pass through.
            yield return item!;
        }
    }

    public ValueTask DisposeAsync()
    {
        // Logging first means the entry is written even if the inner disposal then throws.
        _logger.Information("{Event}: subscriptionField={SubscriptionField} subscriptionId={SubscriptionId}", "subscription_closed", "subscribeTerminalEvents", _subscriptionId);
        return _inner.DisposeAsync();
    }
}
