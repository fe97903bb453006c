using System.Text.Json.Serialization;

namespace Talrotro.Terminal.TCGraphQLService;

/// <summary>
/// An absolute screen position in pixels.
/// </summary>
[GraphQLDescription("An absolute screen position in pixels.")]
public class ScreenPositionInput
{
    /// <summary>
    /// The x-coordinate in pixels.
    /// </summary>
    [JsonPropertyName("x")]
    [GraphQLDescription("The x-coordinate in pixels.")]
    public int X { get; set; }

    /// <summary>
    /// The y-coordinate in pixels.
    /// </summary>
    [JsonPropertyName("y")]
    [GraphQLDescription("The y-coordinate in pixels.")]
    public int Y { get; set; }
}
