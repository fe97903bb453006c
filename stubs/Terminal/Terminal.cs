// Stands in for the Terminal that answers the GraphQL plug-in's requests behind the GraphQL
// server's IServiceRequester. It works from in-memory state and terminal-data.json (groups, the
// automation catalogue and manifests): components opened are listed and updated, group values set
// are read back, automation sessions open, take inputs and close, and subscriptions get their
// events on the request that made them. Replies go out in order on one connection loop.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Channels;
using Talrotro.Terminal.GraphQLServer.Common.Services;

namespace TerminalStandIn;

public sealed class Terminal : IHealthStatusProvider
{
  public Terminal(string dataFile)
  {
    var data = JsonNode.Parse(File.ReadAllText(dataFile))!;
    _groups = data["groups"]!.AsArray();
    _catalog = data["catalog"]!.AsObject();
    _manifests = data["manifests"]!.AsObject();
    _ = Task.Run(async () =>
    {
      // A callback's failure is its own and does not stop the loop.
      await foreach (var send in _replies.Reader.ReadAllAsync())
        try { send(); } catch { }
    });
  }

  /// <summary>
  /// Healthy while it runs (see Stop and Start).
  /// </summary>
  public bool IsHealthy => _running;

  /// <summary>
  /// Takes one request, its parameters as a JSON object; reply gets each JSON reply to it. A
  /// stopped Terminal is waited for up to startupTimeoutMillis.
  /// </summary>
  public async Task ReceiveAsync(string name, string parameters, Action<string> reply, int startupTimeoutMillis)
  {
    void Send(JsonObject json)
    {
      var text = json.ToJsonString();
      _replies.Writer.TryWrite(() => reply(text));
    }

    if (!_running)
      await Task.WhenAny(_started.Task, Task.Delay(startupTimeoutMillis));
    lock (_sync)
    {
      try
      {
        Send(_running ? Handle(name, JsonNode.Parse(parameters)!.AsObject(), Send) : throw new TerminalError("NOT_AVAILABLE", "The Terminal is not running."));
      }
      catch (Exception ex)
      {
        Send(Error(ex is TerminalError t ? t.Code : "INVALID_ARGUMENT", ex.Message));
      }
    }
  }

  /// <summary>
  /// Stops answering; open subscriptions are closed with an error reply.
  /// </summary>
  public void Stop()
  {
    lock (_sync)
    {
      _running = false;
      _started = new(TaskCreationOptions.RunContinuationsAsynchronously);
      foreach (var sub in _subscriptions.Values)
        sub.Send(Error("NOT_AVAILABLE", "Request Closed."));
      _subscriptions.Clear();
    }
  }

  public void Start()
  {
    lock (_sync)
    {
      _running = true;
      _started.TrySetResult();
    }
  }

  private JsonObject Handle(string name, JsonObject p, Action<JsonObject> send) => name switch
  {
    "info" => new() { ["info"] = new JsonObject { ["requests"] = ++_infoRequests } },
    "getOAuthTokens" => new() { ["oauthTokens"] = new JsonObject { ["accessToken"] = SignInTokens.AccessToken() } },
    "getIdToken" => new() { ["idToken"] = new JsonObject { ["token"] = SignInTokens.IdToken((string?)p["origin"]) } },
    "runFunction" => new() { ["result"] = Mnemonic(p) is not null }, // an unknown function throws
    "startAutomation" => StartAutomation(p),
    "stopAutomation" => StopAutomation(p),
    "runAutomation" => RunAutomation(p),
    "fetchAutomationCatalog" => new() { ["catalog"] = _catalog.ToJsonString() },
    "fetchAutomationManifest" => new() { ["manifest"] = Manifest(p).ToJsonString() },
    "subscribeAutomationEvents" => Subscribe("automation", p, send),
    "subscribeMessages" => Subscribe("message", p, send),
    "subscribeComponentEvents" => Subscribe("component", p, send),
    "subscribeGroupEvents" => Subscribe("group", p, send),
    "unsubscribeAutomationEvents" => Unsubscribe("automation", p, "event"),
    "unsubscribeMessages" => Unsubscribe("message", p, "message"),
    "unsubscribeComponentEvents" => Unsubscribe("component", p, "event"),
    "unsubscribeGroupEvents" => Unsubscribe("group", p, "event"),
    "publishMessage" => PublishMessage(p),
    "openInLaunchpad" => OpenInLaunchpad(p),
    "queryComponents" => new() { ["components"] = new JsonArray([.. _components.Values.Select(c => c.DeepClone())]) },
    "updateComponent" => UpdateComponent(p),
    "queryGroups" => new() { ["groups"] = new JsonArray([.. Groups(p["filter"]).Select(g => g.DeepClone())]) },
    "setGroupValue" => SetGroupValue(p),
    _ => throw new TerminalError("NOT_FOUND", $"Unknown request {name}."),
  };

