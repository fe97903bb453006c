/*
 * Exposes OpenInLaunchpadInput as a GraphQL input type; ToOpenInLaunchpadInput produces this same
 * class.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class OpenInLaunchpadInputType : InputObjectType<OpenInLaunchpadInput>;
