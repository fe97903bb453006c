/*
 * Resolves component queries, mutations and subscriptions by forwarding each to a backend service
 * through IServiceRequester and turning the JSON replies into Component, Components, Result and
 * ComponentEvent objects. The query and mutation resolvers run inside
 * ErrorHandlingWrapper.WithErrorHandling. Each sends the apiKey and origin read from the context
 * along with its arguments, then passes the reply through ProcessResponse under a field name
 * before converting it. The Launchpad variants convert their inputs and reuse the shared cores, so
 * both request shapes reach the same backend calls. Both subscriptions go through
 * SubscribeEventsCore, which keeps a backend subscription id and a closed flag shared by its
 * unsubscribe function and the response callback, and republishes each event on a topic sender.
 */
namespace Talrotro.Terminal.TCGraphQLService.Resolvers;

using System;
using System.Collections.Generic;
using System.Text.Json;
using HotChocolate.Resolvers;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using Talrotro.Terminal.GraphQLServer.Common;
using Talrotro.Terminal.GraphQLServer.Common.Extensions;
using Talrotro.Terminal.GraphQLServer.Common.Services;

public static class ComponentResolvers
{
    /// <summary>
    /// Sends openInLaunchpad with the caller's input argument unchanged and converts the
    /// 'component' part of the reply; CreateLaunchpadComponent makes the same backend call from a
    /// converted input.
    /// </summary>
    public static async Task<object> OpenInLaunchpad(
        IResolverContext context)
        => await (Task<object>)ErrorHandlingWrapper.WithErrorHandling(
            context,
            async (serviceRequester) =>
            {
                var data = await serviceRequester.RequestAsync("openInLaunchpad", [
                    ("apiKey", Utils.GetAuth(context)),
                    ("origin", Utils.GetOrigin(context)),
                    ("input", context.ArgumentValue<OpenInLaunchpadInput>("input")),
                ]);

                return ToComponent(serviceRequester.ProcessResponse(data, "component"));
            }
        );

    public static async Task<object> QueryComponents(
        IResolverContext context)
        => await (Task<object>)ErrorHandlingWrapper.WithErrorHandling(
            context,
            async (serviceRequester) =>
            {
                return await QueryComponentsCore(serviceRequester, context);
            }
        );

    /// <summary>
    /// Shared by QueryComponents and QueryLaunchpadComponents; it sends only apiKey and origin, and
    /// ToComponents throws if the 'components' part of the reply is not an array.
    /// </summary>
    private static async Task<Components> QueryComponentsCore(
       IServiceRequester serviceRequester,
       IResolverContext context)
    {
        var data = await serviceRequester.RequestAsync("queryComponents", [
            ("apiKey", Utils.GetAuth(context)),
            ("origin", Utils.GetOrigin(context)),
        ]);

        return ToComponents(serviceRequester.ProcessResponse(data, "components"));
    }

    public static async Task<object> UpdateComponent(IResolverContext context)
    {
        return await (Task<object>)ErrorHandlingWrapper.WithErrorHandling(
            context,
            async (serviceRequester) =>
            {
                var compId = context.ArgumentValue<string>("compId");
                var input = context.ArgumentValue<UpdateComponentInput>("input");

                return await UpdateComponentCore(serviceRequester, context, compId, input);
            }
        );
    }

    public static async Task<object> UpdateLaunchpadComponent(IResolverContext context)
    {
        return await (Task<object>)ErrorHandlingWrapper.WithErrorHandling(
            context,
            async (serviceRequester) =>
            {
                var input = context.ArgumentValue<UpdateLaunchpadComponentInput>("input");
                // The component id is read from the Launchpad input itself, while the remaining
                // fields go through ToUpdateComponentInput, so both update resolvers end in the
                // same updateComponent call.
                var componentInput = input.ToUpdateComponentInput();

                return await UpdateComponentCore(serviceRequester, context, input.ComponentId, componentInput);
            }
        );
    }

