/*
 * Maps FunctionProperty as a GraphQL input type; the same class also backs the output
 * FunctionPropertyType.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class FunctionPropertyInputType : InputObjectType<FunctionProperty>;
