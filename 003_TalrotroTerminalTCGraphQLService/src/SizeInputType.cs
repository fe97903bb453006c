/*
 * Exposes SizeInput as a GraphQL input type whose non-nullable int width and height are required.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class SizeInputType : InputObjectType<SizeInput>;
