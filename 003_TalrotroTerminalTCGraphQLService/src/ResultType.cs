/*
 * Exposes Result as a GraphQL object; it belongs to OperationResult and
 * UpdateLaunchpadComponentResponse.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class ResultType : ObjectType<Result>;
