/*
 * Adds a subscribeTerminalEvents field to the GraphQL Subscription type. The field listens on the
 * event topic of the same name and returns each received TerminalEvent as the payload. How the
 * stream is wrapped depends on the optional filter argument's Type array: an empty array gets
 * EmptySourceStream, a non-empty array gets FilteredSourceStream, and a missing filter or Type
 * gets LoggingSourceStream. A short subscription id is created per subscriber and passed into the
 * log lines for creation, suppression and closing, so they can be matched up.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using HotChocolate;
using HotChocolate.Subscriptions;
using HotChocolate.Types;
using Serilog;

namespace Talrotro.Terminal.TCGraphQLService
{
    public class TerminalEventsSubscriptionTypeExtension : ObjectTypeExtension
    {
        protected override void Configure(IObjectTypeDescriptor descriptor)
        {
            // Naming the descriptor "Subscription" extends the existing root subscription type
            // instead of declaring a new type.
            descriptor.Name("Subscription");

            descriptor
                .Field("subscribeTerminalEvents")
                .Description("Subscribe to terminal events such as lock and unlock transitions.")
                .Argument(
                    "filter",
                    a => a
                        .Type<TerminalEventFilterInputType>()
                        .Description(
                            "Terminal event filter that dictates which terminal events will be received (optional).")
                )
                .Type<TerminalEventObjectType>()
                .Resolve(context => context.GetEventMessage<TerminalEvent>())
                .Subscribe(async context =>
                {
                    // The logger is fetched before the try block so the catch can still use it
                    // when any later step throws.
                    var logger = context.Service<ILogger>();

                    try
                    {
                        var receiver = context.Service<ITopicEventReceiver>();
                        var filter = context.ArgumentValue<TerminalEventFilter>("filter");
                        // The "N" format gives 32 hex digits with no hyphens. Keeping the first 12
                        // gives a short id for matching log lines, but it is not guaranteed to be
                        // unique.
                        var subscriptionId = Guid.NewGuid().ToString("N").Substring(0, 12);

                        logger.Information(
                            "{Event}: subscriptionField={SubscriptionField} subscriptionId={SubscriptionId}",
                            "subscription_created",
                            "subscribeTerminalEvents",
                            subscriptionId);

                        // The topic name has to match the name events are published under. It is
                        // the same string as the field name.
                        var source = await receiver.SubscribeAsync<TerminalEvent>("subscribeTerminalEvents");

                        // filter: empty array -> block all; null -> allow all
                        if (filter?.Type is { Length: 0 })
                        {
                            logger.Information(
                                "{Event}: subscriptionField={SubscriptionField} subscriptionId={SubscriptionId} reason={Reason}",
                                "event_suppressed",
                                "subscribeTerminalEvents",
                                subscriptionId,
                                "empty_filter_array");

                            return new EmptySourceStream<TerminalEvent>(source);
                        }

                        // The pattern binds the non-empty array to allowed. When filter or its
                        // Type is null, neither branch matches and control reaches the unfiltered
                        // stream below.
                        if (filter?.Type is { Length: > 0 } allowed)
                        {
                            // The set collapses duplicate type values and gives a cheap lookup for
                            // each event; for example, two identical entries become one.
                            var allowedSet = new HashSet<TerminalEventType>(allowed);
                            return new FilteredSourceStream<TerminalEvent>(
                                source,
                                e => allowedSet.Contains(e.Type),
                                logger,
                                subscriptionId);
                        }

                        return new LoggingSourceStream<TerminalEvent>(
                            source,
                            logger,
                            subscriptionId);
                    }
                    catch (Exception ex)
                    {
                        logger?.Error(ex.ToString());
                        // A bare throw rethrows the same exception with its original stack trace,
                        // so the subscription still fails after logging.
                        throw;
                    }
                });
        }
    }

    // Wrapper for filtered streams that logs when the subscription is closed
    internal sealed class FilteredSourceStream<T> : HotChocolate.Execution.ISourceStream<T>, IAsyncDisposable
    {
        private readonly HotChocolate.Execution.ISourceStream<T> _inner;
        private readonly Func<T, bool> _predicate;
        private readonly ILogger _logger;
        private readonly string _subscriptionId;

        public FilteredSourceStream(
            HotChocolate.Execution.ISourceStream<T> inner,
            Func<T, bool> predicate,
            ILogger logger,
            string subscriptionId)
        {
            _inner = inner;
            _predicate = predicate;
            _logger = logger;
            _subscriptionId = subscriptionId;
        }

        /// <summary>
        /// Both interface views read from the inner stream and apply the same predicate.
        /// </summary>
        IAsyncEnumerable<T> HotChocolate.Execution.ISourceStream<T>.ReadEventsAsync()
            => FilterAsync(_inner.ReadEventsAsync());

        /// <summary>
        /// The non-generic interface needs object items, so CastAsync yields each filtered event as
        /// object.
        /// </summary>
        IAsyncEnumerable<object> HotChocolate.Execution.ISourceStream.ReadEventsAsync()
            => CastAsync(FilterAsync(_inner.ReadEventsAsync()));

        private async IAsyncEnumerable<T> FilterAsync(IAsyncEnumerable<T> source)
        {
            // Await-using disposes the inner enumerator when the consumer stops reading early as
            // well as when the stream ends.
            await using var e = source.GetAsyncEnumerator();
            while (await e.MoveNextAsync())
            {
                var current = e.Current;
                // Events that fail the predicate are dropped without any log entry.
                if (_predicate(current))
                {
                    yield return current;
                }
            }
        }

        private static async IAsyncEnumerable<object> CastAsync(IAsyncEnumerable<T> source)
        {
            await foreach (var item in source)
            {
                yield return item;
            }
        }

        public ValueTask DisposeAsync()
        {
            // The closing line is written on every call to DisposeAsync, and the call is then
            // passed on to the inner stream.
            _logger.Information(
                "{Event}: subscriptionField={SubscriptionField} subscriptionId={SubscriptionId}",
                "subscription_closed",
                "subscribeTerminalEvents",
                _subscriptionId);
            return _inner.DisposeAsync();
        }
    }
}
