using System.Text.Json;
using Xunit;

namespace Talrotro.Terminal.TCGraphQLService.Tests;

public class QueryTests
{
  [Fact]
  public async Task Info_GivesVersionsAndUptimeAndNoStatusWithoutLockSync()
  {
    await using var server = await ExampleServer.StartAsync();
    var info = (await server.DataAsync("{ info { ... on TCInfo { apiVersion serverVersion serverUptime status } } }")).GetProperty("info");

    Assert.Equal(3, info.GetProperty("apiVersion").GetDouble());
    Assert.NotEmpty(info.GetProperty("serverVersion").GetString()!);
    // The server has only just started, so the uptime must be small; the test allows anything from
    // 0 to 600.
    Assert.InRange(info.GetProperty("serverUptime").GetDouble(), 0, 600);
    // Without lockSyncEnabled, status stays null.
    Assert.Equal(JsonValueKind.Null, info.GetProperty("status").ValueKind);
    Assert.True(server.WasSent("info"));
  }

  [Fact]
  public async Task InfoStatus_IsLockedBeforeHealthDecides()
  {
    await using var server = await ExampleServer.StartAsync("--lockSyncEnabled=true");
    async Task<string?> Status() => (await server.DataAsync("{ info { ... on TCInfo { status } } }")).GetProperty("info").GetProperty("status").GetString();

    // Status is read after each change. A running, unlocked Terminal gives AVAILABLE, and stopping
    // it gives NOT_AVAILABLE. Locking it then gives LOCKED even though it is still stopped, so the
    // lock is checked before health.
    Assert.Equal("AVAILABLE", await Status());
    server.Terminal.Stop();
    Assert.Equal("NOT_AVAILABLE", await Status());
    await server.Lock.SetLockedAsync(true);
    Assert.Equal("LOCKED", await Status());
  }

  [Fact]
  public async Task Tokens_AreFetchedWithTheBearerKeyAndRefusedWithoutOne()
  {
    await using var server = await ExampleServer.StartAsync();
    const string query = "{ obdetixToken { ... on ObdetixToken { accessToken } ... on Error { category } } idToken { ... on IdToken { token } ... on Error { category } } }";

    var data = await server.DataAsync(query);
    Assert.NotEmpty(data.GetProperty("obdetixToken").GetProperty("accessToken").GetString()!);
    Assert.NotEmpty(data.GetProperty("idToken").GetProperty("token").GetString()!);
    // The key is the Authorization value with the Bearer scheme taken off, and the origin is the
    // header that PostAsync always adds.
    Assert.Equal("key-1", server.Sent("getIdToken", "apiKey"));
    Assert.Equal("http://app.local", server.Sent("getIdToken", "origin"));

    // auth: null leaves the Authorization header off, and both fields come back as their Error
    // member.
    var refused = await server.DataAsync(query, auth: null);
    Assert.Equal("UNAUTHORIZED", refused.GetProperty("obdetixToken").GetProperty("category").GetString());
    Assert.Equal("UNAUTHORIZED", refused.GetProperty("idToken").GetProperty("category").GetString());

    // A scheme with no key after it counts the same as no header.
    var bareScheme = await server.DataAsync(query, auth: "Bearer ");
    Assert.Equal("UNAUTHORIZED", bareScheme.GetProperty("obdetixToken").GetProperty("category").GetString());
  }

  [Fact]
  public async Task Catalog_UppercasesMnemonicsDefaultsTheVersionAndSkipsUnknownStatuses()
  {
    await using var server = await ExampleServer.StartAsync();
    var functions = (await server.DataAsync("{ catalog { ... on AutomationCatalog { functions { mnemonic version status } } } }"))
      .GetProperty("catalog").GetProperty("functions").EnumerateArray();

    // The exact list checks order, upper-cased mnemonics, filled versions and statuses at once, so
    // any extra function in the reply would fail it.
    Assert.Equal(["DES 2.1 ENABLED", "GP 1.0 ENABLED", "NEWS 1.0 DISABLED"],
      functions.Select(f => $"{f.GetProperty("mnemonic")} {f.GetProperty("version")} {f.GetProperty("status")}"));
  }

  [Fact]
  public async Task Manifest_KeepsKnownTargetTypesAndActionsAndDefaultsTheVersion()
  {
    await using var server = await ExampleServer.StartAsync();
    var des = (await server.DataAsync("""{ manifest(mnemonic: "des") { ... on AutomationManifest { mnemonic version status actions { action values } targets { name values } } } }""")).GetProperty("manifest");
    // Both mnemonics are sent in lower case, and the reply for DES comes back upper-cased.
    var gp = (await server.DataAsync("""{ manifest(mnemonic: "gp") { ... on AutomationManifest { version targets { name type actions } } } }""")).GetProperty("manifest");

    Assert.Equal("DES", des.GetProperty("mnemonic").GetString());
    Assert.Equal("2.1", des.GetProperty("version").GetString());
    Assert.Equal("""[{"action":"GO_KEY","values":null},{"action":"NUMBER_GO","values":["1","2","3"]}]""", des.GetProperty("actions").GetRawText());
    Assert.Equal("""[{"name":"security","values":null},{"name":"page","values":["Overview","Profile"]}]""", des.GetProperty("targets").GetRawText());
    // The GP manifest gives version "1", the value that the test's name calls the default.
    Assert.Equal("1", gp.GetProperty("version").GetString());
    // The chart target comes back with a null type but keeps its CLICK action.
    Assert.Equal("""[{"name":"period","type":"CHOICE_ENTRY","actions":["SET_VALUE","GET_VALUE"]},{"name":"chart","type":null,"actions":["CLICK"]}]""", gp.GetProperty("targets").GetRawText());
  }

  [Fact]
  public async Task Groups_ComeWithTheirFirstDataTypeAndFiltered()
  {
    await using var server = await ExampleServer.StartAsync();
    // Groups splices the filter text in after the field name, so an empty string asks for every
    // group.
    async Task<string> Groups(string filter) => (await server.DataAsync($"{{ groups{filter} {{ ... on Groups {{ items {{ id name type value }} }} }} }}")).GetProperty("groups").GetProperty("items").GetRawText();

    Assert.Equal("""[{"id":3,"name":"Rates","type":"curve","value":"USD 3M"}]""", await Groups("""(filter: {type: ["curve"]})"""));
    // Of ids 1 and 2, only Blue comes back, so the pattern "^b" matches "Blue" whatever the case.
    Assert.Equal("""[{"id":2,"name":"Blue","type":"security","value":"GLOBEX Equity"}]""", await Groups("""(filter: {namePattern: "^b", id: [1, 2]})"""));
    // With no filter, all three groups come back.
    Assert.Equal(3, JsonDocument.Parse(await Groups("")).RootElement.GetArrayLength());
  }
}
