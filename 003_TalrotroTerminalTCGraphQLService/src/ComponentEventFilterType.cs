/*
 * Exposes ComponentEventFilter as a GraphQL input type, not an output type, despite the missing
 * Input suffix.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class ComponentEventFilterType : InputObjectType<ComponentEventFilter>;
