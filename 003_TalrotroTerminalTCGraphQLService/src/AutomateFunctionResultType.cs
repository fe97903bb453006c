/*
 * Defines the AutomateFunctionResult GraphQL union, so any field typed with it resolves to either
 * an AutomationOutputs object or an Error object, told apart by __typename.
 */
using Talrotro.Terminal.GraphQLServer.Common;

namespace Talrotro.Terminal.TCGraphQLService;

public class AutomateFunctionResultType : UnionType
{
    protected override void Configure(IUnionTypeDescriptor descriptor)
    {
        descriptor.Name("AutomateFunctionResult");
        descriptor.Description("The result of automating a function, containing either AutomationOutputs or an Error.");
        descriptor.Type<AutomationOutputsType>();
        descriptor.Type<ErrorType>();
    }
}
