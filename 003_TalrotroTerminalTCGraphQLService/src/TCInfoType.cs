/*
 * Exposes TCInfo as a GraphQL object type; it is the success member of TCInfoResult.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class TCInfoType : ObjectType<TCInfo>;
