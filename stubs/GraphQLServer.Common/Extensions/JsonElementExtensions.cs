// Stands in for the GraphQL server's common library (Talrotro.Terminal.GraphQLServer.Common): the
// JsonElement helpers that resolvers read the Terminal's replies with. A missing or mistyped
// property never throws here, except in GetInt32; it reads as the default given, or as null.
using System.Text.Json;

namespace Talrotro.Terminal.GraphQLServer.Common.Extensions;

public static class JsonElementExtensions
{
  /// <summary>
  /// The property name, or an undefined element when it is missing or elem is no object.
  /// </summary>
  public static JsonElement Get(this JsonElement elem, string name)
    => elem.ValueKind == JsonValueKind.Object && elem.TryGetProperty(name, out var value) ? value : default;

  /// <summary>
  /// Item index of the array property name, or an undefined element.
  /// </summary>
  public static JsonElement Get(this JsonElement elem, string name, int index)
  {
    var array = elem.Get(name);
    return array.IsArray() && index >= 0 && index < array.GetArrayLength() ? array[index] : default;
  }

  public static string GetPropString(this JsonElement elem, string name, string defaultValue = "")
    => elem.Get(name).GetString(defaultValue);

  public static string? GetPropStringOrNull(this JsonElement elem, string name)
  {
    var value = elem.Get(name);
    return value.ValueKind == JsonValueKind.String ? value.GetString() : null;
  }

  /// <summary>
  /// The element's string, or defaultValue when it is no string.
  /// </summary>
  public static string GetString(this JsonElement elem, string defaultValue)
    => elem.ValueKind == JsonValueKind.String ? elem.GetString()! : defaultValue;

  public static bool IsArray(this JsonElement elem) => elem.ValueKind == JsonValueKind.Array;
  public static bool IsObject(this JsonElement elem) => elem.ValueKind == JsonValueKind.Object;
  public static bool IsBoolean(this JsonElement elem) => elem.ValueKind is JsonValueKind.True or JsonValueKind.False;
  public static bool IsNumber(this JsonElement elem) => elem.ValueKind == JsonValueKind.Number;
  public static bool IsNull(this JsonElement elem) => elem.ValueKind == JsonValueKind.Null;

  public static bool IsArray(this JsonElement elem, string name) => elem.Get(name).IsArray();
  public static bool IsObject(this JsonElement elem, string name) => elem.Get(name).IsObject();
  public static bool IsBoolean(this JsonElement elem, string name) => elem.Get(name).IsBoolean();
  public static bool IsNumber(this JsonElement elem, string name) => elem.Get(name).IsNumber();

  /// <summary>
  /// True only for a property that is there and null; a missing one is not null.
  /// </summary>
  public static bool IsNull(this JsonElement elem, string name) => elem.Get(name).IsNull();

  public static bool GetBoolean(this JsonElement elem, string name, bool defaultValue)
    => elem.Get(name) is var value && value.IsBoolean() ? value.GetBoolean() : defaultValue;

  public static double GetDouble(this JsonElement elem, string name, double defaultValue)
    => elem.Get(name) is var value && value.IsNumber() ? value.GetDouble() : defaultValue;

  /// <summary>
  /// Throws when the property is missing or no 32-bit integer: an id that can't be read is no 0.
  /// </summary>
  public static int GetInt32(this JsonElement elem, string name)
    => elem.Get(name) is var value && value.IsNumber() && value.TryGetInt32(out var i)
      ? i
      : throw new FormatException($"'{name}' is not an integer.");
}
