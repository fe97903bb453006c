/*
 * Exposes TerminalEvent as a GraphQL object type; the empty body leaves every field inferred.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class TerminalEventObjectType : ObjectType<TerminalEvent>
{
}
