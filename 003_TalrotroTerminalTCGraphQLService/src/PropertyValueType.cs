/*
 * Exposes PropertyValue as a GraphQL object type inferred from its public members.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class PropertyValueType : ObjectType<PropertyValue>;
