/*
 * Exposes the shared ErrorCategory enum to GraphQL, one schema value per member.
 */
using Talrotro.Terminal.GraphQLServer.Common;

namespace Talrotro.Terminal.TCGraphQLService;

public class ErrorCategoryType : EnumType<ErrorCategory>;
