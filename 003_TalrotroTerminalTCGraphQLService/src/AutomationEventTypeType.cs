/*
 * Exposes the AutomationEventType enum to GraphQL, one schema value per member.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class AutomationEventTypeType : EnumType<AutomationEventType>;
