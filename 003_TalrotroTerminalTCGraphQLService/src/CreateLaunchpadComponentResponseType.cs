/*
 * Defines the CreateLaunchpadComponentResponse union of Component and Error; it has the same
 * members as ComponentResult but is a separate schema type under its own name.
 */
using Talrotro.Terminal.GraphQLServer.Common;

namespace Talrotro.Terminal.TCGraphQLService;

public class CreateLaunchpadComponentResponseType : UnionType
{
    protected override void Configure(IUnionTypeDescriptor descriptor)
    {
        descriptor.Name("CreateLaunchpadComponentResponse");
        descriptor.Description("The result of the createLaunchpadComponent mutation, containing either the created Component or an Error.");
        descriptor.Type<ComponentType>();
        descriptor.Type<ErrorType>();
    }
}
