/*
 * Exposes the shared Error model as a GraphQL object, keeping its ErrorCategory and ErrorMessage
 * fields queryable but marking both deprecated in favour of category and message.
 */
using Talrotro.Terminal.GraphQLServer.Common;

namespace Talrotro.Terminal.TCGraphQLService;

public class ErrorType : ObjectType<Error>
{
    protected override void Configure(IObjectTypeDescriptor<Error> descriptor)
    {
        descriptor.Field(e => e.ErrorCategory).Deprecated("Use category instead.");
        descriptor.Field(e => e.ErrorMessage).Deprecated("Use message instead.");
    }
}
