// Stands in for the GraphQL server's common library (Talrotro.Terminal.GraphQLServer.Common): the
// Error member of every result union, as the plug-in's ErrorType and ErrorCategoryType expose it.
namespace Talrotro.Terminal.GraphQLServer.Common;

/// <summary>
/// The kind of failure an Error reports.
/// </summary>
public enum ErrorCategory
{
  GENERAL_ERROR,
  INVALID_ARGUMENT,
  NOT_FOUND,
  UNAUTHORIZED,
  TIMEOUT,
  NOT_AVAILABLE
}

/// <summary>
/// A failure returned as data. ErrorCategory and ErrorMessage are the older names of Category and
/// Message, kept for clients that still read them.
/// </summary>
public class Error(ErrorCategory category, string message)
{
  public ErrorCategory Category { get; } = category;
  public string Message { get; } = message;
  public ErrorCategory ErrorCategory => Category;
  public string ErrorMessage => Message;
}
