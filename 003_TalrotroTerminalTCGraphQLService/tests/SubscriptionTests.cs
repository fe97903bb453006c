using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Talrotro.Terminal.GraphQLServer.Common.Services;
using Xunit;

namespace Talrotro.Terminal.TCGraphQLService.Tests;

public class SubscriptionTests
{
  [Fact]
  public async Task SubscribeGroupEvents_GetsValueChanges()
  {
    await using var server = await ExampleServer.StartAsync();
    var events = await server.SubscribeAsync("""subscription { subscribeGroupEvents(filter: {group: {name: ["Blue"]}}) { type group { name value } data } }""");
    await server.DataAsync("""mutation { setGroupValue(filter: {name: ["Blue"]}, value: "ACME Equity") { __typename } }""");

    Assert.Equal("""{"subscribeGroupEvents":{"type":"VALUE_CHANGED","group":{"name":"Blue","value":"ACME Equity"},"data":"ACME Equity"}}""",
      (await ExampleServer.NextAsync(events))?.GetRawText());
  }

  [Theory]
  [InlineData(true)]
  [InlineData(false)]
  public async Task PublishMessage_ReachesSubscribersOfItsTopic(bool withEventGate)
  {
    await using var server = await ExampleServer.StartAsync(services =>
    {
      if (!withEventGate)
        services.RemoveAll<IEventGateService>();
    });
    var events = await server.SubscribeAsync("""subscription { subscribeMessages(topic: ["news"]) { topic sender content } }""");
    await server.DataAsync("""mutation { other: publishMessage(topic: ["sport"], content: "goal") { __typename } news: publishMessage(topic: ["sport", "news"], sender: "me", content: "hello") { ... on Result { succeeded } } }""");

    Assert.Equal("""{"subscribeMessages":{"topic":"news","sender":"me","content":"hello"}}""", (await ExampleServer.NextAsync(events))?.GetRawText());
  }

  [Theory]
  [InlineData("subscribeComponentEvents", "")]
  [InlineData("launchpadComponentUpdated", "(filter: {eventTypes: [TITLE_CHANGED]})")]
  public async Task ComponentSubscriptions_GetComponentChanges(string field, string arguments)
  {
    await using var server = await ExampleServer.StartAsync();
    var id = (await server.DataAsync("""mutation { openInLaunchpad(input: {url: "u", title: "A"}) { ... on Component { id } } }""")).GetProperty("openInLaunchpad").GetProperty("id").GetString();
    var events = await server.SubscribeAsync($"subscription {{ {field}{arguments} {{ componentId type data }} }}");
    await server.DataAsync($$"""mutation { updateComponent(compId: "{{id}}", input: {title: "A2"}) { __typename } }""");

    Assert.Equal($$$"""{"{{{field}}}":{"componentId":"{{{id}}}","type":"TITLE_CHANGED","data":"A2"}}""", (await ExampleServer.NextAsync(events))?.GetRawText());
  }

  [Fact]
  public async Task SubscribeAutomationEvents_GetsTargetChangesOfTheSession()
  {
    await using var server = await ExampleServer.StartAsync();
    var id = (await server.DataAsync("""mutation { openFunction(mnemonic: "GP") { ... on SessionResult { sessionId } } }""")).GetProperty("openFunction").GetProperty("sessionId").GetString();
    var events = await server.SubscribeAsync($$"""subscription { subscribeAutomationEvents(sessionId: "{{id}}") { event target data } }""");
    await server.DataAsync($$"""mutation { automateFunction(sessionId: "{{id}}", inputs: [{action: SET_VALUE, target: "period", value: "W"}]) { __typename } }""");

    Assert.Equal("""{"subscribeAutomationEvents":{"event":"TARGET_CHANGED","target":"period","data":"W"}}""", (await ExampleServer.NextAsync(events))?.GetRawText());
  }

  [Fact]
  public async Task SubscribeTerminalEvents_NullFilterPassesAllEmptyNoneAndAListItsTypes()
  {
    await using var server = await ExampleServer.StartAsync("--lockSyncEnabled=true");
    var all = await server.SubscribeAsync("subscription { subscribeTerminalEvents { type } }");
    var none = await server.SubscribeAsync("subscription { subscribeTerminalEvents(filter: {type: []}) { type } }");
    var unlocks = await server.SubscribeAsync("subscription { subscribeTerminalEvents(filter: {type: [UNLOCK]}) { type } }");
    await server.Lock.SetLockedAsync(true);
    await server.Lock.SetLockedAsync(false);

    Assert.Equal("LOCK", (await ExampleServer.NextAsync(all))?.GetProperty("subscribeTerminalEvents").GetProperty("type").GetString());
    Assert.Equal("UNLOCK", (await ExampleServer.NextAsync(all))?.GetProperty("subscribeTerminalEvents").GetProperty("type").GetString());
    Assert.Null(await ExampleServer.NextAsync(none));
    Assert.Equal("UNLOCK", (await ExampleServer.NextAsync(unlocks))?.GetProperty("subscribeTerminalEvents").GetProperty("type").GetString());
  }

  [Fact]
  public async Task SubscribeTerminalEvents_IsNotInTheSchemaWithoutLockSync()
  {
    await using var server = await ExampleServer.StartAsync();
    using var response = await server.PostAsync("{ __type(name: \"Subscription\") { fields { name } } }");

    Assert.DoesNotContain("subscribeTerminalEvents", await response.Content.ReadAsStringAsync());
  }
}
