// Stands in for the GraphQL server's common library (Talrotro.Terminal.GraphQLServer.Common): what
// resolvers read from the HTTP request, and the per-connection values of a subscription.
using HotChocolate.Resolvers;
using Microsoft.AspNetCore.Http;

namespace Talrotro.Terminal.GraphQLServer.Common;

public static class Utils
{
  /// <summary>
  /// The bearer token of the request's Authorization header, or null without one.
  /// </summary>
  public static string? GetAuth(IResolverContext context)
  {
    string? auth = GetHttpContext(context)?.Request.Headers.Authorization;
    return string.IsNullOrEmpty(auth) ? null : ParseBearerString(auth);
  }

  public static string? GetOrigin(IResolverContext context)
  {
    string? origin = GetHttpContext(context)?.Request.Headers.Origin;
    return string.IsNullOrEmpty(origin) ? null : origin;
  }

  /// <summary>
  /// Keeps func under key on the connection's HttpContext, where the socket interceptor finds it
  /// when the connection closes. A later registration replaces it.
  /// </summary>
  public static void RegisterUnsubscribe(IResolverContext context, Func<Task> func, string key)
  {
    if (GetHttpContext(context) is { } http)
      http.Items[key] = func;
  }

  /// <summary>
  /// The unsubscribe functions call this once they ran, which is when their connection closes; by
  /// then the resolver's request is over and its context gone, and the entry goes with the
  /// connection.
  /// </summary>
  public static void UnregisterUnsubscribe(IResolverContext context, string key)
  {
    try
    {
      GetHttpContext(context)?.Items.Remove(key);
    }
    catch (ObjectDisposedException)
    {
    }
  }

  /// <summary>
  /// The key that connection_init stored under key on the connection's HttpContext.
  /// </summary>
  public static string? GetSubscriptionAuth(IResolverContext context, string key)
  {
    return GetHttpContext(context)?.Items[key] as string;
  }

  /// <summary>
  /// "Bearer abc" gives "abc" (the scheme in any case), a bare "Bearer" an empty key; a value
  /// without the scheme is kept whole.
  /// </summary>
  public static string ParseBearerString(string auth)
  {
    const string scheme = "Bearer ";
    auth = auth.Trim() + " ";
    return auth.StartsWith(scheme, StringComparison.OrdinalIgnoreCase) ? auth[scheme.Length..].Trim() : auth.Trim();
  }

  /// <summary>
  /// The ASP.NET Core host hands each request's HttpContext (a WebSocket's is its connection's) on
  /// as global state under this name.
  /// </summary>
  private static HttpContext? GetHttpContext(IResolverContext context)
  {
    return context.GetGlobalStateOrDefault<HttpContext>(nameof(HttpContext));
  }
}
