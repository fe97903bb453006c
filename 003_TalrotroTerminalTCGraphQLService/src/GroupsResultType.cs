/*
 * Defines the GroupsResult GraphQL union: a groups query resolves to either a Groups object or an
 * Error object.
 */
using Talrotro.Terminal.GraphQLServer.Common;

namespace Talrotro.Terminal.TCGraphQLService;

public class GroupsResultType : UnionType
{
    protected override void Configure(IUnionTypeDescriptor descriptor)
    {
        descriptor.Name("GroupsResult");
        descriptor.Description("The result of a groups query, containing either Groups or an Error.");
        descriptor.Type<GroupsType>();
        descriptor.Type<ErrorType>();
    }
}
