using System.Text.Json.Serialization;

namespace Talrotro.Terminal.TCGraphQLService;

/// <summary>
/// Input for creating (launching) a web application as a Launchpad component.
/// </summary>
[GraphQLDescription("Input for creating (launching) a web application as a Launchpad component.")]
public class CreateLaunchpadComponentInput
{
    /// <summary>
    /// The URL of the web application to open.
    /// </summary>
    [JsonPropertyName("url")]
    [GraphQLDescription("The URL of the web application to open.")]
    public required string Url { get; set; }

    /// <summary>
    /// The name of the component.
    /// </summary>
    [JsonPropertyName("name")]
    [GraphQLDescription("The name of the component.")]
    public string? Name { get; set; }

    /// <summary>
    /// A custom tag for the component.
    /// </summary>
    [JsonPropertyName("tag")]
    [GraphQLDescription("A custom tag for the component.")]
    public string? Tag { get; set; }

    /// <summary>
    /// The title to display on the component window.
    /// </summary>
    [JsonPropertyName("title")]
    [GraphQLDescription("The title to display on the component window.")]
    public string? Title { get; set; }

    /// <summary>
    /// Custom application data to pass to the component.
    /// </summary>
    [JsonPropertyName("appData")]
    [GraphQLDescription("Custom application data to pass to the component.")]
    public string? AppData { get; set; }

    /// <summary>
    /// The first hotspot configuration.
    /// </summary>
    [JsonPropertyName("hotspot1")]
    [GraphQLDescription("The first hotspot configuration.")]
    public ComponentHotspotInput? Hotspot1 { get; set; }

    /// <summary>
    /// The second hotspot configuration.
    /// </summary>
    [JsonPropertyName("hotspot2")]
    [GraphQLDescription("The second hotspot configuration.")]
    public ComponentHotspotInput? Hotspot2 { get; set; }

    /// <summary>
    /// Layout configuration for the component window.
    /// </summary>
    [JsonPropertyName("layout")]
    [GraphQLDescription("Layout configuration for the component window.")]
    public ComponentLayoutInput? Layout { get; set; }

    /// <summary>
    /// Whether to force the component window to the foreground.
    /// </summary>
    [JsonPropertyName("forceForeground")]
    [GraphQLDescription("Whether to force the component window to the foreground.")]
    public bool? ForceForeground { get; set; }

    /// <summary>
    /// Whether the component should persist across Terminal sessions.
    /// </summary>
    [JsonPropertyName("persistent")]
    [GraphQLDescription("Whether the component should persist across Terminal sessions.")]
    public bool? Persistent { get; set; }

    /// <summary>
    /// Whether to create the component if it doesn't already exist.
    /// </summary>
    [JsonPropertyName("createIfNotExists")]
    [GraphQLDescription("Whether to create the component if it doesn't already exist.")]
    public bool? CreateIfNotExists { get; set; }
}
