/*
 * Exposes ComponentHotspot as a GraphQL object; ToComponentHotspot builds this model from the
 * input.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class ComponentHotspotType : ObjectType<ComponentHotspot>;