    public static async Task<object> CreateLaunchpadComponent(IResolverContext context)
    {
        return await (Task<object>)ErrorHandlingWrapper.WithErrorHandling(
            context,
            async (serviceRequester) =>
            {
                // Converting to OpenInLaunchpadInput lets this mutation send the same
                // openInLaunchpad request as OpenInLaunchpad.
                var openInLaunchpadInput = context.ArgumentValue<CreateLaunchpadComponentInput>("input").ToOpenInLaunchpadInput();

                var data = await serviceRequester.RequestAsync("openInLaunchpad", [
                    ("apiKey", Utils.GetAuth(context)),
                    ("origin", Utils.GetOrigin(context)),
                    ("input", openInLaunchpadInput),
                ]);

                return ToComponent(serviceRequester.ProcessResponse(data, "component"));
            }
        );
    }

    public static async Task<object> QueryLaunchpadComponents(
       IResolverContext context)
     => await (Task<object>)ErrorHandlingWrapper.WithErrorHandling(
        context,
        async (serviceRequester) =>
        {
            var query = await QueryComponentsCore(serviceRequester, context);
            // Copies the items of the shared query result into a new LaunchpadComponentList,
            // keeping the order of the backend array.
            return new LaunchpadComponentList
            {
                Items = [.. query.Items],
            };
        }
    );

    private static async Task<Result> UpdateComponentCore(
        IServiceRequester serviceRequester,
        IResolverContext context,
        string compId,
        UpdateComponentInput input)
    {
        var data = await serviceRequester.RequestAsync("updateComponent", [
            ("apiKey", Utils.GetAuth(context)),
            ("origin", Utils.GetOrigin(context)),
            ("compId", compId),
            ("input", input),
        ]);

        // GetBoolean throws InvalidOperationException when the 'result' element is not a JSON true
        // or false, so a non-boolean reply fails instead of reading as false.
        var result = serviceRequester.ProcessResponse(data, "result");
        return new Result
        {
            Succeeded = result.GetBoolean(),
        };
    }

    public static Task<object> SubscribeEvents(
        IResolverContext context,
        out int requestId)
    {
        var filter = context.ArgumentValue<ComponentEventFilter?>("filter");

        return SubscribeEventsCore(context, filter, out requestId);
    }

    public static Task<object> SubscribeLaunchpadComponentUpdated(
        IResolverContext context,
        out int requestId)
    {
        var filterInput = context.ArgumentValue<ComponentEventFilterInput?>("filter");
        // A missing filter stays null rather than becoming an empty filter; otherwise ComponentIds
        // and EventTypes are copied onto CompId and Event so both subscriptions can share
        // SubscribeEventsCore.
        var filter = filterInput is null ? null : new ComponentEventFilter
        {
            CompId = filterInput.ComponentIds,
            Event = filterInput.EventTypes,
        };

        return SubscribeEventsCore(context, filter, out requestId);
    }

