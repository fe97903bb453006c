using System.Text.Json.Serialization;

namespace Talrotro.Terminal.TCGraphQLService;

/// <summary>
/// A hotspot configuration for a Launchpad component, used to link components to Launchpad groups.
/// </summary>
[GraphQLDescription("A hotspot configuration for a Launchpad component, used to link components to Launchpad groups.")]
public class ComponentHotspotInput
{
    /// <summary>
    /// The value for the hotspot.
    /// </summary>
    [JsonPropertyName("value")]
    [GraphQLDescription("The value for the hotspot.")]
    public string? Value { get; set; }

    /// <summary>
    /// The Launchpad group name to link to.
    /// </summary>
    [JsonPropertyName("group")]
    [GraphQLDescription("The Launchpad group name to link to.")]
    public string? Group { get; set; }
}
