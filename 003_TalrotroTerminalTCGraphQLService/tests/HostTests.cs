/*
 * Starts the example host in process and checks two things that its settings decide: which paths
 * answer a POST, and which WebSocket handshakes get a connection_ack rather than a closed socket.
 */
using System.Net;
using Xunit;

namespace Talrotro.Terminal.TCGraphQLService.Tests;

public class HostTests
{
  [Fact]
  public async Task Routes_ServeTheCanonicalPathAndTheCatchAllUnlessDisabled()
  {
    const string query = "{ info { __typename } }";
    await using (var server = await ExampleServer.StartAsync())
    {
      Assert.Equal(HttpStatusCode.OK, (await server.PostAsync(query)).StatusCode);
      Assert.Equal(HttpStatusCode.OK, (await server.PostAsync(query, "/any/path")).StatusCode);
    }
    await using (var server = await ExampleServer.StartAsync("--disableCatchAllPaths=true"))
    {
      Assert.Equal(HttpStatusCode.OK, (await server.PostAsync(query)).StatusCode);
      // With disableCatchAllPaths set, the canonical path still answers, but any other path gets
      // 404.
      Assert.Equal(HttpStatusCode.NotFound, (await server.PostAsync(query, "/any/path")).StatusCode);
    }
  }

  [Fact]
  public async Task SocketInterceptor_AcceptsAnAuthorizationAndRefusesNoneOrALockedTerminal()
  {
    await using var server = await ExampleServer.StartAsync("--lockSyncEnabled=true");

    Assert.Equal("connection_ack", await server.ConnectAsync(new { Authorization = "Bearer key-1" }));
    Assert.Equal("closed", await server.ConnectAsync(new { }));
    // The lock is taken only after the first two handshakes, so the third refusal comes from the
    // lock and not from the authorization.
    await server.Lock.SetLockedAsync(true);
    Assert.Equal("closed", await server.ConnectAsync(new { Authorization = "Bearer key-1" }));
  }
}
