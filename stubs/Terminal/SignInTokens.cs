// Stands in for the sign-in service that issues the Terminal user's tokens. No sign-in is made:
// the access token is a random string and the ID token an unsigned JWT ("alg": "none") for a
// stand-in user, good for nothing but being handed on.
using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text.Json;

namespace TerminalStandIn;

public static class SignInTokens
{
  public static string AccessToken() => "stand-in-" + Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16));

  public static string IdToken(string? origin)
    => $"{Part(new { alg = "none", typ = "JWT" })}.{Part(new { sub = "stand-in-user", aud = origin ?? "", iat = DateTimeOffset.UtcNow.ToUnixTimeSeconds() })}.";

  private static string Part(object value) => Base64Url.EncodeToString(JsonSerializer.SerializeToUtf8Bytes(value));
}
