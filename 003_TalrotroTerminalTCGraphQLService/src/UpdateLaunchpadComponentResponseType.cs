/*
 * Defines the UpdateLaunchpadComponentResponse union: the updateLaunchpadComponent mutation
 * resolves to either a Result object or an Error object, the same members as OperationResult under
 * its own name.
 */
using Talrotro.Terminal.GraphQLServer.Common;

namespace Talrotro.Terminal.TCGraphQLService;

public class UpdateLaunchpadComponentResponseType : UnionType
{
    protected override void Configure(IUnionTypeDescriptor descriptor)
    {
        descriptor.Name("UpdateLaunchpadComponentResponse");
        descriptor.Description("The result of the updateLaunchpadComponent mutation, containing either a Result or an Error.");
        descriptor.Type<ResultType>();
        descriptor.Type<ErrorType>();
    }
}
