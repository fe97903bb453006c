/*
 * Exposes the TargetType enum to GraphQL, one schema value per member.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class TargetTypeType : EnumType<TargetType>;