    private static Task<object> SubscribeEventsCore(
        IResolverContext context,
        ComponentEventFilter? filter,
        out int requestId)
    {
        // subId stays 0 until the backend acknowledges with a subscriptionId and goes back to 0 on
        // a null event; closed records that the client has left. Both are captured by unsubscribe
        // and by the response callback.
        int subId = 0;
        bool closed = false;
        var requester = context.Service<IServiceRequester>();
        var logger = context.Service<Serilog.ILogger?>();
        var apiKey = SubscriptionUtils.GetSubscriptionAuth(context);
        var origin = Utils.GetOrigin(context);
        var eventGate = context.Services.GetService<IEventGateService>();
        // Marks the subscription closed and, when an id is known, asks the backend to end it;
        // failures are logged and rethrown, and the finally block unregisters it from the context
        // in every case.
        async Task unsubscribe()
        {
            closed = true;
            try
            {
                // Covers an unsubscribe that runs before the acknowledgement arrives (it runs again
                // then), or after the backend ended the stream with a null event.
                if (subId != 0)
                {
                    var data = await requester.RequestAsync("unsubscribeComponentEvents", [
                        ("apiKey", apiKey),
                        ("origin", origin),
                        ("subId", subId),
                    ], "result");
                    // A reply that is not a boolean is logged as false.
                    bool result = data.IsBoolean() ? data.GetBoolean() : false;
                    logger?.Information($"Unsubscribed from Component Events with result -> {result}");
                }
                else
                {
                    logger?.Information("Unsubscribed from Component Events");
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

        // Registering before the request is sent means a client that leaves before the
        // acknowledgement still sets closed, which the callback acts on once the id arrives.
        SubscriptionUtils.RegisterUnsubscribe(context, unsubscribe);
        // Completes at most once, on the acknowledgement or on the first error; later TrySetResult
        // or TrySetException calls on it have no effect, so errors after the acknowledgement are
        // only logged.
        var completionSource = new TaskCompletionSource<object>();
        // requestId receives what Request returns; the callback handles the acknowledgement, a
        // null event and event objects in the branches below.
        requestId = requester.Request("subscribeComponentEvents", [
            ("apiKey", apiKey),
            ("origin", origin),
            ("filter", filter),
        ], (response) =>
        {
            try
            {
                // Parsing and the error check come first, so an error reply lands in the catch
                // block and faults the returned task if nothing has completed it yet.
                var responseData = requester.ParseResponse(response);
                requester.CheckErrorResponse(responseData);

                if (responseData.IsNumber("subscriptionId"))
                {
                    subId = responseData.GetInt32("subscriptionId");
                    // An unsubscribe that ran before this acknowledgement had no id to send, so it runs again now.
                    if (closed) _ = unsubscribe();
                    // The returned task ends with an empty ComponentEvent once the backend
                    // confirms; real events reach clients only through the topic sender below.
                    completionSource.TrySetResult(new ComponentEvent { CompId = "" });
                }
                else if (responseData.IsNull("event"))
                {
                    // Resetting the id means a later unsubscribe sends no backend request and only
                    // writes its log line.
                    subId = 0;
                }
                else if (responseData.IsObject("event"))
                {
                    var componentEvent = ToComponentEvent(responseData.Get("event"));
                    // Events go to a topic built from the operation name and the response's
                    // RequestId.
                    var eventTopic = IServiceRequester.ComposeTopicName("subscribeComponentEvents", response.RequestId);
                    // With an IEventGateService registered, delivery goes through
                    // SendIfUnlockedAsync; without one, the event is sent straight to the topic.
                    if (eventGate is not null)
                    {
                        eventGate.SendIfUnlockedAsync(requester.GetTopicEventSender(), eventTopic, componentEvent);
                    }
                    else
                    {
                        requester.GetTopicEventSender().SendAsync(
                            eventTopic,
                            componentEvent,
                            default);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged at Information level with the whole exception text.
                logger?.Information($"{ex}");
                completionSource.TrySetException(ex);
            }
        });

        return completionSource.Task;
    }

    /// <summary>
    /// A missing compId gives an empty string; name, tag and title are read with
    /// GetPropStringOrNull.
    /// </summary>
    private static Component ToComponent(JsonElement elem)
        => new Component
        {
            CompId = elem.GetPropString("compId", string.Empty),
            Name = elem.GetPropStringOrNull("name"),
            Tag = elem.GetPropStringOrNull("tag"),
            Title = elem.GetPropStringOrNull("title"),
        };

    /// <summary>
    /// Converts a JSON array element by element in order: a three-item array gives Items with three
    /// components, and an empty array gives an empty list. Anything other than an array throws.
    /// </summary>
    private static Components ToComponents(JsonElement elem)
    {
        if (!elem.IsArray())
        {
            throw new Exception("Invalid Components Result");
        }

        var components = new Components
        {
            Items = new List<Component>(elem.GetArrayLength()),
        };

        var componentsLength = elem.GetArrayLength();
        for (int i = 0; i < componentsLength; i++)
        {
            components.Items.Add(
                ToComponent(elem[i]));
        }

        return components;
    }

    private static ComponentEvent ToComponentEvent(JsonElement elem)
    {
        // Enum.TryParse is case-sensitive here and also accepts numeric strings, so a type of "7"
        // parses even if no member has that value. A missing type fails and throws; inside the
        // subscription callback that exception is logged and faults the task only if it is not yet
        // complete.
        if (!Enum.TryParse<ComponentEventType>(elem.GetPropStringOrNull("type"), out var type))
        {
            throw new Exception("Invalid Component Event Type");
        }

        return new ComponentEvent
        {
            CompId = elem.GetPropString("compId", string.Empty),
            Type = type,
            Data = elem.GetPropStringOrNull("data"),
        };
    }
}
