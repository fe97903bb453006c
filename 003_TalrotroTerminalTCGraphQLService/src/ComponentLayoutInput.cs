using System.Text.Json.Serialization;

namespace Talrotro.Terminal.TCGraphQLService;

/// <summary>
/// Layout configuration for a Launchpad component window.
/// </summary>
[GraphQLDescription("Layout configuration for a Launchpad component window.")]
public class ComponentLayoutInput
{
    /// <summary>
    /// The initial size of the component window.
    /// </summary>
    [JsonPropertyName("size")]
    [GraphQLDescription("The initial size of the component window.")]
    public SizeInput? Size { get; set; }

    /// <summary>
    /// The minimum size of the component window.
    /// </summary>
    [JsonPropertyName("minSize")]
    [GraphQLDescription("The minimum size of the component window.")]
    public SizeInput? MinSize { get; set; }

    /// <summary>
    /// The maximum size of the component window.
    /// </summary>
    [JsonPropertyName("maxSize")]
    [GraphQLDescription("The maximum size of the component window.")]
    public SizeInput? MaxSize { get; set; }

    /// <summary>
    /// The absolute screen position of the component.
    /// </summary>
    [JsonPropertyName("position")]
    [GraphQLDescription("The absolute screen position of the component.")]
    public ScreenPositionInput? Position { get; set; }

    /// <summary>
    /// Position the component relative to another component.
    /// </summary>
    [JsonPropertyName("relativePosition")]
    [GraphQLDescription("Position the component relative to another component.")]
    public RelativePositionInput? RelativePosition { get; set; }

    /// <summary>
    /// Whether the component window is resizable.
    /// </summary>
    [JsonPropertyName("resizable")]
    [GraphQLDescription("Whether the component window is resizable.")]
    public bool? Resizable { get; set; }
}
