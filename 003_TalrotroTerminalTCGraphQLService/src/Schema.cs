using System.Text.Json.Serialization;
using Talrotro.Terminal.GraphQLServer;
using HotChocolate;
using HotChocolate.Execution;
using HotChocolate.Subscriptions;
using Serilog;

namespace Talrotro.Terminal.TCGraphQLService;

/// <summary>
///     The result of an operation.
/// </summary>
[GraphQLDescription("The result of an operation.")]
public class Result
{
    /// <summary>
    ///     Whether the operation succeeded.
    /// </summary>
    [GraphQLDescription("Whether the operation succeeded.")]
    public bool Succeeded { get; set; }
    
    /// <summary>
    ///     Details about the operation.
    /// </summary>
    [GraphQLDescription("Additional details about the result.")]
    public string? Details { get; set; }
}

/// <summary>
///     The value for a Talrotro Terminal function property.
/// </summary>
[GraphQLDescription("A value for a function property, supporting multiple data types.")]
public class PropertyValue
{
    /// <summary>
    ///     A single integer value.
    /// </summary>
    [GraphQLDescription("A single integer value.")]
    public int? intValue { get; set; }
    
    /// <summary>
    ///     A single floating-point value.
    /// </summary>
    [GraphQLDescription("A single floating-point value.")]
    public double? floatValue { get; set; }

    /// <summary>
    ///     A single string value.
    /// </summary>
    [GraphQLDescription("A single string value.")]
    public string? stringValue { get; set; }

    /// <summary>
    ///     A date as a string.
    /// </summary>
    [GraphQLDescription("A date value as a string.")]
    public string? dateValue { get; set; }

    /// <summary>
    ///     An array of integer values
    /// </summary>
    [GraphQLDescription("An array of integer values.")]
    public int?[]? intArray { get; set; }
    
    /// <summary>
    ///     An array of floats
    /// </summary>
    [GraphQLDescription("An array of floating-point values.")]
    public double?[]? floatArray { get; set; }

    /// <summary>
    ///     An array of other property values.
    /// </summary>
    [GraphQLDescription("An array of nested property values.")]
    public PropertyValue[]? valueArray { get; set; }

    /// <summary>
    ///     An array of sub properties.
    /// </summary>
    [GraphQLDescription("An array of nested function properties.")]
    public FunctionProperty[]? propArray { get; set; }
}

/// <summary>
///     A function property to pass to a JALTETRA terminal function.
/// </summary>
[GraphQLDescription("A property to pass to a Talrotro Terminal function.")]
public class FunctionProperty
{
    /// <summary>
    ///     The property name.
    /// </summary>
    [GraphQLDescription("The name of the property.")]
    public required string name { get; set; }

    /// <summary>
    ///     The property value.
    /// </summary>
    [GraphQLDescription("The value of the property.")]
    public required PropertyValue value { get; set; }
}

/// <summary>
///     An OIDC ID Token for seamless authentication.
/// </summary>
[GraphQLDescription("A signed OIDC ID token for seamless authentication.")]
public class IdToken
{
    /// <summary>
    ///     OIDC ID token is the signed OIDC ID token.
    /// </summary>
    [GraphQLDescription("The signed OIDC ID token string (JWT).")]
    public string? Token { get; set; }
}

/// <summary>
///     A OBDETIX OAuth2 token.
/// </summary>
[GraphQLDescription("A OBDETIX OAuth2 token.")]
public class ObdetixToken
{
    /// <summary>
    ///     OBDETIX OAuth2 token is the OBDETIX access token used for OAuth2 request to authenticate.
    /// </summary>
    [GraphQLDescription("The OBDETIX OAuth2 access token string.")]
    public string? AccessToken { get; set; }
}

/// <summary>
/// Represents a group in the system with its identifying information and properties.
/// </summary>
[GraphQLDescription("A Talrotro Terminal Launchpad group.")]
public class Group
{
    /// <summary>
    /// Gets or sets the unique identifier for this group.
    /// </summary>
    [GraphQLDescription("The unique identifier of the group.")]
    public int Id { get; set; }

    /// <summary>
    /// Gets or sets the name of this group.
    /// </summary>
    [GraphQLDescription("The name of the group.")]
    public string? Name { get; set; }

    /// <summary>
    /// Gets or sets the type classification of this group.
    /// </summary>
    [GraphQLDescription("The type of the group (e.g. 'security').")]
    public string? Type { get; set; }

    /// <summary>
    /// Gets or sets the current associated value or identifier associated with this group.
    /// </summary>
    [GraphQLDescription("The current value of the group.")]
    public string? Value { get; set; }
}

