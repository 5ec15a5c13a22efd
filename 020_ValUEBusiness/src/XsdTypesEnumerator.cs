/*
 * Walks a compiled XML schema and builds lookup tables: simple-typed elements become VariableInfo
 * entries keyed by slash path, and complex-typed elements become ParameterGroupInfo entries with
 * their attribute info. The Visit overloads recurse through elements and group particles, with
 * _pathStack tracking the open element path and _visitingTypes preventing re-entry into a complex
 * type already being expanded. Both dictionaries keep the first entry registered for a path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Schema;

namespace ValUE.Business
{
    public class VariableInfo
    {
        public string TypeName { get; internal set; }
        public string DefaultValue { get; internal set; }
        public string[] PredefinedValues { get; internal set; }
        public string Description { get; internal set; }
        /// <summary>
        /// Defaults to the blank validator, so entries built without a pattern still have a
        /// validator.
        /// </summary>
        public IDtsiPropertyValidator Validator { get; internal set; } = new DtsiPropertyBlankValidator();
    }
    public class AttributeInfo
    {
        public string Name { get; internal set; }
        /// <summary>
        /// When filled by GetUnitAddressAttributeInfo, Min is inclusive and Max is exclusive; other
        /// attribute kinds leave both at zero.
        /// </summary>
        public int Min { get; internal set; }
        public int Max { get; internal set; }
    }
    public class ParameterGroupInfo
    {
        public string Name { get; internal set; }
        public List<AttributeInfo> Attributes { get; internal set; }
    }

    public class XsdTypesEnumerator
    {
        public Dictionary<string, VariableInfo> EntitiesTypes { get; } = new Dictionary<string, VariableInfo>();
        public Dictionary<string, ParameterGroupInfo> GroupsTypes { get; } = new Dictionary<string, ParameterGroupInfo>();
        /// <summary>
        /// Holds the names of the complex elements currently open, innermost on top.
        /// </summary>
        private Stack<string> _pathStack = new Stack<string>();
        private HashSet<XmlSchemaComplexType> _visitingTypes = new HashSet<XmlSchemaComplexType>();

        /// <summary>
        /// Dispatches on the runtime type; any other kind of schema object is skipped.
        /// </summary>
        public void Visit(XmlSchemaObject element)
        {
            switch (element)
            {
                case XmlSchemaAny any:
                    Visit(any);
                    break;
                case XmlSchemaElement schemaElement:
                    Visit(schemaElement);
                    break;
                case XmlSchemaGroupBase group:
                    Visit(group);
                    break;
            }
        }

        public void Visit(XmlSchemaElement element)
        {
            // ElementSchemaType is a post-compilation property, so the schema must be compiled
            // before visiting; elements whose type is neither simple nor complex are ignored.
            var schemaType = element.ElementSchemaType;
            switch (schemaType)
            {
                case XmlSchemaSimpleType _:
                    VisitSimpleTypeElement(element);
                    break;
                case XmlSchemaComplexType _:
                    VisitComplexTypeElement(element);
                    break;
            }
        }

        private void VisitSimpleTypeElement(XmlSchemaElement element)
        {
            string elementName = element.Name;
            // Reverse puts the root first and Skip(1) drops the root element's name, so with dts
            // and csisnk open, a child named mode gets the key csisnk/mode.
            var elementXPath = String.Join("/", _pathStack.Reverse().Skip(1).Concat(new[] { elementName }));

            // An element seen again under the same path keeps its first VariableInfo.
            if (!EntitiesTypes.ContainsKey(elementXPath))
            {
                var schemaTypeInfo = element.ElementSchemaType as XmlSchemaSimpleType;
                var typeName = schemaTypeInfo.Name;
                var defValue = element.DefaultValue;
                var predefValues = new string[] { };
                var typeRestriction = schemaTypeInfo.Content as XmlSchemaSimpleTypeRestriction;
                if (typeRestriction != null)
                {
                    // Enumeration facets become the allowed values with surrounding double quotes
                    // removed, so a quoted facet value "auto" is stored as auto.
                    predefValues = typeRestriction.Facets.OfType<XmlSchemaEnumerationFacet>()
                        .Select(e => e.Value.Trim('"')).ToArray();
                }
                var description = GetElementDescription(element);
                var validator = GetValidator(schemaTypeInfo);
                var variableInfo = new VariableInfo { TypeName = typeName, DefaultValue = defValue, PredefinedValues = predefValues, Description = description, Validator = validator };

                EntitiesTypes.Add(elementXPath, variableInfo);
            }
        }

        private string GetElementDescription(XmlSchemaElement element)
        {
            // Collects the documentation items of the element's own annotation as text lines; the
            // loop body runs at most once, and unlike GetAnnotation it leaves appinfo out.
            var docs = new StringBuilder();
            var annotation = element?.Annotation;
            while (annotation != null)
            {
                var items = annotation?.Items ?? new XmlSchemaObjectCollection(); ;
                foreach (XmlSchemaObject item in items)
                {
                    var doc = item as XmlSchemaDocumentation;
                    if (doc != null)
                        docs.AppendLine(String.Join(Environment.NewLine, doc.Markup.Select(i => i.InnerText)));
                }
                break;
            }
            return docs.ToString();
        }

        private IDtsiPropertyValidator GetValidator(XmlSchemaSimpleType typeInfo)
        {
            // Reads a facet's annotation like GetElementDescription does, but also includes
            // appinfo markup.
            string GetAnnotation(XmlSchemaFacet facet)
            {
                var annotation = facet?.Annotation;
                var docs = new StringBuilder();
                while (annotation != null)
                {
                    var items = annotation?.Items ?? new XmlSchemaObjectCollection(); ;
                    foreach (XmlSchemaObject item in items)
                    {
                        var doc = item as XmlSchemaDocumentation;
                        if (doc != null)
                            docs.AppendLine(String.Join(Environment.NewLine, doc.Markup.Select(x => x.InnerText)));
                        var appInfo = item as XmlSchemaAppInfo;
                        if (appInfo != null)
                            docs.AppendLine(String.Join(Environment.NewLine, appInfo.Markup.Select(x => x.InnerText)));
                    }
                    break;
                }
                return docs.ToString();
            }

            IDtsiPropertyValidator validator = new DtsiPropertyBlankValidator();
            // The dtstring type keeps the blank validator; any other type gets a regex validator
            // only if its content is a restriction.
            if (typeInfo.Name != "dtstring")
            {
                var typeRestriction = typeInfo.Content as XmlSchemaSimpleTypeRestriction;
                if (typeRestriction != null)
                {
                    var patterns = typeRestriction.Facets.OfType<XmlSchemaPatternFacet>();
                    var pattern = "";
                    var description = "";
                    // If several pattern facets exist, the last one's pattern and description win;
                    // with none, the regex validator gets empty strings.
                    foreach (var pattern1 in patterns)
                    {
                        // Leading < and ^ and trailing > and $ characters are stripped before
                        // anchors are added, so both <^[0-9]+$> and [0-9]+ become ^[0-9]+$.
                        pattern = "^" + pattern1.Value.TrimStart(new[] { '<', '^' }).TrimEnd(new[] { '>', '$' }) + "$";
                        description = GetAnnotation(pattern1);
                    }
                    validator = new DtsiPropertyRegexValidator(pattern, description);
                }
            }

            return validator;
        }

        private void VisitComplexTypeElement(XmlSchemaElement element)
        {
            var typeInfo = element.ElementSchemaType as XmlSchemaComplexType;
            if (typeInfo != null)
            {
                var name = element.Name;
                // The name is pushed before the path is built, so the group's key includes its own
                // name but not the root's: the root's key is empty and its child csisnk gets
                // csisnk.
                _pathStack.Push(name);

                var path = String.Join("/", _pathStack.Reverse().Skip(1));

                // Attribute info is built even when the path is already registered, but it is only
                // stored for a new group.
                var attributes = typeInfo.AttributeUses.Values.OfType<XmlSchemaAttribute>().Select(i => GetAttrInfo(i)).ToList();

                if (!GroupsTypes.ContainsKey(path))
                {
                    var groupInfo = new ParameterGroupInfo { Name = name, Attributes = attributes };
                    GroupsTypes.Add(path, groupInfo);
                }

                // Add fails when this complex type is already being expanded higher up the path,
                // which stops endless recursion through recursive types; the group entry is still
                // recorded, and removing the type afterwards lets other branches expand it again.
                if (_visitingTypes.Add(typeInfo))
                {
                    Visit(typeInfo.ContentTypeParticle);
                    _visitingTypes.Remove(typeInfo);
                }

                // Popping here keeps the stack balanced for the siblings visited after this
                // element.
                _pathStack.Pop();
            }
        }

        private AttributeInfo GetAttrInfo(XmlSchemaAttribute attr)
        {
            AttributeInfo info = null;
            // Chooses the info builder by attribute name; unlisted names get only the name, with
            // Min and Max left at zero.
            switch (attr.Name)
            {
                case "address-cells":
                case "size-cells": info = GetCellsAttributeInfo(attr); break;
                case "address":
                case "index-address": info = GetUnitAddressAttributeInfo(attr); break;
                case "label": info = GetLabelAttributeInfo(attr); break;
                default: info = new AttributeInfo { Name = attr.Name }; break;
            }
            return info;
        }

        private AttributeInfo GetCellsAttributeInfo(XmlSchemaAttribute attr)
        {
            var typeRestriction = attr.AttributeSchemaType.Content as XmlSchemaSimpleTypeRestriction;
            if (typeRestriction != null)
            {
                foreach (var facet in typeRestriction.Facets)
                {
                }
            }
            return new AttributeInfo { Name = attr.Name };
        }

        private AttributeInfo GetUnitAddressAttributeInfo(XmlSchemaAttribute attr)
        {
            // Converts range facets to an inclusive Min and an exclusive Max: minExclusive 0 gives
            // Min 1, and maxInclusive 15 gives Max 16, just as maxExclusive 16 does. Missing
            // facets leave zero, and Convert.ToInt32 throws on facet values that are not integers.
            var typeInfo = attr.AttributeSchemaType;
            var min = 0;
            var max = 0;

            var typeRestriction = typeInfo.Content as XmlSchemaSimpleTypeRestriction;
            if (typeRestriction != null)
            {
                foreach (var facet in typeRestriction.Facets)
                {
                    switch (facet)
                    {
                        case XmlSchemaMinInclusiveFacet minFacet: min = Convert.ToInt32(minFacet.Value); break;
                        case XmlSchemaMinExclusiveFacet minFacet: min = Convert.ToInt32(minFacet.Value) + 1; break;
                        case XmlSchemaMaxInclusiveFacet minFacet: max = Convert.ToInt32(minFacet.Value) + 1; break;
                        case XmlSchemaMaxExclusiveFacet minFacet: max = Convert.ToInt32(minFacet.Value); break;
                    }
                }
            }

            return new AttributeInfo { Name = attr.Name, Min = min, Max = max };
        }

        private AttributeInfo GetLabelAttributeInfo(XmlSchemaAttribute attr)
        {
            return new AttributeInfo { Name = attr.Name };
        }

        /// <summary>
        /// Sequences, choices and all-groups are expanded item by item in schema order under the
        /// current path.
        /// </summary>
        public void Visit(XmlSchemaGroupBase element)
        {
            foreach (var item in element.Items)
                Visit(item);
        }

        /// <summary>
        /// Wildcard content adds no entries.
        /// </summary>
        public void Visit(XmlSchemaAny element)
        {
        }
    }
}
