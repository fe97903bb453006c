/*
 * Exposes the RelativePoint enum, used for sourcePoint and targetPoint, to GraphQL.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class RelativePointType : EnumType<RelativePoint>;
