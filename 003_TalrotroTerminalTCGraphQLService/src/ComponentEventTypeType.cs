/*
 * Exposes ComponentEventType as a GraphQL object type, not an enum, with fields inferred from its
 * members.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class ComponentEventTypeType : ObjectType<ComponentEventType>;
