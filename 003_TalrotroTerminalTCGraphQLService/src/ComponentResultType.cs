/*
 * Defines the ComponentResult GraphQL union: a component operation resolves to either a Component
 * object or an Error object, distinguished by __typename.
 */
using Talrotro.Terminal.GraphQLServer.Common;

namespace Talrotro.Terminal.TCGraphQLService;

public class ComponentResultType : UnionType
{
    protected override void Configure(IUnionTypeDescriptor descriptor)
    {
        descriptor.Name("ComponentResult");
        descriptor.Description("The result of a component operation, containing either a Component or an Error.");
        descriptor.Type<ComponentType>();
        descriptor.Type<ErrorType>();
    }
}
