/*
 * Exposes SessionResult as a GraphQL object type; it is the success member of OpenFunctionResult.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class SessionResultType : ObjectType<SessionResult>;
