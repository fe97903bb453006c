/*
 * Exposes the Panel enum to GraphQL, one schema value per member.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class PanelType : EnumType<Panel>;
