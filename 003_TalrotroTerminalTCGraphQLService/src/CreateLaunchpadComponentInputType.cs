/*
 * Exposes CreateLaunchpadComponentInput as a GraphQL input type; its non-nullable Url becomes a
 * required field.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class CreateLaunchpadComponentInputType : InputObjectType<CreateLaunchpadComponentInput>;
