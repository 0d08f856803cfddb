using System;

/// <summary>
/// Raised when input cannot be parsed.
/// </summary>
sealed class ParseFailureException : Exception
{
    /// <summary>
    /// Carries no message or inner exception; only the type tells callers the parse failed.
    /// </summary>
    public ParseFailureException()
    {
    }
}
