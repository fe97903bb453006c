/*
 * Defines the SetGroupValueResult GraphQL union: setting a group value resolves to either a
 * GroupResults object or an Error object, told apart by __typename.
 */
using Talrotro.Terminal.GraphQLServer.Common;

namespace Talrotro.Terminal.TCGraphQLService;

public class SetGroupValueResultType : UnionType
{
    protected override void Configure(IUnionTypeDescriptor descriptor)
    {
        descriptor.Name("SetGroupValueResult");
        descriptor.Description("The result of a set group value operation, containing either GroupResults or an Error.");
        descriptor.Type<GroupResultsType>();
        descriptor.Type<ErrorType>();
    }
}
