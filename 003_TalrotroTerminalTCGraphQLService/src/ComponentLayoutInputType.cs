/*
 * Exposes ComponentLayoutInput as a GraphQL input type with nested size, position and
 * relative-position inputs.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class ComponentLayoutInputType : InputObjectType<ComponentLayoutInput>;
