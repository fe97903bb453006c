/*
 * Defines the OpenFunctionResult GraphQL union: opening a function for automation resolves to
 * either a SessionResult object or an Error object, told apart by __typename.
 */
using Talrotro.Terminal.GraphQLServer.Common;

namespace Talrotro.Terminal.TCGraphQLService;

public class OpenFunctionResultType : UnionType
{
    protected override void Configure(IUnionTypeDescriptor descriptor)
    {
        descriptor.Name("OpenFunctionResult");
        descriptor.Description("The result of opening a function for automation, containing either a SessionResult or an Error.");
        descriptor.Type<SessionResultType>();
        descriptor.Type<ErrorType>();
    }
}
