/*
 * Fetches OAuth and ID tokens from the backend for the calling apiKey and origin and wraps the
 * token strings in ObdetixToken and IdToken objects. Both resolvers pass an extra true argument to
 * WithErrorHandling, unlike the other resolvers in these files.
 */
namespace Talrotro.Terminal.TCGraphQLService.Resolvers;

using System.Text.Json;
using HotChocolate.Resolvers;
using Talrotro.Terminal.GraphQLServer.Common;
using Talrotro.Terminal.GraphQLServer.Common.Extensions;
using Talrotro.Terminal.GraphQLServer.Common.Services;

public static class SingleSignOnResolvers
{
    public static async Task<object> GetObdetixToken(
        IResolverContext context)
        => await (Task<object>)ErrorHandlingWrapper.WithErrorHandling(
            context,
            async (serviceRequester) =>
            {
                var data = await serviceRequester.RequestAsync("getOAuthTokens", [
                    ("apiKey", Utils.GetAuth(context)),
                    ("origin", Utils.GetOrigin(context)),
                ]);

                // Reads the 'oauthTokens' part of the reply, and only its accessToken is kept.
                return ToObdetixToken(serviceRequester.ProcessResponse(data, "oauthTokens"));
            },
            true
        );

    public static async Task<object> GetIdToken(
        IResolverContext context)
        => await (Task<object>)ErrorHandlingWrapper.WithErrorHandling(
            context,
            async (serviceRequester) =>
            {
                var data = await serviceRequester.RequestAsync("getIdToken", [
                    ("apiKey", Utils.GetAuth(context)),
                    ("origin", Utils.GetOrigin(context)),
                ]);

                return ToIdToken(serviceRequester.ProcessResponse(data, "idToken"));
            },
            true
        );

    /// <summary>
    /// A missing accessToken, or a missing token in ToIdToken, gives an empty string rather than
    /// null.
    /// </summary>
    private static ObdetixToken ToObdetixToken(JsonElement elem)
        => new ObdetixToken
        {
            AccessToken = elem.GetPropString("accessToken", string.Empty),
        };

    private static IdToken ToIdToken(JsonElement elem)
        => new IdToken
        {
            Token = elem.GetPropString("token", string.Empty),
        };
}
