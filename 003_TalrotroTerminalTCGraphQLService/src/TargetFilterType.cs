/*
 * Exposes TargetFilter as a GraphQL output object type, not an input type, inferred from its
 * members.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class TargetFilterType : ObjectType<TargetFilter>;
