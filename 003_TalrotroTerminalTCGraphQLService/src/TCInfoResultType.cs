/*
 * Defines the TCInfoResult GraphQL union: a Terminal Connect info query resolves to either a
 * TCInfo object or an Error object.
 */
using Talrotro.Terminal.GraphQLServer.Common;

namespace Talrotro.Terminal.TCGraphQLService;

public class TCInfoResultType : UnionType
{
    protected override void Configure(IUnionTypeDescriptor descriptor)
    {
        descriptor.Name("TCInfoResult");
        descriptor.Description("The result of a Terminal Connect info query, containing either TCInfo or an Error.");
        descriptor.Type<TCInfoType>();
        descriptor.Type<ErrorType>();
    }
}
