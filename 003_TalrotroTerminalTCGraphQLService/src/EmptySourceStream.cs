using HotChocolate.Execution;

namespace Talrotro.Terminal.TCGraphQLService;

/// <summary>
///     Source stream that produces no events while keeping the inner stream alive until disposal.
/// </summary>
internal sealed class EmptySourceStream<T>(ISourceStream<T> inner) : ISourceStream<T>
{
    private readonly ISourceStream<T> _inner = inner;

    IAsyncEnumerable<T> ISourceStream<T>.ReadEventsAsync() => EmptyAsync();

    IAsyncEnumerable<object> ISourceStream.ReadEventsAsync() => EmptyObjectAsync();

    /// <summary>
    /// An async iterator that completes immediately, so readers see an empty sequence rather than
    /// null.
    /// </summary>
    private static async IAsyncEnumerable<T> EmptyAsync()
    {
        await Task.CompletedTask;
        yield break;
    }

    private static async IAsyncEnumerable<object> EmptyObjectAsync()
    {
        await Task.CompletedTask;
        yield break;
    }

    /// <summary>
    /// The inner stream is only held here so that disposing this wrapper still releases it.
    /// </summary>
    public ValueTask DisposeAsync() => _inner.DisposeAsync();
}
