/*
 * Exposes ComponentEventFilterInput as a GraphQL input type inferred from its public members.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class ComponentEventFilterInputType : InputObjectType<ComponentEventFilterInput>;
