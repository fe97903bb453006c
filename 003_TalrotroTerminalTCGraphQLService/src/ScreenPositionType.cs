/*
 * Exposes ScreenPosition as a GraphQL object; ToScreenPosition builds it from the input.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class ScreenPositionType : ObjectType<ScreenPosition>;
