/*
 * Resolves the group query, the set-value mutation and the group event subscription by forwarding
 * GraphQL arguments to a backend service requester and mapping its JSON replies into group
 * objects. The query and the mutation run inside ErrorHandlingWrapper with a 30 second timeout.
 * The subscription first registers an unsubscribe callback, then sends a request whose replies
 * arrive through a callback. The first reply carries a subscription id and completes the returned
 * task. Later replies are published to a topic derived from the request id, and the subscription
 * field subscribes to that same topic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

using Talrotro.Terminal.GraphQLServer.Common;
using Talrotro.Terminal.GraphQLServer.Common.Extensions;
using Talrotro.Terminal.GraphQLServer.Common.Services;

using HotChocolate;
using HotChocolate.Execution;
using HotChocolate.Resolvers;
using HotChocolate.Subscriptions;
using HotChocolate.Types;

using Microsoft.Extensions.DependencyInjection;

using Serilog;

namespace Talrotro.Terminal.TCGraphQLService;

public static class LaunchpadResolvers
{

  public static async Task<object> QueryGroups(IResolverContext context)
  {
    return await ErrorHandlingWrapper.WithErrorHandling(context, async serviceRequester =>
    {
      // The request sends the caller's API key, origin and optional filter, with a timeout of
      // 30000 ms, or 30 seconds.
      JsonElement response = await serviceRequester.RequestAsync("queryGroups",
        [
          ("apiKey", Utils.GetAuth(context)),
          ("origin", Utils.GetOrigin(context))!,
          ("filter", context.ArgumentValue<GroupFilter?>("filter"))!
        ], timeoutInMS: 30000);

      // The "groups" key is passed to ProcessResponse; ToGroups then rejects any result that is
      // not an array.
      var rc = serviceRequester.ProcessResponse(response, "groups");

      return ToGroups(rc);
    });
  }

  public static async Task<object> SetGroupValue(IResolverContext context)
  {
    return await ErrorHandlingWrapper.WithErrorHandling(context, async serviceRequester =>
    {
      JsonElement response = await serviceRequester.RequestAsync("setGroupValue",
        [
          ("apiKey", Utils.GetAuth(context)),
          ("origin", Utils.GetOrigin(context))!,
          ("filter", context.ArgumentValue<GroupFilter?>("filter"))!,
          ("value", context.ArgumentValue<string>("value")),
          ("type", context.ArgumentValue<string>("type"))
        ], timeoutInMS: 30000);

      var rs = serviceRequester.ProcessResponse(response, "results");

      return ToGroupResults(rs);
    });
  }

  /// <summary>
  /// requestId is set synchronously, before any reply arrives, so the caller can compose the topic
  /// name. The returned task completes on the subscription acknowledgement and faults on the first
  /// error.
  /// </summary>
  public static Task<object> SubscribeGroupEvents(IResolverContext context, out int requestId)
  {
    // subId stays 0 until the acknowledgement arrives. closed records that an unsubscribe has
    // already run, and both are shared with the reply callback.
    int subId = 0;
    bool closed = false;

    IServiceRequester? serviceRequester = context.Service<IServiceRequester>();
    if (serviceRequester == null)
      throw new ApplicationException("serviceRequester is null");

    string apiKey = SubscriptionUtils.GetSubscriptionAuth(context);
    string? origin = Utils.GetOrigin(context);
    IEventGateService? eventGate = context.Services.GetService<IEventGateService>();

    // Register the unsubscribe as early as possible, in case a TCAPI is locked while the request is still in progress.
    async Task unsubscribeFunc()
    {
      closed = true;
      try
      {
        // Before an id is known there is nothing to cancel on the backend, so only a log line is
        // written.
        if (subId != 0)
        {
          JsonElement response = await serviceRequester.RequestAsync("unsubscribeGroupEvents",
            [
              ("apiKey", apiKey),
              ("origin", origin)!,
              ("subId", subId),
            ], "result", 30000);
          bool b = response.IsBoolean() && response.GetBoolean();
          s_logger.Information($"Unsubscribed from Group Events with result -> {b}");
        }
        else
          s_logger.Information("Unsubscribed from Group Events");
      }
      catch (Exception ex)
      {
        s_logger.Error(ex, "Error during unsubscribe");
        // The exception is rethrown after logging, while the finally block still removes the
        // registered callback.
        throw;
      }
      finally
      {
        SubscriptionUtils.UnregisterUnsubscribe(context);
      }
    }
    SubscriptionUtils.RegisterUnsubscribe(context, unsubscribeFunc);

    TaskCompletionSource<object> completionSource = new();

    // The four arguments match the subscribe request; the reply callback below handles every reply
    // for this request id.
    requestId = serviceRequester.Request("subscribeGroupEvents",
      [
        ("apiKey", apiKey),
        ("origin", origin)!,
        ("filter", context.ArgumentValue<GroupEventFilter?>("filter"))!,
      ],
      (GraphQLServer.Common.ServiceResponse response) =>
      {
        try
        {
          JsonElement jsonResponse = serviceRequester.ParseResponse(response);
          serviceRequester.CheckErrorResponse(jsonResponse);


          // A reply takes one of three shapes: a numeric subscriptionId acknowledges the
          // subscription, a null event clears the id, and an event object is published to
          // subscribers.
          if (jsonResponse.IsNumber("subscriptionId"))
          {
            subId = jsonResponse.GetInt32("subscriptionId");
            // An unsubscribe that ran before this acknowledgement had no id to send, so it runs again now.
            if (closed) _ = unsubscribeFunc();
            /// HACK: Send Response Back to Query
            completionSource.TrySetResult(new GroupEvent()
            {
              Group = new Group()
            });
          }
          else if (jsonResponse.IsNull("event"))
          {
            // Clearing the id means a later unsubscribe sends no backend request.
            subId = 0;
          }
          else if (jsonResponse.IsObject("event"))
          {
            GroupEvent ge = ToGroupEvent(jsonResponse.Get("event"));
            // The topic name is built from the reply's RequestId. This equals the requestId
            // returned above, which the subscription field uses for its own topic name, so the two
            // must stay in step.
            string topicString = IServiceRequester.ComposeTopicName("subscribeGroupEvents",
              response.RequestId);
            // When an event gate service is registered, the event goes through its
            // SendIfUnlockedAsync. Otherwise it goes straight to the topic sender.
            if (eventGate != null)
              eventGate.SendIfUnlockedAsync(serviceRequester.GetTopicEventSender(), topicString, ge);
            else
              serviceRequester.GetTopicEventSender().SendAsync(topicString, ge);
          }
        }
        catch (Exception ex)
        {
          // A closed request is logged as information rather than as an error. In both cases the
          // task is faulted, which has no effect once the acknowledgement has already completed
          // it.
          if(ex.Message == "Requester Error: Request Closed.")
          {
            s_logger.Information(ex.Message);            
          }
          else
          {
            s_logger.Error(ex, "SubscribeGroupEvents error");
          }
          completionSource.TrySetException(ex);
        }
      }, timeoutInMS: 30000);

    return completionSource.Task;
  }

  /// <summary>
  /// Type comes from the first entry of "dataTypes", and Value is read from "values" under that
  /// type's name. For example, a type of "text" reads values.text.
  /// </summary>
  private static Group ToGroup(JsonElement elem)
  {
    var group = new Group
    {
      Id = elem.GetInt32("groupId"),
      Name = elem.GetPropString("groupName"),
      Type = elem.Get("dataTypes", 0).GetString("security")
    };
    group.Value = elem.Get("values").GetPropString(group.Type);
    return group;
  }

  private static Groups ToGroups(JsonElement elem)
  {
    // A result that is not an array throws, and the wrapper around the resolver handles the
    // exception.
    if (!elem.IsArray())
    {
      throw new Exception("Invalid Groups Result");
    }

    var sdk = new Groups
    {
      Items = new List<Group>(elem.GetArrayLength())
    };

    for (int i = 0, n = elem.GetArrayLength(); i < n; i++)
    {
      sdk.Items.Add(ToGroup(elem[i]));
    }

    return sdk;
  }

  private static GroupEvent ToGroupEvent(JsonElement elem)
  {
    // A missing "type" becomes "NONE", so NONE must be a GroupEventType member. Any name that
    // fails to parse throws.
    if (!Enum.TryParse<GroupEventType>(elem.GetPropString("type", "NONE"), out var eventType))
    {
      throw new Exception("Invalid Group Event Type");
    }

    var sdk = new GroupEvent
    {
      Type = eventType,
      Group = ToGroup(elem.Get("group")),
      Data = elem.GetPropStringOrNull("data")
    };

    return sdk;
  }

  private static GroupResults ToGroupResults(JsonElement elem)
  {
    if (!elem.IsArray())
    {
      throw new Exception("Invalid SetGroupValue Result");
    }

    var sdk = new List<GroupResult>(elem.GetArrayLength());

    for (int i = 0, n = elem.GetArrayLength(); i < n; i++)
    {
      // Succeeded uses false as the fallback when the key is absent.
      var result = new GroupResult
      {
        Group = ToGroup(elem[i].Get("group")),
        Result = new Result
        {
          Succeeded = elem[i].GetBoolean("succeeded", false)
        }
      };

      // Details are only set when an "error" object exists, with the message it carries.
      if (elem[i].IsObject("error")) {
        // The generic message is used when the error object has no "message".
        var errorMessage = elem[i].Get("error").GetPropString("message", "An unexpected error occurred.");
        result.Result.Details = errorMessage;
      }

      sdk.Add(result);
    }

    return new GroupResults
    {
      Results = sdk
    };
  }

  /// <summary>
  /// Log entries carry this class as their source context.
  /// </summary>
  static ILogger s_logger = Log.ForContext(typeof(LaunchpadResolvers));
}
