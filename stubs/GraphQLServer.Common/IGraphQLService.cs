// Stands in for the GraphQL server's common library (Talrotro.Terminal.GraphQLServer.Common): the
// contracts between the GraphQL server and a plug-in service that it loads.
using HotChocolate.Execution.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Talrotro.Terminal.GraphQLServer.Common;

/// <summary>
/// A plug-in of the GraphQL server: the server adds its services, lets it configure the schema,
/// and serves that schema at each of its routes.
/// </summary>
public interface IGraphQLService
{
  void ConfigureServices(IServiceCollection services);
  void ConfigureSchema(IRequestExecutorBuilder builder);
  IServiceInfo GetServiceInfo();
}

public interface IServiceInfo
{
  string Id { get; }
  string Name { get; }
  /// <summary>
  /// The paths the service is served at; an empty path is the catch-all.
  /// </summary>
  List<string> Routes { get; }
}

public interface ITCServerInfo
{
  double ApiVersion { get; }
  DateTime StartTime { get; }
  double ServerUptime { get; }
  string ServerVersion { get; }
}

/// <summary>
/// One reply from the Terminal: the id of the request it answers and its JSON text. A request can
/// have many replies (a subscription's acknowledgement, then its events).
/// </summary>
public record ServiceResponse(int RequestId, string Json);
