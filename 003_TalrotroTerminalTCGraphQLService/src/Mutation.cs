/*
 * Declares the memberless Mutation class, with CA1822 suppressed around it for instance resolvers.
 */
using Talrotro.Terminal.GraphQLServer.Common;

namespace Talrotro.Terminal.TCGraphQLService;

#pragma warning disable CA1822 // Should be static (required for GraphQL)
public class Mutation
{
}
#pragma warning restore CA1822 // Should be static (required for GraphQL)
