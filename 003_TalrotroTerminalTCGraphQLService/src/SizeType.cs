/*
 * Exposes Size as a GraphQL object; ToSize builds this model from the size input.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class SizeType : ObjectType<Size>;
