/*
 * Defines the GraphQL query root: an empty Query CLR type, plus a QueryObjectType that registers
 * the read fields. Most fields pass the resolver context straight to static resolver methods. The
 * info field is resolved inline. It first sends a usage-tracking request whose failure is only
 * logged. It then reads version and uptime from the ITCServerInfo service and gets a status from
 * ResolveStatus, which combines the lock-state and health services.
 */
using System.Text.Json;
using System.Threading.Tasks;
using HotChocolate.Resolvers;
using HotChocolate.Types;
using HotChocolate.Utilities;
using Talrotro.Terminal.GraphQLServer.Common.Services;
using Talrotro.Terminal.GraphQLServer.Common;
using Talrotro.Terminal.TCGraphQLService.Resolvers;
using HotChocolate.Execution;
using System;
using Serilog;

namespace Talrotro.Terminal.TCGraphQLService
{
    /// <summary>
    /// Has no members; it only gives ObjectType&lt;Query&gt; a CLR type to bind to, and
    /// QueryObjectType adds every field.
    /// </summary>
    public class Query { }

    public class QueryObjectType : ObjectType<Query>
    {
        protected override void Configure(IObjectTypeDescriptor<Query> descriptor)
        {
            descriptor.Field("obdetixToken")
                .Description("Gets OBDETIX OAuth2 token.")
                .Type<NonNullType<ObdetixTokenResultType>>()
                .Resolve(async (context) => await SingleSignOnResolvers.GetObdetixToken(context));

            descriptor.Field("idToken")
                .Description("Gets a signed OIDC ID token for seamless authentication.")
                .Type<NonNullType<IdTokenResultType>>()
                .Resolve(async (context) => await SingleSignOnResolvers.GetIdToken(context));

            descriptor.Field("info")
                .Description("Gets Terminal Connect information.")
                .Type<NonNullType<TCInfoResultType>>()
                .Resolve(async (context) =>
                {
                    // Awaited before anything else, so the time to resolve info includes this
                    // request; exceptions from the request are caught inside TrackSDKUsage and do
                    // not fail the query.
                    await TrackSDKUsage(context);

                    ITCServerInfo serverInfo = context.Service<ITCServerInfo>();

                    // A missing server-info service turns the field into an error instead of a
                    // result with empty version data.
                    if (serverInfo == null)
                    {
                        throw new ServiceException("Service Unavailable");
                    }

                    // Status can be null here, which happens when no enabled lock-state service is
                    // present.
                    return new TCInfo()
                    {
                        ApiVersion = serverInfo.ApiVersion,
                        ServerVersion = serverInfo.ServerVersion,
                        ServerUptime = serverInfo.ServerUptime,
                        Status = ResolveStatus(context)
                    };
                });

            descriptor.Field("catalog")
             .Description("Gets catalog of Talrotro Terminal functions that can be automated.")
             .Type<NonNullType<QueryCatalogResultType>>()
             .Resolve(async (context) => await AutomationResolvers.QueryCatalog(context));

            descriptor.Field("components")
                .Deprecated("Use launchpadComponents instead.")
                .Description("Query all active components for given apikey.")
                .Type<NonNullType<ComponentsResultType>>()
                .Resolve(async (context) => await ComponentResolvers.QueryComponents(context));

            descriptor.Field("launchpadComponents")
                .Description("Query all active Launchpad components for the given API key.")
                .Type<NonNullType<LaunchpadComponentsResponseType>>()
                .Resolve(async (context) => await ComponentResolvers.QueryLaunchpadComponents(context));

            // filter is optional, so QueryGroups must also handle a request that sends no filter.
            descriptor.Field("groups")
                .Description("Query Talrotro Terminal Launchpad groups and optionally filter the results.")
                .Argument("filter", a => a
                    .Type<GroupFilterType>()
                    .Description("Groups filter for filtering the result (optional)."))
                .Type<NonNullType<GroupsResultType>>()
                .Resolve(async (context) => await LaunchpadResolvers.QueryGroups(context));

            // mnemonic is required; version is optional and has no default value.
            descriptor.Field("manifest")
             .Description("Query automation manifest for a Talrotro Terminal function.")
             .Argument("mnemonic", a => a
                 .Type<NonNullType<StringType>>()
                 .Description("Talrotro Terminal function mnemonic."))
             .Argument("version", a => a
                 .Type<StringType>()
                 .Description("Manifest version (optional)."))
             .Type<NonNullType<QueryManifestResultType>>()
             .Resolve(async (context) => await AutomationResolvers.QueryManifest(context));

        }

        /// <summary>
        /// Lock state takes precedence over health. Enabled and locked gives LOCKED even when
        /// unhealthy; enabled, unlocked and IsHealthy false gives NOT_AVAILABLE; enabled and
        /// unlocked with IsHealthy true or no health provider gives AVAILABLE.
        /// </summary>
        internal static TCStatus? ResolveStatus(IResolverContext context)
        {
            var terminalLockStateService = context.Service<ITerminalLockStateService>();
            // The null-conditional access combined with != true covers both a missing service and
            // a disabled one, and returns a null status in either case.
            if (terminalLockStateService?.IsEnabled != true) return null;

            if (terminalLockStateService.IsLocked)
            {
                return TCStatus.LOCKED;
            }

            var statusProvider = context.Service<IHealthStatusProvider>();

            // Comparing to false means a missing provider (null) counts as healthy, so the result
            // is AVAILABLE rather than NOT_AVAILABLE.
            return statusProvider?.IsHealthy == false ? TCStatus.NOT_AVAILABLE : TCStatus.AVAILABLE;
        }

        /// <summary>
        /// Only whether the request throws matters here; any exception is turned into a warning so
        /// the calling info resolver can go on.
        /// </summary>
        private async Task TrackSDKUsage(IResolverContext context)
        {
            var requester = context.Service<IServiceRequester>();
            var logger = context.Service<ILogger>();
            try
            {
                await requester.RequestAsync("info", null, "info", 30000); // ignore the result
            }
            catch
            {
                // The bare catch takes any exception type, so after this warning control returns
                // normally to the info resolver.
                logger.Warning("Cannot track SDK usage — failed to propagate info request to R+");
            }
        }
    }
}
