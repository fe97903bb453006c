/*
 * Defines the LaunchpadComponentsResponse GraphQL union: a launchpadComponents query resolves to
 * either a LaunchpadComponentList object or an Error object, told apart by __typename.
 */
using Talrotro.Terminal.GraphQLServer.Common;

namespace Talrotro.Terminal.TCGraphQLService;

public class LaunchpadComponentsResponseType : UnionType
{
    protected override void Configure(IUnionTypeDescriptor descriptor)
    {
        descriptor.Name("LaunchpadComponentsResponse");
        descriptor.Description("The result of a launchpadComponents query, containing either a LaunchpadComponentList or an Error.");
        descriptor.Type<LaunchpadComponentListType>();
        descriptor.Type<ErrorType>();
    }
}
