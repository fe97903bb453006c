using System.Text.Json;
using Xunit;

namespace Talrotro.Terminal.TCGraphQLService.Tests;

public class MutationTests
{
  private const string Result = "... on Result { succeeded details } ... on Error { category message }";
  private const string Session = "... on SessionResult { sessionId manifest { mnemonic } } ... on Error { category message }";

  [Fact]
  public async Task RunFunction_RunsAndAnErrorReplyBecomesTheErrorMember()
  {
    await using var server = await ExampleServer.StartAsync();
    var ok = await server.DataAsync($$"""mutation { runFunction(mnemonic: "DES", panel: 2, securities: ["ACME"]) { {{Result}} } }""");
    Assert.True(ok.GetProperty("runFunction").GetProperty("succeeded").GetBoolean());
    Assert.Equal(2, server.Sent("runFunction", "panel"));

    var bad = await server.DataAsync($$"""mutation { runFunction(mnemonic: "NOPE") { {{Result}} } }""");
    Assert.Equal("""{"category":"NOT_FOUND","message":"Requester Error: Unknown function NOPE."}""", bad.GetProperty("runFunction").GetRawText());
  }

  [Fact]
  public async Task InPanel_MapsThePanelAndTakesSecurity2OnlyAfterSecurity1()
  {
    await using var server = await ExampleServer.StartAsync();
    var data = await server.DataAsync($$"""
      mutation {
        runFunctionInPanel(input: {mnemonic: "GP", panel: ZERO, security1: "ACME", security2: "GLOBEX"}) { {{Result}} }
        openFunctionInPanel(input: {mnemonic: "DES", panel: THREE, security1: " ", security2: "GLOBEX"}) { {{Session}} }
      }
      """);

    Assert.True(data.GetProperty("runFunctionInPanel").GetProperty("succeeded").GetBoolean());
    Assert.Equal("DES", data.GetProperty("openFunctionInPanel").GetProperty("manifest").GetProperty("mnemonic").GetString());
    Assert.Equal(0, server.Sent("runFunction", "panel"));
    Assert.Equal(["ACME", "GLOBEX"], (List<string>)server.Sent("runFunction", "securities")!);
    Assert.Equal(3, server.Sent("startAutomation", "panel"));
    Assert.Empty((List<string>)server.Sent("startAutomation", "securities")!);
  }

  [Fact]
  public async Task InTab_SendsTheTabName()
  {
    await using var server = await ExampleServer.StartAsync();
    var data = await server.DataAsync($$"""
      mutation {
        runFunctionInTab(input: {mnemonic: "GP", tabName: "Main"}) { {{Result}} }
        openFunctionInTab(input: {mnemonic: "GP", tabName: "Side"}) { {{Session}} }
      }
      """);

    Assert.True(data.GetProperty("runFunctionInTab").GetProperty("succeeded").GetBoolean());
    Assert.Equal("GP", data.GetProperty("openFunctionInTab").GetProperty("manifest").GetProperty("mnemonic").GetString());
    Assert.Equal("Main", server.Sent("runFunction", "tabName"));
    Assert.Equal("Side", server.Sent("startAutomation", "tabName"));
  }

  [Fact]
  public async Task InTab_RefusesABlankTabNameBeforeAnyRequest()
  {
    await using var server = await ExampleServer.StartAsync();
    var data = await server.DataAsync($$"""
      mutation {
        runFunctionInTab(input: {mnemonic: "GP", tabName: " "}) { {{Result}} }
        openFunctionInTab(input: {mnemonic: "GP", tabName: ""}) { {{Session}} }
      }
      """);

    Assert.Equal("""{"category":"INVALID_ARGUMENT","message":"Invalid tab name."}""", data.GetProperty("runFunctionInTab").GetRawText());
    Assert.Equal("""{"category":"INVALID_ARGUMENT","message":"Invalid tab name."}""", data.GetProperty("openFunctionInTab").GetRawText());
    Assert.False(server.WasSent("runFunction") || server.WasSent("startAutomation"));
  }

  [Fact]
  public async Task AutomationSession_OpensTakesInputsAndCloses()
  {
    await using var server = await ExampleServer.StartAsync();
    var session = (await server.DataAsync($$"""mutation { openFunction(mnemonic: "des") { {{Session}} } }""")).GetProperty("openFunction");
    var id = session.GetProperty("sessionId").GetString();
    Assert.Equal("DES", session.GetProperty("manifest").GetProperty("mnemonic").GetString());

    var outputs = (await server.DataAsync($$"""
      mutation { automateFunction(sessionId: "{{id}}", inputs: [
        {action: SET_VALUE, target: "security", value: "ACME Equity"}, {action: GET_VALUE, target: "security"}, {action: CLICK, target: "nope"}]) {
        ... on AutomationOutputs { outputs { target action result { succeeded details } } } } }
      """)).GetProperty("automateFunction").GetProperty("outputs");
    Assert.Equal("""{"succeeded":true,"details":"ACME Equity"}""", outputs[1].GetProperty("result").GetRawText());
    Assert.Equal("""{"succeeded":false,"details":"NOT_FOUND - Unknown target nope."}""", outputs[2].GetProperty("result").GetRawText());

    var closed = await server.DataAsync($$"""mutation { closeFunction(sessionId: "{{id}}") { {{Result}} } again: automateFunction(sessionId: "{{id}}", inputs: []) { ... on Error { category } } }""");
    Assert.True(closed.GetProperty("closeFunction").GetProperty("succeeded").GetBoolean());
    Assert.Equal("NOT_FOUND", closed.GetProperty("again").GetProperty("category").GetString());
  }

