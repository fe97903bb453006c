/*
 * Defines the ComponentsResult GraphQL union: a components query resolves to either a Components
 * object or an Error object.
 */
using Talrotro.Terminal.GraphQLServer.Common;

namespace Talrotro.Terminal.TCGraphQLService;

public class ComponentsResultType : UnionType
{
    protected override void Configure(IUnionTypeDescriptor descriptor)
    {
        descriptor.Name("ComponentsResult");
        descriptor.Description("The result of a components query, containing either Components or an Error.");
        descriptor.Type<ComponentsType>();
        descriptor.Type<ErrorType>();
    }
}
