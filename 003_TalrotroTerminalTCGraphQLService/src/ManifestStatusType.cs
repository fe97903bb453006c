/*
 * Exposes the ManifestStatus enum to GraphQL, one schema value per member.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class ManifestStatusType : EnumType<ManifestStatus>;
