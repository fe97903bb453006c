/*
 * Defines the GraphQL Subscription root. Each field's subscribe step calls a resolver that starts
 * a backend subscription and hands back its request id through an out parameter. It then builds a
 * topic name from a fixed prefix and that id and subscribes to the topic receiver. The resolve
 * step returns each event message published on that topic, so the prefix and id must match those
 * the resolver publishes under. Every subscribe step logs its start and, on failure, logs the full
 * exception text before rethrowing it.
 */
using HotChocolate;
using HotChocolate.Subscriptions;
using HotChocolate.Types;

using Talrotro.Terminal.GraphQLServer.Common.Services;
using Talrotro.Terminal.TCGraphQLService.Resolvers;
using Serilog;

namespace Talrotro.Terminal.TCGraphQLService;

[GraphQLName("Subscription")]
public class SubscriptionObjectType : ObjectType
{
  protected override void Configure(IObjectTypeDescriptor descriptor)
  {
    descriptor
      .Field("subscribeAutomationEvents")
      .Description("Subscribe to automation events.")
      .Argument("sessionId", a => a
        .Type<StringType>()
        .Description("Session ID retrieved from 'openFunction'."))
      .Argument("filter", a => a
        .Type<AutomationEventFilterType>()
        .Description("Automation event filter that dictates which automation events will be received (optional)."))
      .Type<AutomationEventObjectType>()
      .Resolve(context => context.GetEventMessage<AutomationEvent>())
      .Subscribe(async context =>
      {
        // The logger may be absent, so every call on it is null-conditional.
        var logger = context.Service<ILogger>();
        try
        {
          logger?.Information("SubscribeAutomationEvents");

          var receiver = context.Service<ITopicEventReceiver>();
          // Awaiting the returned task holds back the topic subscription until the resolver's task
          // completes; the task's result is discarded.
          _ = await AutomationResolvers.SubscribeAutomationEvents(context, out int requestId);
          // The topic name must match the one the resolver publishes under for this request id.
          var topicName = IServiceRequester.ComposeTopicName("subscribeAutomationEvents", requestId);
          var rc = await receiver.SubscribeAsync<AutomationEvent>(topicName);
          return rc;
        }
        catch (Exception ex)
        {
          logger?.Error(ex.ToString());
          throw;
        }
      });

    descriptor
      .Field("subscribeGroupEvents")
      .Description("Subscribe to Talrotro Terminal Launchpad groups events.")
      .Argument("filter", a => a
        .Type<GroupEventFilterType>()
        .Description("Group event filter that dictates which groups events will be received (optional)."))
      .Type<GroupEventObjectType>()
      .Resolve(context => context.GetEventMessage<GroupEvent>())
      .Subscribe(async context =>
      {
        var logger = context.Service<ILogger>();
        try
        {
          logger?.Information("SubscribeGroupEvents");

          var receiver = context.Service<ITopicEventReceiver>();
          // This waits until the backend acknowledges the subscription, and faults if the backend
          // reports an error first.
          _ = await LaunchpadResolvers.SubscribeGroupEvents(context, out int requestId);
          // The reply callback in LaunchpadResolvers composes this same name from the reply's
          // request id.
          var topicName = IServiceRequester.ComposeTopicName("subscribeGroupEvents", requestId);
          var rc = await receiver.SubscribeAsync<GroupEvent>(topicName);
          return rc;
        }
        catch (Exception ex)
        {
          logger?.Error(ex.ToString());
          throw;
        }
      });

    // The topic argument is a required list of non-null strings.
    descriptor
      .Field("subscribeMessages")
      .Description("Subscribe to pub/sub topic(s).")
      .Argument("topic", a => a
        .Type<NonNullType<ListType<NonNullType<StringType>>>>()
        .Description("Topic to subscribe to."))
      .Argument("filter", a => a
        .Type<MessageFilterType>()
        .Description("Optional message filter."))
      .Type<NonNullType<MessageType>>()
      .Resolve(context => context.GetEventMessage<Message>())
      .Subscribe(async context =>
      {
        var logger = context.Service<ILogger>();
        try
        {
          logger?.Information("SubscribeMessages");

          var receiver = context.Service<ITopicEventReceiver>();
          _ = await MessagingResolvers.SubscribeMessages(context, out int requestId);
          var topicName = IServiceRequester.ComposeTopicName("subscribeMessages", requestId);
          var rc = await receiver.SubscribeAsync<Message>(topicName);
          return rc;
        }
        catch (Exception ex)
        {
          logger?.Error(ex.ToString());
          throw;
        }
      });

    // Kept for existing clients, and marked deprecated in favour of launchpadComponentUpdated.
    descriptor
      .Field("subscribeComponentEvents")
      .Deprecated("Use launchpadComponentUpdated instead.")
      .Description("Subscribe to component events.")
      .Argument("filter",
          a => a
          .Type<ComponentEventFilterType>()
          .Description("Component event filter."))
      .Type<NonNullType<ComponentEventObjectType>>()
      .Resolve(context => context.GetEventMessage<ComponentEvent>())
      .Subscribe(async context =>
      {
        var logger = context.Service<ILogger>();
        try
        {
          logger?.Information("SubscribeComponentEvents");

          var receiver = context.Service<ITopicEventReceiver>();
          // do the actual handshake with TCAPI service to subscribe
          await ComponentResolvers.SubscribeEvents(context, out int requestId);

          var topicName = IServiceRequester.ComposeTopicName("subscribeComponentEvents", requestId);
          var rc = await receiver.SubscribeAsync<ComponentEvent>(topicName);
          return rc;
        }
        catch (Exception ex)
        {
          logger?.Error(ex.ToString());
          throw;
        }
      });

    descriptor
      .Field("launchpadComponentUpdated")
      .Description("Subscribe to Launchpad component update events.")
      .Argument(
        "filter",
        a => a
          .Type<ComponentEventFilterInputType>()
          .Description("Filter criteria for component events (optional)."))
      .Type<NonNullType<ComponentEventObjectType>>()
      .Resolve(context => context.GetEventMessage<ComponentEvent>())
      .Subscribe(async context =>
      {
        var logger = context.Service<ILogger>();

        try
        {
          logger?.Information("LaunchpadComponentUpdated");

          var receiver = context.Service<ITopicEventReceiver>();

          await ComponentResolvers.SubscribeLaunchpadComponentUpdated(context, out int requestId);

          // This field shares the "subscribeComponentEvents" prefix with the deprecated field, so
          // SubscribeLaunchpadComponentUpdated must publish under that prefix.
          var topicName = IServiceRequester.ComposeTopicName("subscribeComponentEvents", requestId);

          var response =
            await receiver.SubscribeAsync<ComponentEvent>(
              topicName);

          return response;
        }
        catch (Exception ex)
        {
          logger?.Error(ex.ToString());
          throw;
        }
      });
  }
}
