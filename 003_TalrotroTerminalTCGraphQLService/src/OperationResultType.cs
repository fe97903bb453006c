/*
 * Defines the OperationResult GraphQL union of Result and Error; UpdateLaunchpadComponentResponse
 * has the same two members under another name.
 */
using Talrotro.Terminal.GraphQLServer.Common;

namespace Talrotro.Terminal.TCGraphQLService;

public class OperationResultType : UnionType
{
    protected override void Configure(IUnionTypeDescriptor descriptor)
    {
        descriptor.Name("OperationResult");
        descriptor.Description("The result of a general operation, containing either a Result or an Error.");
        descriptor.Type<ResultType>();
        descriptor.Type<ErrorType>();
    }
}
