// Stands in for the GraphQL server's common library (Talrotro.Terminal.GraphQLServer.Common): runs
// a resolver's work against the Terminal and turns its failures into the Error member.
using HotChocolate.Resolvers;
using Microsoft.Extensions.DependencyInjection;
using Talrotro.Terminal.GraphQLServer.Common.Services;

namespace Talrotro.Terminal.GraphQLServer.Common;

public static class ErrorHandlingWrapper
{
  /// <summary>
  /// Runs func with the request's IServiceRequester and returns its result, or an Error for any
  /// exception, so failures come back as data and not as GraphQL errors. requireAuth is true for
  /// the token queries: they hand out the user's credentials, so a request that carries no bearer
  /// key gets an UNAUTHORIZED Error and never reaches the Terminal.
  /// </summary>
  public static async Task<object> WithErrorHandling(IResolverContext context, Func<IServiceRequester, Task<object>> func, bool requireAuth = false)
  {
    try
    {
      if (requireAuth && string.IsNullOrEmpty(Utils.GetAuth(context)))
        return new Error(ErrorCategory.UNAUTHORIZED, "An Authorization bearer key is required.");

      return await func(context.Service<IServiceRequester>());
    }
    catch (Exception ex)
    {
      context.Services.GetService<Serilog.ILogger>()?.Warning("{Field} failed: {Message}", context.Selection.Field.Name, ex.Message);
      var category = ex switch
      {
        RequesterException r => r.Category,
        ArgumentException => ErrorCategory.INVALID_ARGUMENT,
        TimeoutException => ErrorCategory.TIMEOUT,
        _ => ErrorCategory.GENERAL_ERROR,
      };
      return new Error(category, ex.Message);
    }
  }
}
