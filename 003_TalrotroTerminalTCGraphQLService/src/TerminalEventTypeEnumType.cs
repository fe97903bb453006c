/*
 * Exposes the TerminalEventType enum to GraphQL; the empty body keeps all inferred values.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class TerminalEventTypeEnumType : EnumType<TerminalEventType>
{
}
