/*
 * Exposes IdToken as a GraphQL object type; it is the success member of IdTokenResult.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class IdTokenType : ObjectType<IdToken>;
