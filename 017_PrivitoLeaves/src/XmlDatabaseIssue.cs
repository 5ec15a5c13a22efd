using System.Xml;
using System.Xml.Linq;

namespace Privito.Leaves
{
  /// <summary>
  /// An error in an xml leaf database
  /// </summary>
  public class XmlDatabaseIssue
  {
    /// <summary>
    /// Gets the type of error
    /// </summary>
    /// <value>The type of error</value>
    public XmlDatabaseIssueType Type { get; }
    /// <summary>
    /// Gets the error's message
    /// </summary>
    /// <value>The error's message</value>
    public string Message { get; }
    /// <summary>
    /// Gets the xml object responsible for the error
    /// </summary>
    /// <value>The erroneous object's xml</value>
    public XObject Xml { get; }
    /// <summary>
    /// Null unless set by a constructor that takes a source.
    /// </summary>
    public string Source { get; }
    /// <summary>
    /// Null unless set by a constructor that takes an address.
    /// </summary>
    public string Address { get; }

    /// <summary>
    /// Backing field for LineNumber; null when the issue carries no location.
    /// </summary>
    private readonly int? dx;
    /// <summary>
    /// Backing field for PosNumber; null when the issue carries no location.
    /// </summary>
    private readonly int? dy;

    /// <summary>
    /// Only the full constructor sets a line; all other constructors leave it null.
    /// </summary>
    public int? LineNumber => dx;
    /// <summary>
    /// Position within the line, set together with the line by the full constructor only.
    /// </summary>
    public int? PosNumber => dy;

    /// <summary>
    /// A simple constructor taking the error message. Assumes a standard
    /// error type.
    /// </summary>
    /// <param name="message">The error's message</param>
    public XmlDatabaseIssue(
      string message)
    : this(XmlDatabaseIssueType.Error, message, null)
    { /* empty */ }

    /// <summary>
    /// A simple constructor taking error message and xml. Assumes a standard
    /// error type.
    /// </summary>
    /// <param name="xml">The offending xml object</param>
    /// <param name="message">The error's message</param>
    public XmlDatabaseIssue(
      string message,
      XObject xml)
      : this(XmlDatabaseIssueType.Error, message, xml)
    { /* empty */ }

    /// <summary>
    /// A simple constructor taking type of error and its message.
    /// </summary>
    /// <param name="type">The type of error</param>
    /// <param name="message">The error's message</param>
    public XmlDatabaseIssue(
      XmlDatabaseIssueType type,
      string message)
    : this(type, message, null)
    { /* empty */ }

    /// <summary>
    /// A constructor taking all three constructor properties.
    /// </summary>
    /// <param name="type">The type of error</param>
    /// <param name="message">The error's message</param>
    /// <param name="xml">The offending xml object</param>
    public XmlDatabaseIssue(
      XmlDatabaseIssueType type,
      string message,
      XObject xml)
    {
      this.Type     = type;
      this.Message  = message;
      this.Xml      = xml;

      // Line and position stay null here, so the location is unknown; Source and Address also
      // remain null.
      dx = null;
      dy = null;
    }

    /// <summary>
    /// A constructor taking type, source, message and xml.
    /// </summary>
    /// <param name="type">The type of error</param>
    /// <param name="source">The source of the error</param>
    /// <param name="message">The error's message</param>
    /// <param name="xml">The offending xml object</param>
    public XmlDatabaseIssue(
      XmlDatabaseIssueType type,
      string source,
      string message,
      XObject xml)
    {
      this.Type     = type;
      this.Message  = message;
      this.Xml      = xml;
      this.Source   = source;

      // Address stays null in this constructor.
      dx = null;
      dy = null;
    }

    /// <summary>
    /// A constructor taking type, source, message, xml and address.
    /// </summary>
    /// <param name="type">The type of error</param>
    /// <param name="source">The source of the error</param>
    /// <param name="message">The error's message</param>
    /// <param name="xml">The offending xml object</param>
    /// <param name="address">The address the error refers to</param>
    public XmlDatabaseIssue(
      XmlDatabaseIssueType type,
      string source,
      string message,
      XObject xml,
      string address)
    {
      this.Type     = type;
      this.Message  = message;
      this.Xml      = xml;
      this.Source   = source;
      this.Address  = address;

      dx = null;
      dy = null;
    }

    /// <summary>
    /// A constructor taking all properties including line and position.
    /// </summary>
    /// <param name="type">The type of error</param>
    /// <param name="lineNumber">The line of the error</param>
    /// <param name="posNumber">The position of the error in its line</param>
    /// <param name="source">The source of the error</param>
    /// <param name="message">The error's message</param>
    /// <param name="xml">The offending xml object</param>
    /// <param name="address">The address the error refers to</param>
    public XmlDatabaseIssue(
      XmlDatabaseIssueType type,
      int? lineNumber,
      int? posNumber,
      string source,
      string message,
      XObject xml,
      string address)
    {
      // This is the only constructor that keeps line and position, so copies that must preserve
      // location have to come through here.
      this.Type     = type;
      this.Message  = message;
      this.Xml      = xml;
      this.Source   = source;
      this.Address  = address;

      dx = lineNumber;
      dy = posNumber;
    }
  }
}
