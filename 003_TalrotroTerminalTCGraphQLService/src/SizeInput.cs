using System.Text.Json.Serialization;

namespace Talrotro.Terminal.TCGraphQLService;

/// <summary>
/// Dimensions in pixels.
/// </summary>
[GraphQLDescription("Dimensions in pixels.")]
public class SizeInput
{
    /// <summary>
    /// The width in pixels.
    /// </summary>
    [JsonPropertyName("width")]
    [GraphQLDescription("The width in pixels.")]
    public int Width { get; set; }

    /// <summary>
    /// The height in pixels.
    /// </summary>
    [JsonPropertyName("height")]
    [GraphQLDescription("The height in pixels.")]
    public int Height { get; set; }
}
