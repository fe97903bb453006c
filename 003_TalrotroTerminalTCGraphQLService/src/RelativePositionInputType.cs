/*
 * Exposes RelativePositionInput as a GraphQL input type; relativeTo carries the ID attribute.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class RelativePositionInputType : InputObjectType<RelativePositionInput>;
