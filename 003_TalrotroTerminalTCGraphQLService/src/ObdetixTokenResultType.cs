using Talrotro.Terminal.GraphQLServer.Common;

namespace Talrotro.Terminal.TCGraphQLService;

/// <summary>
/// A union of ObdetixToken and Error. Clients tell them apart with __typename or inline fragments.
/// </summary>
public class ObdetixTokenResultType : UnionType
{
    protected override void Configure(IUnionTypeDescriptor descriptor)
    {
        descriptor.Name("ObdetixTokenResult");
        descriptor.Description("The result of a OBDETIX token request, containing either a ObdetixToken or an Error.");
        descriptor.Type<ObdetixTokenType>();
        descriptor.Type<ErrorType>();
    }
}
