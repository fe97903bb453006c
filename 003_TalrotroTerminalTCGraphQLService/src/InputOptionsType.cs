/*
 * Exposes InputOptions as a GraphQL output object type, despite its name, inferred from its
 * members.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class InputOptionsType : ObjectType<InputOptions>;
