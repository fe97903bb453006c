/*
 * Exposes ComponentLayout as a GraphQL object; ToComponentLayout builds this model from the layout
 * input.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class ComponentLayoutType : ObjectType<ComponentLayout>;
