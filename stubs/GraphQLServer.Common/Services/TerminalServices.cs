// Stands in for the GraphQL server's common library (Talrotro.Terminal.GraphQLServer.Common): the
// host services that report the Terminal's lock state and health, and gate events on the lock.
using HotChocolate.Subscriptions;

namespace Talrotro.Terminal.GraphQLServer.Common.Services;

public interface ITerminalLockStateService
{
  /// <summary>
  /// Whether lock sync is on, so that the Terminal's lock state is followed at all.
  /// </summary>
  bool IsEnabled { get; }
  bool IsLocked { get; }
}

public interface IHealthStatusProvider
{
  bool IsHealthy { get; }
}

public interface IEventGateService
{
  /// <summary>
  /// Sends message on topicName only while the Terminal is unlocked; while it is locked the
  /// message is dropped.
  /// </summary>
  ValueTask SendIfUnlockedAsync<T>(ITopicEventSender sender, string topicName, T message);
}
