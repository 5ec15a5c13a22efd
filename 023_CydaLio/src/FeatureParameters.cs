/*
 * Holds the named string parameters of one command and converts them to typed values on demand.
 * AddParameter stores raw strings. The indexer returns an empty string for an absent key.
 * GetCustom and GetCustomOrDefault run a caller-supplied converter inside HandleExceptions, which
 * turns a missing key into MissingRequiredParameter and a conversion failure into
 * InvalidParameterFormat. The hex, int, filename and regex getters are thin wrappers over these
 * two paths.
 */
using System;
using System.Collections.Generic;
using Privito.Common;
using Privito.Programming;

namespace CydaLio
{
  public class FeatureParameters
  {
    public CommandId Command { get; private set; }

    private readonly Dictionary<ParameterId, string> _entry = new Dictionary<ParameterId, string>();

    public FeatureParameters(CommandId command) { Command = command; }

    /// <summary>
    /// Dictionary.Add throws ArgumentException on a duplicate name, so each parameter can be added
    /// only once.
    /// </summary>
    public void AddParameter(ParameterId name, string value) { _entry.Add(name, value); }

    public string this[ParameterId key]
    {
      get
      {
        if (_entry.ContainsKey(key))
          return _entry[key];
        return string.Empty;
      }
    }

    public T GetCustom<T>(ParameterId key, Func<string, T> makeFromString)
    {
      T Get()
      {
        // An absent key throws KeyNotFoundException here, which HandleExceptions reports as
        // MissingRequiredParameter.
        var val = _entry[key];
        return makeFromString(val);
      }
      return HandleExceptions(Get, key);
    }

    public T GetCustomOrDefault<T>(ParameterId key, Func<string, T> makeFromString, T defaultValue)
    {
      T Get()
      {
        // An absent key returns defaultValue without calling the converter, so only a present but
        // unparsable value raises InvalidParameterFormat.
        if (_entry.TryGetValue(key, out string val))
        {
          return makeFromString(val);
        }
        else
        {
          return defaultValue;
        }
      }
      return HandleExceptions(Get, key);
    }

    public string GetFilename(ParameterId key)
    {
      return GetCustom(key, v => v.Trim('"'));
    }

    public UInt16 GetHexAsUshortOrDefault(ParameterId key, UInt16 defaultValue)
    {
      // Parses base 16: "1F" gives 31, while "10000" overflows UInt16 and becomes
      // InvalidParameterFormat.
      return GetCustomOrDefault(key, v => Convert.ToUInt16(v, 16), defaultValue);
    }

    public Int32 GetHexAsInt(ParameterId key)
    {
      return GetCustom(key, str => Convert.ToInt32(str, 16));
    }

    public UInt32 GetHexAsUInt(ParameterId key)
    {
      return GetCustom(key, str => Convert.ToUInt32(str, 16));
    }

    public string GetCustomString(ParameterId key, string regex)
    {
      // Groups[0] is the whole match; when the pattern does not match, its Value is empty, so an
      // empty string is returned rather than an error.
      return GetCustom(key, str => System.Text.RegularExpressions.Regex.Match(str, regex).Groups[0].Value);
    }

    public int GetIntOrDefault(ParameterId key, int defaultVal = 0)
    {
      return GetCustomOrDefault(key, int.Parse, defaultVal);
    }

    private T HandleExceptions<T>(Func<T> func, ParameterId key)
    {
      try
      {
        return func.Invoke();
      }
      catch (KeyNotFoundException)
      {
        throw new Exceptions.MissingRequiredParameter(key);
      }
      catch (Exception e) when (e is IndexOutOfRangeException ||
                                e is FormatException ||
                                e is OverflowException ||
                                e is ArgumentException)
      {
        // This branch handles converter failures, so the key is present and _entry[key] can be
        // read again for the message.
        throw new Exceptions.InvalidParameterFormat(
          "Parameter '{0}' with value '{1}' cannot be parsed. {2}".FormatWith(key, _entry[key], e.Message));
      }
    }
  }
}