  private string Mnemonic(JsonObject p)
  {
    var mnemonic = ((string?)p["mnemonic"] ?? "").ToLowerInvariant();
    return _catalog.ContainsKey(mnemonic) ? mnemonic : throw new TerminalError("NOT_FOUND", $"Unknown function {p["mnemonic"]}.");
  }

  private JsonObject Manifest(JsonObject p)
  {
    var manifest = _manifests[Mnemonic(p)]?.AsObject();
    var version = (string?)p["version"];
    return manifest is not null && (version is null || version == (string?)manifest["version"])
      ? manifest
      : throw new TerminalError("NOT_FOUND", $"No automation manifest for {p["mnemonic"]} {version}".TrimEnd() + ".");
  }

  private JsonObject StartAutomation(JsonObject p)
  {
    var manifest = Manifest(p);
    var sessionId = $"session-{++_lastId}";
    _sessions[sessionId] = new Session(manifest, []);
    return new() { ["sessionId"] = sessionId, ["manifest"] = manifest.ToJsonString() };
  }

  private JsonObject StopAutomation(JsonObject p)
  {
    var sessionId = (string)p["sessionId"]!;
    GetSession(p);
    _sessions.Remove(sessionId);
    foreach (var (subId, sub) in _subscriptions.Where(s => (string?)s.Value.Params["sessionId"] == sessionId).ToList())
    {
      _subscriptions.Remove(subId);
      sub.Send(new() { ["event"] = null });
    }
    return new() { ["closed"] = true };
  }

  /// <summary>
  /// Each input gets one output: SET_VALUE stores the target's value (and sends TARGET_CHANGED),
  /// GET_VALUE reads it back; an unknown target, or an action the manifest doesn't offer there,
  /// gives that output an error.
  /// </summary>
  private JsonObject RunAutomation(JsonObject p)
  {
    var sessionId = (string)p["sessionId"]!;
    var session = GetSession(p);
    var outputs = new JsonArray();
    foreach (var input in p["automation"]?["inputs"]?.AsArray() ?? [])
    {
      var action = (string?)input?["action"];
      var target = (string?)input?["target"];
      var output = new JsonObject { ["action"] = action, ["target"] = target };
      var targetNode = target is null ? null : session.Manifest["targets"]?[target];
      var actions = target is null
        ? session.Manifest["actions"]?.AsArray().Select(a => (string?)a?["action"])
        : targetNode?["actions"]?.AsArray().Select(a => (string?)a);
      if (target is not null && targetNode is null)
        output["error"] = ErrorBody("NOT_FOUND", $"Unknown target {target}.");
      else if (actions?.Contains(action) != true)
        output["error"] = ErrorBody("INVALID_ARGUMENT", $"{action} is not an action of {target ?? "the function"}.");
      else if (action == "SET_VALUE")
      {
        var value = (string?)input!["value"];
        session.Values[target!] = value;
        var change = new JsonObject { ["type"] = "TARGET_CHANGED", ["target"] = target, ["data"] = value };
        Notify("automation", f => (string?)f["sessionId"] == sessionId
          && Allows(f["filter"]?["event"], "TARGET_CHANGED", "ANY")
          && Allows(f["filter"]?["target"]?["name"], target!)
          && Allows(f["filter"]?["target"]?["type"], (string?)targetNode!["type"]), change);
      }
      else if (action == "GET_VALUE")
        output["result"] = session.Values.GetValueOrDefault(target!) ?? "";
      outputs.Add(output);
    }
    return new() { ["outputs"] = outputs };
  }

