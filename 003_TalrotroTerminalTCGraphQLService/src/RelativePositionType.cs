/*
 * Exposes RelativePosition as a GraphQL object; ToRelativePosition builds this model from input.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class RelativePositionType : ObjectType<RelativePosition>;
