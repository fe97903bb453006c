/*
 * Exposes the TCStatus enum to GraphQL, one schema value per member.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class TCStatusType : EnumType<TCStatus>;
