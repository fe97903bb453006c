/*
 * Exposes UpdateLaunchpadComponentInput as a GraphQL input type; componentId carries the ID
 * attribute.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class UpdateLaunchpadComponentInputType : InputObjectType<UpdateLaunchpadComponentInput>;