  [Fact]
  public async Task OpenInLaunchpad_OpensAComponentThatBothListsShow()
  {
    await using var server = await ExampleServer.StartAsync();
    var id = (await server.DataAsync("""mutation { openInLaunchpad(input: {url: "http://app.local/a", name: "A", title: "App A"}) { ... on Component { id } } }"""))
      .GetProperty("openInLaunchpad").GetProperty("id").GetString();
    var lists = await server.DataAsync("{ components { ... on Components { items { id title } } } launchpadComponents { ... on LaunchpadComponentList { items { id title } } } }");

    Assert.Equal($$"""[{"id":"{{id}}","title":"App A"}]""", lists.GetProperty("components").GetProperty("items").GetRawText());
    Assert.Equal($$"""[{"id":"{{id}}","title":"App A"}]""", lists.GetProperty("launchpadComponents").GetProperty("items").GetRawText());
  }

  [Fact]
  public async Task CreateLaunchpadComponent_SendsItsInputUnderTheLauncherNames()
  {
    await using var server = await ExampleServer.StartAsync();
    var data = await server.DataAsync("""
      mutation { createLaunchpadComponent(input: {url: "http://app.local/b", name: "B", forceForeground: true, persistent: false,
        hotspot1: {value: "ACME", group: "Amber"}, layout: {position: {x: 1, y: 2}, relativePosition: {relativeTo: "c1", sourcePoint: TOP_LEFT}}}) {
        ... on Component { name } } }
      """);

    Assert.Equal("B", data.GetProperty("createLaunchpadComponent").GetProperty("name").GetString());
    var input = (OpenInLaunchpadInput)server.Sent("openInLaunchpad", "input")!;
    Assert.Equal((true, false, "Amber", 1, 2, RelativePoint.TOP_LEFT),
      (input.ForcePresent, input.Persistable, input.Hotspot1.Group, input.Layout.Position.Xpos, input.Layout.Position.Ypos, input.Layout.RelativePosition.SelfPoint));
  }

  [Fact]
  public async Task UpdateComponent_ChangesItOrGivesNotFound()
  {
    await using var server = await ExampleServer.StartAsync();
    var id = (await server.DataAsync("""mutation { openInLaunchpad(input: {url: "u", title: "A"}) { ... on Component { id } } }""")).GetProperty("openInLaunchpad").GetProperty("id").GetString();
    var data = await server.DataAsync($$"""mutation { updateComponent(compId: "{{id}}", input: {title: "A2"}) { {{Result}} } bad: updateComponent(compId: "x", input: {title: "B"}) { {{Result}} } }""");

    Assert.True(data.GetProperty("updateComponent").GetProperty("succeeded").GetBoolean());
    Assert.Equal("NOT_FOUND", data.GetProperty("bad").GetProperty("category").GetString());
    Assert.Contains("\"A2\"", (await server.DataAsync("{ components { ... on Components { items { title } } } }")).GetRawText());
  }

  [Fact]
  public async Task UpdateLaunchpadComponent_ChangesTheComponentNamed()
  {
    await using var server = await ExampleServer.StartAsync();
    var id = (await server.DataAsync("""mutation { openInLaunchpad(input: {url: "u", tag: "t1"}) { ... on Component { id } } }""")).GetProperty("openInLaunchpad").GetProperty("id").GetString();
    var data = await server.DataAsync($$"""mutation { updateLaunchpadComponent(input: {componentId: "{{id}}", tag: "t2"}) { {{Result}} } }""");

    Assert.True(data.GetProperty("updateLaunchpadComponent").GetProperty("succeeded").GetBoolean());
    Assert.Equal(id, server.Sent("updateComponent", "compId"));
    Assert.Contains("\"t2\"", (await server.DataAsync("{ launchpadComponents { ... on LaunchpadComponentList { items { tag } } } }")).GetRawText());
  }

  [Fact]
  public async Task SetGroupValue_SetsMatchingGroupsAndReportsOnesWithoutTheType()
  {
    await using var server = await ExampleServer.StartAsync();
    var results = (await server.DataAsync("""
      mutation { setGroupValue(filter: {name: ["Amber", "Rates"]}, value: "EUR 6M", type: "curve") {
        ... on GroupResults { results { group { name value } result { succeeded details } } } } }
      """)).GetProperty("setGroupValue").GetProperty("results");

    Assert.Equal("""{"succeeded":false,"details":"Group Amber has no curve value."}""", results[0].GetProperty("result").GetRawText());
    Assert.Equal("""{"group":{"name":"Rates","value":"EUR 6M"},"result":{"succeeded":true,"details":null}}""", results[1].GetRawText());
    Assert.Contains("EUR 6M", (await server.DataAsync("""{ groups(filter: {id: [3]}) { ... on Groups { items { value } } } }""")).GetRawText());
  }
}
