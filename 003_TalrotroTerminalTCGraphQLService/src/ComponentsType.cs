/*
 * Exposes Components as a GraphQL object type; it is the success member of ComponentsResult.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class ComponentsType : ObjectType<Components>;