  private JsonObject Subscribe(string kind, JsonObject p, Action<JsonObject> send)
  {
    if (kind == "automation")
      GetSession(p);
    var subId = ++_lastId;
    _subscriptions[subId] = new Subscription(kind, p, send);
    return new() { ["subscriptionId"] = subId };
  }

  /// <summary>
  /// Ends the subscription with a null event (or message), the reply that closes its stream.
  /// </summary>
  private JsonObject Unsubscribe(string kind, JsonObject p, string endName)
  {
    var subId = (int?)p["subId"] ?? 0;
    var found = _subscriptions.TryGetValue(subId, out var sub) && sub.Kind == kind;
    if (found)
    {
      _subscriptions.Remove(subId);
      sub!.Send(new() { [endName] = null });
    }
    return new() { ["result"] = found };
  }

  /// <summary>
  /// A subscriber gets the message once, on the first published topic it listens to, when its
  /// sender list (if any) names the sender and its content pattern (a regular expression) matches.
  /// </summary>
  private JsonObject PublishMessage(JsonObject p)
  {
    var topics = p["topic"]?.AsArray().Select(t => (string?)t).ToList() ?? [];
    var sender = (string?)p["sender"];
    var content = (string?)p["content"] ?? "";
    foreach (var sub in _subscriptions.Values.Where(s => s.Kind == "message"))
    {
      var topic = topics.FirstOrDefault(t => sub.Params["topic"]?.AsArray().Any(s => (string?)s == t) == true);
      var filter = sub.Params["filter"];
      if (topic is not null && Allows(filter?["sender"], sender ?? "") && Matches((string?)filter?["contentPattern"], content))
        sub.Send(new() { ["message"] = new JsonObject { ["topic"] = topic, ["sender"] = sender, ["content"] = content } });
    }
    return new() { ["result"] = true };
  }

  private JsonObject OpenInLaunchpad(JsonObject p)
  {
    var component = p["input"]!.DeepClone().AsObject();
    component["compId"] = $"comp-{++_lastId}";
    _components[(string)component["compId"]!] = component;
    return new() { ["component"] = component.DeepClone() };
  }

  /// <summary>
  /// Each field given that changes the component sends its change event, the new value as data.
  /// </summary>
  private JsonObject UpdateComponent(JsonObject p)
  {
    var compId = (string?)p["compId"] ?? "";
    if (!_components.TryGetValue(compId, out var component))
      throw new TerminalError("NOT_FOUND", $"Unknown component {compId}.");
    foreach (var (field, type) in ComponentFields)
    {
      var value = p["input"]?[field];
      if (value is null || JsonNode.DeepEquals(value, component[field]))
        continue;
      component[field] = value.DeepClone();
      var change = new JsonObject { ["type"] = type, ["compId"] = compId, ["data"] = value is JsonObject ? value.ToJsonString() : (string?)value };
      Notify("component", f => Allows(f["filter"]?["compId"], compId) && Allows(f["filter"]?["event"], type, "ANY"), change);
    }
    return new() { ["result"] = true };
  }

  /// <summary>
  /// Every criterion of the filter that is given must match: ids, names, a name pattern (a regular
  /// expression) and data types; a null or empty one matches all.
  /// </summary>
  private IEnumerable<JsonNode> Groups(JsonNode? filter)
    => _groups.OfType<JsonNode>().Where(g =>
      Allows(filter?["id"], g["groupId"]!.ToString())
      && Allows(filter?["name"], (string)g["groupName"]!)
      && Matches((string?)filter?["namePattern"], (string)g["groupName"]!)
      && Allows(filter?["type"], [.. g["dataTypes"]!.AsArray().Select(t => t!.ToString())]));

