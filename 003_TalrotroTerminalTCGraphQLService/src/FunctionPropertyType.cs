/*
 * Maps FunctionProperty as a GraphQL object type; FunctionPropertyInputType maps the same class
 * for input.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class FunctionPropertyType : ObjectType<FunctionProperty>;
