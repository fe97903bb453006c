/*
 * Sets up the GraphQL schema for HotChocolate and describes this service to its host.
 * TCGraphQLService registers the query, mutation and subscription root types, in-memory
 * subscriptions and the socket interceptor. It adds a terminal events extension only when lock
 * sync is on, and replaces the naming convention with one built from XML documentation. It also
 * registers a single TCServerInfo that reports version and uptime. TCServiceInfo supplies the
 * service id, name and the routes it answers on.
 */
using System.Text;
using Talrotro.Terminal.GraphQLServer.Common;
using Talrotro.Terminal.GraphQLServer.Common.Services;
using HotChocolate;
using HotChocolate.AspNetCore;
using HotChocolate.Execution.Configuration;
using HotChocolate.Subscriptions;
using HotChocolate.Types;
using HotChocolate.Types.Descriptors;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.ObjectPool;
using Serilog;

namespace Talrotro.Terminal.TCGraphQLService;

/// <summary>
/// Input object types are named as the base convention would name an object type of the same CLR
/// type; every other kind goes to the base unchanged.
/// </summary>
public class NamingConventionNoInputSuffix(IDocumentationProvider documentationProvider) : DefaultNamingConventions(documentationProvider)
{
  public override string GetTypeName(Type type, TypeKind kind)
  {
    if (kind == TypeKind.InputObject)
      return base.GetTypeName(type, TypeKind.Object);

    return base.GetTypeName(type, kind);
  }
}

public class TCGraphQLService : IGraphQLService
{
  /// <summary>
  /// lockSyncEnabled decides whether ConfigureSchema adds the terminal events extension.
  /// disableCatchAllPaths is passed to TCServiceInfo, where it narrows the routes to the canonical
  /// one.
  /// </summary>
  public TCGraphQLService(ILogger logger, bool lockSyncEnabled = false, bool disableCatchAllPaths = false)
  {
    _serviceInfo = new TCServiceInfo(disableCatchAllPaths);
    Logger = logger;
    LockSyncEnabled = lockSyncEnabled;
  }

  public ILogger Logger { get; }
  public bool LockSyncEnabled { get; }

  public void ConfigureSchema(IRequestExecutorBuilder builder)
  {
    // Stays null until the ModifyOptions callback runs. The convention factory below dereferences
    // it with !, so it relies on the options being applied before the naming convention is
    // created.
    IReadOnlySchemaOptions? capturedSchemaOptions = default;

    builder
      .AddQueryType<QueryObjectType>()
      .AddMutationType<MutationObjectType>()
      .AddSubscriptionType<SubscriptionObjectType>()
      .AddInMemorySubscriptions()      
      .AddSocketSessionInterceptor<SubscriptionAuthMiddleware>();

    if (LockSyncEnabled)
    {
      builder.AddTypeExtension<TerminalEventsSubscriptionTypeExtension>();
    }

    // Capture SchemaOptions so we can get the xml doc filename at CreateConvention.
    builder.ModifyOptions(opt => { capturedSchemaOptions = opt; });
    builder.UseDefaultPipeline();
    // Passing false keeps introspection enabled.
    builder.DisableIntrospection(false);

    // When no StringBuilder pool is registered as an application service, a NoOpStringBuilderPool
    // is used instead.
    builder.AddConvention<INamingConventions>(
      sp => new NamingConventionNoInputSuffix(
        new XmlDocumentationProvider(
          new XmlDocumentationFileResolver(capturedSchemaOptions!.ResolveXmlDocumentationFileName),
          sp.GetApplicationService<ObjectPool<StringBuilder>>() ?? new NoOpStringBuilderPool()
        )
      )
    );
  }

  public void ConfigureServices(IServiceCollection services)
  {
    // One instance is created here, so its start time is fixed when services are configured, and
    // every resolver sees the same uptime base.
    services.AddSingleton<ITCServerInfo>(new TCServerInfo());
  }

  public IServiceInfo GetServiceInfo()
  {
    return _serviceInfo;
  }

  private readonly IServiceInfo _serviceInfo;
}

public class TCServerInfo : ITCServerInfo
{
  public double ApiVersion
  {
    get => 3;
  }

  public DateTime StartTime
  {
    get => _startTime;
  }

  public double ServerUptime
  {
    // Seconds on the local clock since construction; 90 seconds after start this gives 90.0.
    get => (DateTime.Now - _startTime).TotalSeconds;
  }

  /// <summary>
  /// Falls back to an empty string when the entry assembly, its name or its version is unavailable.
  /// </summary>
  public string ServerVersion { get; } = System.Reflection.Assembly.GetEntryAssembly()?.GetName()?.Version?.ToString() ?? "";

  private readonly DateTime _startTime = DateTime.Now;
}

public class TCServiceInfo(bool disableCatchAllPaths = false) : IServiceInfo
{
  public static string AssemblyName => "Talrotro.Terminal.TCGraphQLService";
  public string Id => AssemblyName;
  public string Name => "TerminalConnect";
  public const int DisableCatchAllPathsFtamId = 13675;
  public const string CanonicalRoute = "/terminal_connect/v3";
  /// <summary>
  /// A new list is built on each read. Unless catch-all paths are disabled, the empty route is
  /// served next to the canonical one.
  /// </summary>
  public List<string> Routes => _disableCatchAllPaths ? [CanonicalRoute] : [CanonicalRoute, ""];
  bool _disableCatchAllPaths = disableCatchAllPaths;
}
