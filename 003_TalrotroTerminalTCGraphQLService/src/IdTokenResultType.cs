/*
 * Defines the IdTokenResult GraphQL union: an ID token request resolves to either an IdToken
 * object or an Error object, told apart by __typename.
 */
using Talrotro.Terminal.GraphQLServer.Common;

namespace Talrotro.Terminal.TCGraphQLService;

public class IdTokenResultType : UnionType
{
    protected override void Configure(IUnionTypeDescriptor descriptor)
    {
        descriptor.Name("IdTokenResult");
        descriptor.Description("The result of an ID token request, containing either an IdToken or an Error.");
        descriptor.Type<IdTokenType>();
        descriptor.Type<ErrorType>();
    }
}
