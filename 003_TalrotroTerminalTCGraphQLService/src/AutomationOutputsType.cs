/*
 * Exposes AutomationOutputs as a GraphQL object type; it is the success member of
 * AutomateFunctionResult.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class AutomationOutputsType : ObjectType<AutomationOutputs>;
