using System.Text.Json.Serialization;

namespace Talrotro.Terminal.TCGraphQLService;

/// <summary>
/// Position a component relative to another component.
/// </summary>
[GraphQLDescription("Position a component relative to another component.")]
public class RelativePositionInput
{
    /// <summary>
    /// The component ID to position relative to.
    /// </summary>
    [JsonPropertyName("relativeTo")]
    [GraphQLDescription("The component ID to position relative to.")]
    [ID]
    public required string RelativeTo { get; set; }

    /// <summary>
    /// The reference point on this component.
    /// </summary>
    [JsonPropertyName("sourcePoint")]
    [GraphQLDescription("The reference point on this component.")]
    public RelativePoint? SourcePoint { get; set; }

    /// <summary>
    /// The reference point on the other component.
    /// </summary>
    [JsonPropertyName("targetPoint")]
    [GraphQLDescription("The reference point on the other component.")]
    public RelativePoint? TargetPoint { get; set; }
}
