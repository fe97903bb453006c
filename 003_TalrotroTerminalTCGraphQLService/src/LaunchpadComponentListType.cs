/*
 * Exposes LaunchpadComponentList as a GraphQL object type; it is the success member of
 * LaunchpadComponentsResponse.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class LaunchpadComponentListType : ObjectType<LaunchpadComponentList>;
