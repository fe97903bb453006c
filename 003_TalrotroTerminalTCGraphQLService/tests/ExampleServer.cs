using System.Net.Http.Json;
using System.Net.WebSockets;
using System.Text.Json;
using HotChocolate;
using HotChocolate.Execution;
using HotChocolate.Subscriptions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Talrotro.Terminal.GraphQLServer.Common;
using Talrotro.Terminal.GraphQLServer.Common.Services;
using TerminalStandIn;
using Xunit;

namespace Talrotro.Terminal.TCGraphQLService.Tests;

/// <summary>
/// The example's host in process on a TestServer, with the requests sent to the Terminal recorded.
/// Subscriptions run on the host's request executor, which returns once the event stream stands.
/// </summary>
public sealed class ExampleServer : IAsyncDisposable
{
  public static Task<ExampleServer> StartAsync(params string[] args) => StartAsync(_ => { }, args);

  /// <summary>
  /// services may change the host's registrations, as a server that lacks one of them would have.
  /// </summary>
  public static async Task<ExampleServer> StartAsync(Action<IServiceCollection> services, params string[] args)
  {
    var requests = new List<(string, Dictionary<string, object?>)>();
    var app = ExampleHost.Build(args, builder =>
    {
      builder.WebHost.UseTestServer();
      builder.Services.AddSingleton<IServiceRequester>(sp => new Recorder(
        new TerminalRequester(sp.GetRequiredService<TerminalStandIn.Terminal>(), sp.GetRequiredService<ITopicEventSender>()), requests));
      services(builder.Services);
    });
    await app.StartAsync();
    return new ExampleServer(app, requests);
  }

  public TerminalLock Lock => _app.Services.GetRequiredService<TerminalLock>();
  public TerminalStandIn.Terminal Terminal => _app.Services.GetRequiredService<TerminalStandIn.Terminal>();

  /// <summary>
  /// A parameter of the last request of that name sent to the Terminal.
  /// </summary>
  public object? Sent(string name, string parameter)
  {
    lock (_requests)
      return _requests.Last(r => r.Name == name).Parameters[parameter];
  }

  public bool WasSent(string name)
  {
    lock (_requests)
      return _requests.Any(r => r.Name == name);
  }

  public async Task<HttpResponseMessage> PostAsync(string query, string path = "/terminal_connect/v3", string? auth = "Bearer key-1")
  {
    using var request = new HttpRequestMessage(HttpMethod.Post, path) { Content = JsonContent.Create(new { query }) };
    if (auth is not null)
      request.Headers.Add("Authorization", auth);
    request.Headers.Add("Origin", "http://app.local");
    return await _app.GetTestClient().SendAsync(request);
  }

  /// <summary>
  /// The data of a query or mutation; GraphQL errors fail the test.
  /// </summary>
  public async Task<JsonElement> DataAsync(string query, string path = "/terminal_connect/v3", string? auth = "Bearer key-1")
  {
    using var response = await PostAsync(query, path, auth);
    var json = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
    Assert.False(json.TryGetProperty("errors", out var errors), errors.ToString());
    return json.GetProperty("data");
  }

  public async Task<IAsyncEnumerator<IOperationResult>> SubscribeAsync(string query)
  {
    var http = new DefaultHttpContext { RequestServices = _app.Services };
    http.Request.Headers.Origin = "http://app.local";
    SubscriptionUtils.SetSubscriptionAuth(http, "Bearer key-1");
    var executor = await _app.Services.GetRequiredService<IRequestExecutorResolver>().GetRequestExecutorAsync();
    var result = await executor.ExecuteAsync(OperationRequestBuilder.New().SetDocument(query).SetGlobalState(nameof(HttpContext), http).Build());
    return Assert.IsAssignableFrom<IResponseStream>(result).ReadResultsAsync().GetAsyncEnumerator();
  }

  /// <summary>
  /// The data of the next event, or null when the stream ends.
  /// </summary>
  public static async Task<JsonElement?> NextAsync(IAsyncEnumerator<IOperationResult> events)
    => await events.MoveNextAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(5))
      ? JsonDocument.Parse(events.Current.ToJson(false)).RootElement.GetProperty("data")
      : null;

  /// <summary>
  /// Opens a graphql-transport-ws socket and sends connection_init with payload: gives the type of
  /// the reply, or "closed" when the connection is refused.
  /// </summary>
  public async Task<string> ConnectAsync(object payload)
  {
    var client = _app.GetTestServer().CreateWebSocketClient();
    client.SubProtocols.Add("graphql-transport-ws");
    using var socket = await client.ConnectAsync(new Uri("ws://localhost/terminal_connect/v3"), default);
    await socket.SendAsync(JsonSerializer.SerializeToUtf8Bytes(new { type = "connection_init", payload }), WebSocketMessageType.Text, true, default);
    var buffer = new byte[4096];
    var received = await socket.ReceiveAsync(buffer, default).WaitAsync(TimeSpan.FromSeconds(5));
    return received.MessageType == WebSocketMessageType.Close
      ? "closed"
      : JsonDocument.Parse(buffer.AsMemory(0, received.Count)).RootElement.GetProperty("type").GetString()!;
  }

  public ValueTask DisposeAsync() => _app.DisposeAsync();

  private ExampleServer(WebApplication app, List<(string, Dictionary<string, object?>)> requests)
  {
    _app = app;
    _requests = requests;
  }

  private sealed class Recorder(IServiceRequester inner, List<(string, Dictionary<string, object?>)> requests) : IServiceRequester
  {
    public int Request(string name, (string, object?)[]? parameters, Action<ServiceResponse> callback, int? timeoutInMS = null, int startupTimeoutMillis = 0)
    {
      lock (requests)
        requests.Add((name, (parameters ?? []).ToDictionary(p => p.Item1, p => p.Item2)));
      return inner.Request(name, parameters, callback, timeoutInMS, startupTimeoutMillis);
    }

    public ITopicEventSender GetTopicEventSender() => inner.GetTopicEventSender();
  }

  private readonly WebApplication _app;
  private readonly List<(string Name, Dictionary<string, object?> Parameters)> _requests;
}
