/*
 * Exposes the GroupEventType enum to GraphQL, one schema value per member.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class GroupEventTypeType : EnumType<GroupEventType>;
