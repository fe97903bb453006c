/*
 * Intercepts GraphQL websocket sessions to gate and authenticate subscriptions. On connect it
 * rejects the session while the terminal is locked or when the init payload has no Authorization.
 * Otherwise it stores the parsed credential and copies selected payload fields into the request
 * headers. On close it runs the unsubscribe callback that a subscription resolver left in the
 * connection's HttpContext items.
 */
using Talrotro.Terminal.GraphQLServer.Common.Services;

using HotChocolate.AspNetCore;
using HotChocolate.AspNetCore.Subscriptions;
using HotChocolate.AspNetCore.Subscriptions.Protocols;

using Microsoft.Extensions.DependencyInjection;

using System.Text.Json.Serialization;

namespace Talrotro.Terminal.TCGraphQLService;

public class SubscriptionAuthMiddleware : DefaultSocketSessionInterceptor
{
  /// <summary>
  /// Holds the connection-init payload fields. The header-style keys are bound through
  /// JsonPropertyName.
  /// </summary>
  private sealed class ConnectionInitPayload
  {
    public string? Authorization { get; set; }

    [JsonPropertyName("X-Sdk-Tools")]
    public string? XSdkTools { get; set; }

    [JsonPropertyName("X-Terminal-Connect")]
    public string? XTerminalConnect { get; set; }

    [JsonPropertyName("User-Agent")]
    public string? UserAgent { get; set; }
  }  

  public override ValueTask OnCloseAsync(ISocketSession session, CancellationToken cancellationToken = default)
  {
    // Looks up the callback that SubscriptionUtils.RegisterUnsubscribe stored under the shared
    // subscription id key; the cast yields null for anything other than a Func<Task>.
    var unsubscribeFunc = session.Connection.HttpContext.Items[SubscriptionUtils.Tcv3SubscriptionId] as Func<Task>;

    unsubscribeFunc?.Invoke();

    return base.OnCloseAsync(session, cancellationToken);
  }

  public override ValueTask<ConnectionStatus> OnConnectAsync(
    ISocketSession session,
    IOperationMessagePayload connectionInitMessage,
    CancellationToken cancellationToken = default)
  {
    ITerminalLockStateService? locks = session.Connection.HttpContext.RequestServices.GetService<ITerminalLockStateService>();
    // A missing lock service is treated as unlocked.
    if (locks?.IsLocked == true)
    {
      return new ValueTask<ConnectionStatus>(ConnectionStatus.Reject("Terminal is locked"));
    }

    var payload = connectionInitMessage.As<ConnectionInitPayload>();

    // Authorization is required. Without it the session is rejected with no reason text.
    if (payload is not null && payload.Authorization is not null)
    {
      SubscriptionUtils.SetSubscriptionAuth(session.Connection.HttpContext, payload.Authorization);
      SetHeader(session.Connection.HttpContext.Request.Headers, "X-Sdk-Tools", payload?.XSdkTools);
      SetHeader(session.Connection.HttpContext.Request.Headers, "X-Terminal-Connect", payload?.XTerminalConnect);
      SetHeader(session.Connection.HttpContext.Request.Headers, "User-Agent", payload?.UserAgent);
      return base.OnConnectAsync(session, connectionInitMessage, cancellationToken);
    }

    return new ValueTask<ConnectionStatus>(ConnectionStatus.Reject());
  }

  /// <summary>
  /// A null value leaves any existing header untouched.
  /// </summary>
  private static void SetHeader(Microsoft.AspNetCore.Http.IHeaderDictionary headers, string header, string? value)
  {
    if (value != null)
    {
      headers[header] = value;
    }
  }
}
