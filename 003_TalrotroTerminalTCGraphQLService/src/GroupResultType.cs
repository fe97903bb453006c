/*
 * Exposes GroupResult as a GraphQL object type inferred from its public members.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class GroupResultType : ObjectType<GroupResult>;
