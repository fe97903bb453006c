// Stands in for the GraphQL server's common library (Talrotro.Terminal.GraphQLServer.Common): the
// host's requester, through which resolvers send named requests to the Terminal and read its
// JSON replies. The host (here the Terminal stand-in) implements Request and GetTopicEventSender.
using System.Text.Json;
using HotChocolate.Subscriptions;
using Talrotro.Terminal.GraphQLServer.Common.Extensions;

namespace Talrotro.Terminal.GraphQLServer.Common.Services;

public interface IServiceRequester
{
  const int DefaultTimeoutInMS = 30000;

  /// <summary>
  /// Sends request name with its parameters and returns the request id at once; callback gets
  /// every reply to it. startupTimeoutMillis is how long the Terminal may take to start before it
  /// can answer; timeoutInMS null means DefaultTimeoutInMS.
  /// </summary>
  int Request(string name, (string, object?)[]? parameters, Action<ServiceResponse> callback, int? timeoutInMS = null, int startupTimeoutMillis = 0);

  /// <summary>
  /// Where events for the subscription topics are sent.
  /// </summary>
  ITopicEventSender GetTopicEventSender();

  /// <summary>
  /// Sends the request and waits for its first reply: the whole reply, or with propertyName the
  /// checked property (see ProcessResponse). A reply later than timeoutInMS, plus the start-up
  /// time allowed, throws a TimeoutException.
  /// </summary>
  async Task<JsonElement> RequestAsync(string name, (string, object?)[]? parameters, string? propertyName = null, int timeoutInMS = DefaultTimeoutInMS, int startupTimeoutMillis = 0)
  {
    var reply = new TaskCompletionSource<ServiceResponse>(TaskCreationOptions.RunContinuationsAsynchronously);
    Request(name, parameters, response => reply.TrySetResult(response), timeoutInMS, startupTimeoutMillis);
    var json = ParseResponse(await reply.Task.WaitAsync(TimeSpan.FromMilliseconds(timeoutInMS + startupTimeoutMillis)));
    return propertyName is null ? json : ProcessResponse(json, propertyName);
  }

  JsonElement ParseResponse(ServiceResponse response) => JsonSerializer.Deserialize<JsonElement>(response.Json);

  /// <summary>
  /// An error reply, {"error": {"code", "message"}}, throws "Requester Error: " and its message;
  /// a code that names an ErrorCategory gives the Error that category.
  /// </summary>
  void CheckErrorResponse(JsonElement json)
  {
    if (!json.IsObject("error"))
      return;
    var error = json.Get("error");
    var category = Enum.TryParse<ErrorCategory>(error.GetPropStringOrNull("code"), out var c) ? c : ErrorCategory.GENERAL_ERROR;
    throw new RequesterException(category, $"Requester Error: {error.GetPropString("message", "Unknown error.")}");
  }

  /// <summary>
  /// Checks the reply for an error, then returns its property name, which must be there.
  /// </summary>
  JsonElement ProcessResponse(JsonElement json, string name)
  {
    CheckErrorResponse(json);
    return json.ValueKind == JsonValueKind.Object && json.TryGetProperty(name, out var value)
      ? value
      : throw new RequesterException(ErrorCategory.GENERAL_ERROR, $"Requester Error: the reply has no '{name}'.");
  }

  /// <summary>
  /// The topic a subscription's events are sent on: the request name and the id of the request.
  /// </summary>
  static string ComposeTopicName(string name, int requestId) => $"{name}:{requestId}";
}

/// <summary>
/// An error reply from the Terminal, with the category it names.
/// </summary>
internal sealed class RequesterException(ErrorCategory category, string message) : Exception(message)
{
  public ErrorCategory Category { get; } = category;
}
