/*
 * Defines the QueryCatalogResult GraphQL union: querying the automation catalog resolves to either
 * an AutomationCatalog object or an Error object, told apart by __typename.
 */
using Talrotro.Terminal.GraphQLServer.Common;

namespace Talrotro.Terminal.TCGraphQLService;

public class QueryCatalogResultType : UnionType
{
    protected override void Configure(IUnionTypeDescriptor descriptor)
    {
        descriptor.Name("QueryCatalogResult");
        descriptor.Description("The result of querying the automation catalog, containing either an AutomationCatalog or an Error.");
        descriptor.Type<AutomationCatalogType>();
        descriptor.Type<ErrorType>();
    }
}
