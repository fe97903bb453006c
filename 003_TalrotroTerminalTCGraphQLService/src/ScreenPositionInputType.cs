/*
 * Exposes ScreenPositionInput as a GraphQL input type whose non-nullable int x and y are required.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class ScreenPositionInputType : InputObjectType<ScreenPositionInput>;