  /// <summary>
  /// A group without a value of the type is not changed; its result says why.
  /// </summary>
  private JsonObject SetGroupValue(JsonObject p)
  {
    var value = (string?)p["value"] ?? "";
    var type = (string?)p["type"] ?? "security";
    var results = new JsonArray();
    foreach (var group in Groups(p["filter"]).ToList())
    {
      var hasType = group["dataTypes"]!.AsArray().Any(t => t!.ToString() == type);
      if (hasType && (string?)group["values"]![type] != value)
      {
        group["values"]![type] = value;
        var change = new JsonObject { ["type"] = "VALUE_CHANGED", ["group"] = group.DeepClone(), ["data"] = value };
        Notify("group", f => Allows(f["filter"]?["event"], "VALUE_CHANGED", "ANY") && Groups(f["filter"]?["group"]).Contains(group), change);
      }
      var reason = $"Group {group["groupName"]} has no {type} value.";
      results.Add(hasType
        ? new JsonObject { ["group"] = group.DeepClone(), ["succeeded"] = true }
        : new JsonObject { ["group"] = group.DeepClone(), ["succeeded"] = false, ["error"] = ErrorBody("INVALID_ARGUMENT", reason) });
    }
    return new() { ["results"] = results };
  }

  private void Notify(string kind, Func<JsonObject, bool> wants, JsonObject change)
  {
    foreach (var sub in _subscriptions.Values.Where(s => s.Kind == kind && wants(s.Params)))
      sub.Send(new() { ["event"] = change.DeepClone() });
  }

  private Session GetSession(JsonObject p)
    => _sessions.TryGetValue((string?)p["sessionId"] ?? "", out var session) ? session : throw new TerminalError("NOT_FOUND", $"Unknown session {p["sessionId"]}.");

  /// <summary>
  /// A null or empty list allows everything; otherwise it must hold one of the values.
  /// </summary>
  private static bool Allows(JsonNode? list, params string?[] values)
    => list is not JsonArray array || array.Count == 0 || array.Any(item => values.Contains(item?.ToString()));

  private static bool Matches(string? pattern, string text)
    => string.IsNullOrEmpty(pattern) || Regex.IsMatch(text, pattern, RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1));

  private static JsonObject ErrorBody(string code, string message) => new() { ["code"] = code, ["message"] = message };
  private static JsonObject Error(string code, string message) => new() { ["error"] = ErrorBody(code, message) };

  private static readonly (string, string)[] ComponentFields =
    [("tag", "TAG_CHANGED"), ("title", "TITLE_CHANGED"), ("appData", "APPDATA_CHANGED"), ("hotspot1", "HOTSPOT1_CHANGED"), ("hotspot2", "HOTSPOT2_CHANGED")];

  private sealed record Session(JsonObject Manifest, Dictionary<string, string?> Values);
  private sealed record Subscription(string Kind, JsonObject Params, Action<JsonObject> Send);
  private sealed class TerminalError(string code, string message) : Exception(message)
  {
    public string Code { get; } = code;
  }

  private readonly object _sync = new();
  private readonly Channel<Action> _replies = Channel.CreateUnbounded<Action>(new() { SingleReader = true });
  private readonly JsonArray _groups;
  private readonly JsonObject _catalog;
  private readonly JsonObject _manifests;
  private readonly Dictionary<string, Session> _sessions = [];
  private readonly Dictionary<string, JsonObject> _components = [];
  private readonly Dictionary<int, Subscription> _subscriptions = [];
  private TaskCompletionSource _started = new(TaskCreationOptions.RunContinuationsAsynchronously);
  private volatile bool _running = true;
  private int _lastId;
  private int _infoRequests;
}
