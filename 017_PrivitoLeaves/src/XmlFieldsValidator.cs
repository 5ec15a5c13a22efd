/*
 * Parses a Fields fragment and returns its problems as issues instead of throwing. Each step runs
 * only if the one before passed: well-formed XML, then a root named Fields, then schema
 * validation, then building a field layout from the root.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Privito.Leaves.Fields;

namespace Privito.Leaves
{
    /// <summary>
    /// Checks a Fields fragment of a leaf: well-formed, valid against the leaf database schema and
    /// readable as a field layout.
    /// </summary>
    public static class XmlFieldsValidator
    {
        public static IEnumerable<XmlDatabaseIssue> Validate(string fieldsXml)
        {
            var issues = new XmlDatabaseIssueCollection();
            XDocument doc;
            try
            {
                doc = XDocument.Parse(fieldsXml);
            }
            catch (Exception ex)
            {
                issues.AddError(ex.Message);
                return issues;
            }

            // XName compares with the plain string as a name without a namespace, so a namespaced
            // Fields root is reported here.
            if (doc.Root.Name != "Fields")
                issues.AddError($"Root element Fields expected, found {doc.Root.Name}", doc.Root);
            else if (XmlDatabaseValidator.ValidateXsd(doc, issues))
            {
                try
                {
                    // The layout is built only to see whether its constructor throws; the object
                    // is discarded.
                    new FieldsDefinition(doc.Root);
                }
                catch (Exception ex)
                {
                    issues.AddError(ex.Message, doc.Root);
                }
            }
            return issues;
        }
    }
}
