/*
 * Gathers XmlDatabaseIssue records in the order they are added. The helpers either fix the type
 * (Fatal, Error or Warning) or add an issue only when a condition holds. Every path builds a new
 * XmlDatabaseIssue and appends it to one list. AddRange copies each incoming issue field by field,
 * including line and position. Enumeration is only reachable through the interfaces, which foreach
 * and LINQ both use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Privito.Leaves
{
  public class XmlDatabaseIssueCollection : IEnumerable<XmlDatabaseIssue>
  {
    private List<XmlDatabaseIssue> _issues = new List<XmlDatabaseIssue>();

    public void AddFatalIf(bool condition, string message)
    {
      AddIf(condition, XmlDatabaseIssueType.Fatal, message);
    }

    public void AddErrorIf(bool condition, string message)
    {
      AddIf(condition, XmlDatabaseIssueType.Error, message);
    }

    /// <summary>
    /// When condition is false nothing is recorded, so the cost is only the message argument
    /// already built by the caller.
    /// </summary>
    public void AddIf(bool condition, XmlDatabaseIssueType type, string message, XObject xml = null)
    {
      if (condition)
        Add(type, message, xml);
    }

    public void AddFatal(string message, XObject xml = null)
    {
      Add(XmlDatabaseIssueType.Fatal, message, xml);
    }

    public void AddError(string message, XObject xml = null)
    {
      Add(XmlDatabaseIssueType.Error, message, xml);
    }

    /// <summary>
    /// The address comes first here but is passed last to the five-argument Add, which stores it on
    /// the issue.
    /// </summary>
    public void AddError(string address, string source, string message, XObject xml = null)
    {
      Add(XmlDatabaseIssueType.Error, source, message, xml, address);
    }

    public void AddWarning(string message, XObject xml = null)
    {
      Add(XmlDatabaseIssueType.Warning, message, xml);
    }

    public void AddRange(XmlDatabaseIssueCollection errors)
    {
      // A null argument falls back to an empty collection, so nothing is added. Issues are rebuilt
      // rather than shared, so later changes to the source list do not affect this one.
      foreach (var error in errors ?? new XmlDatabaseIssueCollection())
        Add(error.Type, error.LineNumber, error.PosNumber, error.Source, error.Message, error.Xml, error.Address);
    }

    public void AddRange(IEnumerable<XmlDatabaseIssue> errors)
    {
      // The same null fallback applies to any sequence, for example the result of a LINQ filter
      // over another collection.
      foreach(var error in errors ?? new XmlDatabaseIssueCollection())
        Add(error.Type, error.LineNumber, error.PosNumber, error.Source, error.Message, error.Xml, error.Address);
    }

    public void Add(XmlDatabaseIssueType type, string message, XObject xml = null)
    {
      _issues.Add(new XmlDatabaseIssue(type, message, xml));
    }

    public void Add(XmlDatabaseIssueType type, string source, string message, XObject xml = null)
    {
      _issues.Add(new XmlDatabaseIssue(type, source, message, xml));
    }

    public void Add(XmlDatabaseIssueType type, string source, string message, XObject xml = null, string address = null)
    {
      _issues.Add(new XmlDatabaseIssue(type, source, message, xml, address));
    }
    /// <summary>
    /// The only overload that keeps line and position, which is why both AddRange methods use it.
    /// </summary>
    public void Add(XmlDatabaseIssueType type, int? lineNumber, int? posNumber, string source, string message, XObject xml = null, string address = null)
    {
      _issues.Add(new XmlDatabaseIssue(type, lineNumber, posNumber, source, message, xml, address));
    }

    /// <summary>
    /// Removes every issue; instances already handed out keep their values.
    /// </summary>
    public void Clear()
    {
      _issues.Clear();
    }

    IEnumerator<XmlDatabaseIssue> IEnumerable<XmlDatabaseIssue>.GetEnumerator()
    {
      return _issues.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return _issues.GetEnumerator();
    }
  }
}
