using System;
using Privito.Common;

namespace Privito.Programming;

/// <summary>
/// Base class for Fast Verify exception. All exceptions of this type aren't critical
/// </summary>
public abstract class FastVerifyException : Exception
{
    /// <summary>
    /// Create instance
    /// </summary>
    /// <param name="message">
    /// exception message
    /// </param>
    public FastVerifyException(string message) : base(message)
    {
    }
}

/// <summary>
/// Unexpected bank number exception.
/// </summary>
public class FastVerifyUnexpectedBankException : FastVerifyException
{
    /// <summary>
    /// Create instance
    /// </summary>
    /// <param name="expected">
    /// Expected bank number
    /// </param>
    /// <param name="fact">
    /// Bank number returned from device
    /// </param>
    public FastVerifyUnexpectedBankException(byte expected, byte fact) :
        base($"Fast Verify returned unexpected bank number {fact}. Expected: {expected}.") { }
}

/// <summary>
/// Unexpected FW version exception.
/// </summary>
public class FastVerifyUnexpectedFwVersionException : FastVerifyException
{
    /// <summary>
    /// Create instance
    /// </summary>
    /// <param name="expected">
    /// Expected fw version
    /// </param>
    /// <param name="fact">
    /// Fw version returned from the device
    /// </param>
    public FastVerifyUnexpectedFwVersionException(byte[] expected, byte[] fact) :
        base($"Fast Verify returned unexpected FW version {HexString.ToHex(fact)}. Expected: {HexString.ToHex(expected)}.") { }
}

/// <summary>
/// Failed Fast Verify exception.
/// </summary>
public class FastVerifyFailedException : FastVerifyException
{
    /// <summary>
    /// Create instance
    /// </summary>
    public FastVerifyFailedException() : base("Fast Verify ended with Failed status.") { }
}