/// <summary>
///     Collection of Launchpad groups.
/// </summary>
[GraphQLDescription("A collection of Launchpad groups.")]
public class Groups
{
    /// <summary>
    ///     The list of groups.
    /// </summary>
    [GraphQLDescription("The list of groups.")]
    public required List<Group> Items { get; set; }
}

/// <summary>
///     A filter to query JALTETRA Launchpad groups.
/// </summary>
[GraphQLDescription("Filter criteria for querying Launchpad groups.")]
public class GroupFilter
{
    /// <summary>
    ///     Group Id.
    /// </summary>
    [JsonPropertyName("id")]
    [GraphQLDescription("Filter by group IDs.")]
    public int[]? Id { get; set; }

    /// <summary>
    ///     Group name.
    /// </summary>
    [JsonPropertyName("name")]
    [GraphQLDescription("Filter by group names.")]
    public string[]? Name { get; set; }

    /// <summary>
    ///     Group name pattern string.
    /// </summary>
    [JsonPropertyName("namePattern")]
    [GraphQLDescription("Filter by a pattern matching group names.")]
    public string? NamePattern { get; set; }

    /// <summary>
    ///     Group type.
    /// </summary>
    [JsonPropertyName("type")]
    [GraphQLDescription("Filter by group types.")]
    public string[]? Type { get; set; }
}

/// <summary>
/// Represents the result of an operation performed on a group.
/// </summary>
[GraphQLDescription("The result of an operation on a single group.")]
public class GroupResult
{
    /// <summary>
    /// Gets or sets the group that was the subject of the operation.
    /// </summary>
    [GraphQLDescription("The group that was affected.")]
    public required Group Group { get; set; }

    /// <summary>
    /// Gets or sets the result of the operation.
    /// </summary>
    [GraphQLDescription("The result of the operation.")]
    public required Result Result { get; set; }
}

/// <summary>
///     The results of a JALTETRA group operation.
/// </summary>
[GraphQLDescription("The results of an operation on multiple groups.")]
public class GroupResults
{
    /// <summary>
    ///     The list of group results. Each result contains the group and the result of the operation performed on that group (success/failure and details).
    /// </summary>
    [GraphQLDescription("The list of individual group results.")]
    public required IList<GroupResult> Results { get; set; }
}

/// <summary>
/// Represents a group lifecycle event emitted on the subscription stream.
/// Consumers filter using the <c>type</c> field and access group data via the nested <c>group</c> object.
/// </summary>
[GraphQLDescription("An event that occurred on a Launchpad group.")]
public class GroupEvent
{
    /// <summary>
    /// Gets or sets the type of event.
    /// </summary>
    [GraphQLDescription("The type of event that occurred.")]
    public GroupEventType Type { get; set; }

    /// <summary>
    /// Gets or sets the group associated with this event.
    /// </summary>
    [GraphQLDescription("The group associated with this event.")]
    public required Group Group { get; set; }

    /// <summary>
    /// Gets or sets additional event-specific data.
    /// </summary>
    [GraphQLDescription("Event-specific data.")]
    public string? Data { get; set; }
}

/// <summary>
///     A filter to query JALTETRA Launchpad group events.
/// </summary>
[GraphQLDescription("Filter criteria for subscribing to Launchpad group events.")]
public class GroupEventFilter
{

    /// <summary>
    ///     Group event filter.
    /// </summary>
    [JsonPropertyName("event")]
    [GraphQLDescription("Filter by event types.")]
    public GroupEventType[]? Event { get; set; }

    /// <summary>
    ///     Group filter.
    /// </summary>
    [JsonPropertyName("group")]
    [GraphQLDescription("Filter by group criteria.")]
    public GroupFilter? Group { get; set; }
}

/// <summary>
///     An input that represents a Talrotro Terminal function to open in a legacy panel for automation purposes.
/// </summary>
[GraphQLDescription("Input for opening a Talrotro Terminal function in a legacy panel for automation.")]    
public class OpenFunctionInPanelInput
{
    /// <summary>
    ///     The Talrotro Terminal mnemonic of the function to open
    /// </summary>
    [GraphQLDescription("Talrotro Terminal function mnemonic.")]
    public required string Mnemonic { get; set; }

    /// <summary>
    ///     The panel to open the function in.
    /// </summary>
    [GraphQLDescription("The panel to open the function in.")]
    public Panel? Panel { get; set; }

    /// <summary>
    ///     The tails to use with the function.
    /// </summary>
    [GraphQLDescription("Tails related to the function.")]
    public string? Tail { get; set; }

    /// <summary>
    ///     The first security to use with the function.
    /// </summary>
    [GraphQLDescription("The first security to use with the function.")]
    public string? Security1 { get; set; }
    /// <summary>
    ///     The second security to use with the function.
    /// </summary>
    [GraphQLDescription("The second security to use with the function.")]
    public string? Security2 { get; set; }
}
