/*
 * Defines the QueryManifestResult GraphQL union: querying an automation manifest resolves to
 * either an AutomationManifest object or an Error object, told apart by __typename in the
 * response.
 */
using Talrotro.Terminal.GraphQLServer.Common;

namespace Talrotro.Terminal.TCGraphQLService;

public class QueryManifestResultType : UnionType
{
    protected override void Configure(IUnionTypeDescriptor descriptor)
    {
        descriptor.Name("QueryManifestResult");
        descriptor.Description("The result of querying an automation manifest, containing either an AutomationManifest or an Error.");
        descriptor.Type<AutomationManifestType>();
        descriptor.Type<ErrorType>();
    }
}
