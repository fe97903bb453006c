/*
 * Exposes UpdateComponentInput as a GraphQL input type; ToUpdateComponentInput produces this same
 * class.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class UpdateComponentInputType : InputObjectType<UpdateComponentInput>;
