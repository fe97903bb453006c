using System.Text.Json.Serialization;

namespace Talrotro.Terminal.TCGraphQLService;

/// <summary>
/// Input for updating properties of an existing Launchpad component.
/// </summary>
[GraphQLDescription("Input for updating properties of an existing Launchpad component.")]
public class UpdateLaunchpadComponentInput
{
    /// <summary>
    /// The ID of the component to update.
    /// </summary>
    [JsonPropertyName("componentId")]
    [GraphQLDescription("The ID of the component to update.")]
    [ID]
    public required string ComponentId { get; set; }

    /// <summary>
    /// Updated tag value.
    /// </summary>
    [JsonPropertyName("tag")]
    [GraphQLDescription("Updated tag value.")]
    public string? Tag { get; set; }

    /// <summary>
    /// Updated title for the component window.
    /// </summary>
    [JsonPropertyName("title")]
    [GraphQLDescription("Updated title for the component window.")]
    public string? Title { get; set; }

    /// <summary>
    /// Updated application data.
    /// </summary>
    [JsonPropertyName("appData")]
    [GraphQLDescription("Updated application data.")]
    public string? AppData { get; set; }

    /// <summary>
    /// Updated first hotspot configuration.
    /// </summary>
    [JsonPropertyName("hotspot1")]
    [GraphQLDescription("Updated first hotspot configuration.")]
    public ComponentHotspotInput? Hotspot1 { get; set; }

    /// <summary>
    /// Updated second hotspot configuration.
    /// </summary>
    [JsonPropertyName("hotspot2")]
    [GraphQLDescription("Updated second hotspot configuration.")]
    public ComponentHotspotInput? Hotspot2 { get; set; }
}
