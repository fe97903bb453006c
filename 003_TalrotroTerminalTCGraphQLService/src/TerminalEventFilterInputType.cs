/*
 * Exposes TerminalEventFilter as a GraphQL input type; the empty body leaves every field inferred.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class TerminalEventFilterInputType : InputObjectType<TerminalEventFilter>
{
}
