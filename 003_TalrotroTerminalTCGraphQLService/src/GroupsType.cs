/*
 * Exposes Groups as a GraphQL object type; it is the success member of GroupsResult.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class GroupsType : ObjectType<Groups>;
