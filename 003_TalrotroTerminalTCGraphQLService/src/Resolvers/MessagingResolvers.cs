/*
 * Publishes messages to, and subscribes to messages from, a backend messaging service through
 * IServiceRequester. PublishMessage sends the topic, sender and content with the caller's apiKey
 * and origin, and returns a Result built from the reply's boolean. SubscribeMessages keeps a
 * subscription id and a closed flag shared by its unsubscribe function and the response callback.
 * It resolves its task on the acknowledgement and republishes each incoming message on a
 * per-request topic.
 */
namespace Talrotro.Terminal.TCGraphQLService.Resolvers;

using System;
using System.Collections.Generic;
using System.Text.Json;
using HotChocolate.Resolvers;
using HotChocolate.Subscriptions;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using Talrotro.Terminal.GraphQLServer.Common;
using Talrotro.Terminal.GraphQLServer.Common.Extensions;
using Talrotro.Terminal.GraphQLServer.Common.Services;

public static class MessagingResolvers
{
    /// <summary>
    /// The topic is passed as a string array; GetBoolean on 'result' throws if the reply does not
    /// hold a JSON boolean.
    /// </summary>
    public static async Task<object> PublishMessage(
        IResolverContext context)
        => await (Task<object>)ErrorHandlingWrapper.WithErrorHandling(
            context,
            async (serviceRequester) =>
            {
                var data = await serviceRequester.RequestAsync("publishMessage", [
                    ("apiKey", Utils.GetAuth(context)),
                    ("origin", Utils.GetOrigin(context)),
                    ("topic", context.ArgumentValue<string[]>("topic")),
                    ("sender", context.ArgumentValue<string>("sender")),
                    ("content", context.ArgumentValue<string>("content")),
                ]);

                var result = serviceRequester.ProcessResponse(data, "result");
                return new Result
                {
                    Succeeded = result.GetBoolean(),
                };
            }
        );

    public static Task<object> SubscribeMessages(
        IResolverContext context,
        out int requestId)
    {
        int subId = 0;
        bool closed = false;
        // The logger is looked up with GetService, so it can be null and every log call is
        // null-conditional.
        var logger = context.Services.GetService<Serilog.ILogger>();
        var requester = context.Service<IServiceRequester>();
        var apiKey = SubscriptionUtils.GetSubscriptionAuth(context);
        var origin = Utils.GetOrigin(context);
        var eventGate = context.Services.GetService<IEventGateService>();
        // Topic and filter are read once, before the request, and sent with it; unsubscribing
        // sends only the id.
        var topic = context.ArgumentValue<List<string>>("topic");
        var filter = context.ArgumentValue<MessageFilter?>("filter");
        var completionSource = new TaskCompletionSource<object>();
        async Task unsubscribe()
        {
            closed = true;
            try
            {
                // subId stays zero until the acknowledgement arrives (which runs this again), and
                // resets to zero when the backend sends a null message.
                if (subId != 0)
                {
                    var data = await requester.RequestAsync("unsubscribeMessages", [
                        ("apiKey", apiKey),
                        ("origin", origin),
                        ("subId", subId),
                    ], "result");
                    bool result = data.IsBoolean() ? data.GetBoolean() : false;
                    logger?.Information($"Unsubscribed from Messages with result -> {result}");
                }
                else
                {
                    logger?.Information("Unsubscribed from Messages Events");
                }
            }
            catch (Exception ex)
            {
                logger?.Error(ex, "Error during unsubscribe");
                throw;
            }
            finally
            {
                SubscriptionUtils.UnregisterUnsubscribe(context);
            }
        }

        // Registered before the request goes out, so a client that leaves before the
        // acknowledgement still sets closed.
        SubscriptionUtils.RegisterUnsubscribe(context, unsubscribe);
        requestId = requester.Request("subscribeMessages", [
            ("apiKey", apiKey),
            ("origin", origin),
            ("topic", topic),
            ("filter", filter),
        ], (response) =>
        {
            try
            {
                var responseData = requester.ParseResponse(response);
                requester.CheckErrorResponse(responseData);

                if (responseData.IsNumber("subscriptionId"))
                {
                    subId = responseData.GetInt32("subscriptionId");
                    // An unsubscribe that ran before this acknowledgement had no id to send, so it runs again now.
                    if (closed) _ = unsubscribe();
                    // Completes the returned task with an empty Message; later messages reach
                    // clients only through the topic sender.
                    completionSource.TrySetResult(new Message { Topic = "", Content = "" });
                }
                else if (responseData.IsNull("message"))
                {
                    // A null message ends the backend stream; zeroing subId stops a later
                    // unsubscribe from sending a request.
                    subId = 0;
                }
                else if (responseData.IsObject("message"))
                {
                    var message = ToMessage(responseData.Get("message"));
                    // Delivered on a topic named from subscribeMessages and the response's
                    // RequestId, through the event gate when one is registered and straight to the
                    // sender otherwise.
                    var eventTopic = IServiceRequester.ComposeTopicName("subscribeMessages", response.RequestId);
                    if (eventGate is not null)
                    {
                        eventGate.SendIfUnlockedAsync(requester.GetTopicEventSender(), eventTopic, message);
                    }
                    else
                    {
                        requester.GetTopicEventSender().SendAsync(
                            eventTopic,
                            message,
                            default);
                    }
                }
            }
            catch (Exception ex)
            {
                // Once the acknowledgement has completed the task, TrySetException has no effect
                // and the error is only logged.
                logger?.Information($"{ex}");
                completionSource.TrySetException(ex);
            }
        });

        return completionSource.Task;
    }

    /// <summary>
    /// A missing topic or content gives an empty string, while sender may be null.
    /// </summary>
    private static Message ToMessage(JsonElement elem)
        => new Message
        {
            Topic = elem.GetPropString("topic", string.Empty),
            Sender = elem.GetPropStringOrNull("sender"),
            Content = elem.GetPropString("content", string.Empty),
        };
}
