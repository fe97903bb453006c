/*
 * Binds shared subscription helpers to two fixed HttpContext item keys. One key holds the
 * credential parsed at websocket connect. The other holds the unsubscribe callback that the close
 * interceptor looks up.
 */
using Talrotro.Terminal.GraphQLServer.Common;

using HotChocolate.Resolvers;
using HotChocolate.Subscriptions;

using Microsoft.AspNetCore.Http;

namespace Talrotro.Terminal.TCGraphQLService;

public static class SubscriptionUtils
{
  private const string Tcv3SubscriptionApiKey = "TCV3_SUBSCRIPTION_API_KEY";
  /// <summary>
  /// Internal so that SubscriptionAuthMiddleware.OnCloseAsync can read the callback under the same
  /// key.
  /// </summary>
  internal static readonly string Tcv3SubscriptionId = "TCV3_SUBSCRIPTION_ID";

  public static void RegisterUnsubscribe(IResolverContext context, Func<Task> func)
  {
    Utils.RegisterUnsubscribe(context, func, Tcv3SubscriptionId);
  }

  public static void UnregisterUnsubscribe(IResolverContext context)
  {
    Utils.UnregisterUnsubscribe(context, Tcv3SubscriptionId);
  }

  public static string? GetSubscriptionAuth(IResolverContext context)
  {
    return Utils.GetSubscriptionAuth(context, Tcv3SubscriptionApiKey);
  }

  public static void SetSubscriptionAuth(HttpContext context, string auth)
  {
    // Stores the parsed bearer value, and GetSubscriptionAuth reads it back under the same key.
    context.Items[Tcv3SubscriptionApiKey] = Utils.ParseBearerString(auth);
  }
}
