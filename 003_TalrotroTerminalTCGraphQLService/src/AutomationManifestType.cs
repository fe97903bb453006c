/*
 * Exposes AutomationManifest as a GraphQL object type; it is the success member of
 * QueryManifestResult.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class AutomationManifestType : ObjectType<AutomationManifest>;
