namespace Talrotro.Terminal.TCGraphQLService;

/// <summary>
/// Exposes ObdetixToken as a GraphQL object type, inferred from its public members.
/// </summary>
public class ObdetixTokenType : ObjectType<ObdetixToken>;
