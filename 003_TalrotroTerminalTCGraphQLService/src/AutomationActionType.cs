/*
 * Exposes the AutomationAction enum to GraphQL, one schema value per member.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class AutomationActionType : EnumType<AutomationAction>;
