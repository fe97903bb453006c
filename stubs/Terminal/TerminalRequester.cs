// Stands in for the GraphQL server's IServiceRequester, the host's connection to the Terminal: it
// numbers each request, hands its parameters on as JSON to the Terminal stand-in, and passes each
// JSON reply to the request's callback.
using System.Text.Json;
using System.Text.Json.Serialization;
using HotChocolate.Subscriptions;
using Talrotro.Terminal.GraphQLServer.Common;
using Talrotro.Terminal.GraphQLServer.Common.Services;

namespace TerminalStandIn;

public sealed class TerminalRequester(Terminal terminal, ITopicEventSender sender) : IServiceRequester
{
  /// <summary>
  /// The Terminal here answers each request at once once it runs, so only the start-up wait
  /// applies; RequestAsync still times out a reply later than timeoutInMS.
  /// </summary>
  public int Request(string name, (string, object?)[]? parameters, Action<ServiceResponse> callback, int? timeoutInMS = null, int startupTimeoutMillis = 0)
  {
    var requestId = Interlocked.Increment(ref _lastRequestId);
    var json = JsonSerializer.Serialize((parameters ?? []).ToDictionary(p => p.Item1, p => p.Item2), s_options);
    _ = terminal.ReceiveAsync(name, json, reply => callback(new ServiceResponse(requestId, reply)), startupTimeoutMillis);
    return requestId;
  }

  public ITopicEventSender GetTopicEventSender() => sender;

  private static readonly JsonSerializerOptions s_options = new(JsonSerializerDefaults.Web)
  {
    Converters = { new JsonStringEnumConverter() },
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
  };
  private int _lastRequestId;
}
