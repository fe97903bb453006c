// Stands in for the GraphQL server's lock state and event gate services, with the Terminal's lock
// switch: locking or unlocking sends TerminalEvent LOCK or UNLOCK on "subscribeTerminalEvents".
using HotChocolate.Subscriptions;
using Talrotro.Terminal.GraphQLServer.Common.Services;
using Talrotro.Terminal.TCGraphQLService;

namespace TerminalStandIn;

public sealed class TerminalLock(bool lockSyncEnabled, ITopicEventSender sender) : ITerminalLockStateService, IEventGateService
{
  public bool IsEnabled => lockSyncEnabled;

  /// <summary>
  /// Without lock sync the Terminal's lock is not followed, so it never reads as locked.
  /// </summary>
  public bool IsLocked => lockSyncEnabled && _locked;

  public async ValueTask SetLockedAsync(bool locked)
  {
    if (_locked == locked)
      return;
    _locked = locked;
    if (lockSyncEnabled)
      await sender.SendAsync("subscribeTerminalEvents", new TerminalEvent { Type = locked ? TerminalEventType.LOCK : TerminalEventType.UNLOCK });
  }

  public ValueTask SendIfUnlockedAsync<T>(ITopicEventSender topicSender, string topicName, T message)
    => IsLocked ? ValueTask.CompletedTask : topicSender.SendAsync(topicName, message);

  private volatile bool _locked;
}
