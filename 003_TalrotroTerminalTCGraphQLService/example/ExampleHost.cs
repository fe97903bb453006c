using HotChocolate.AspNetCore;
using HotChocolate.Subscriptions;
using Serilog;
using Talrotro.Terminal.GraphQLServer.Common.Services;
using Talrotro.Terminal.TCGraphQLService;
using TerminalStandIn;

/// <summary>
/// Does the GraphQL server's part for the plug-in: a Serilog logger, the plug-in's services and
/// schema, the Terminal stand-in behind IServiceRequester with the lock, health and event gate
/// services, WebSockets, and GraphQL at each of the plug-in's routes. The settings (or arguments)
/// lockSyncEnabled and disableCatchAllPaths are handed to the plug-in; configure may change the
/// builder before the app is built.
/// </summary>
public static class ExampleHost
{
  public static WebApplication Build(string[] args, Action<WebApplicationBuilder>? configure = null)
  {
    var builder = WebApplication.CreateBuilder(args);
    var lockSyncEnabled = builder.Configuration.GetValue<bool>("lockSyncEnabled");
    var disableCatchAllPaths = builder.Configuration.GetValue<bool>("disableCatchAllPaths");

    Log.Logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();
    builder.Services.AddSingleton(Log.Logger);

    var service = new TCGraphQLService(Log.Logger, lockSyncEnabled, disableCatchAllPaths);
    service.ConfigureServices(builder.Services);
    service.ConfigureSchema(builder.Services.AddGraphQLServer());

    builder.Services.AddSingleton(new Terminal(Path.Combine(AppContext.BaseDirectory, "terminal-data.json")));
    builder.Services.AddSingleton<IHealthStatusProvider>(sp => sp.GetRequiredService<Terminal>());
    builder.Services.AddSingleton<IServiceRequester>(sp => new TerminalRequester(sp.GetRequiredService<Terminal>(), sp.GetRequiredService<ITopicEventSender>()));
    builder.Services.AddSingleton(sp => new TerminalLock(lockSyncEnabled, sp.GetRequiredService<ITopicEventSender>()));
    builder.Services.AddSingleton<ITerminalLockStateService>(sp => sp.GetRequiredService<TerminalLock>());
    builder.Services.AddSingleton<IEventGateService>(sp => sp.GetRequiredService<TerminalLock>());
    configure?.Invoke(builder);

    var app = builder.Build();
    app.UseWebSockets();
    foreach (var route in service.GetServiceInfo().Routes)
      app.MapGraphQL(route).WithOptions(new GraphQLServerOptions { Tool = { Enable = false } });
    return app;
  }
}
