/*
 * Exposes GroupResults as a GraphQL object type; it is the success member of SetGroupValueResult.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class GroupResultsType : ObjectType<GroupResults>;
