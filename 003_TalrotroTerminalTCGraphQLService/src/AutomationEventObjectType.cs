/*
 * Exposes AutomationEvent as a GraphQL object type inferred from its public members.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class AutomationEventObjectType : ObjectType<AutomationEvent>;
