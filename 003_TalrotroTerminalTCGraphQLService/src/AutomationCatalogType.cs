/*
 * Exposes AutomationCatalog as a GraphQL object type with fields inferred from its public members.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class AutomationCatalogType : ObjectType<AutomationCatalog>;
