/*
 * Exposes ComponentHotspotInput as a GraphQL input type, taking its value and group fields from
 * that class's properties.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class ComponentHotspotInputType : InputObjectType<ComponentHotspotInput>;
