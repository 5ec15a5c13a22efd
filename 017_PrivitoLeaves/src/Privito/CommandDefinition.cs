/*
 * Describes one command read from an XML element: its category, names, numeric code, parameter and
 * return field layouts, and info text. Deserialize fills every property in one pass. It reads the
 * scalar values through XmlData and hands the nested Parameter/Fields and Return/Fields elements
 * to ParseFields.
 */
using System.Xml.Linq;
using Privito.Common;
using Privito.Leaves;
using Privito.Leaves.Fields;

namespace Privito
{
    namespace Commands
    {
        public class CommandDefinition
        {
            public string   Category      { get; set; }
            public string   Name          { get; set; }
            public string   FunctionName  { get; set; }
            public ushort   Code          { get; set; }

            public IFieldsDefinition    ParameterFields     { get; set; }
            public IFieldsDefinition    ReturnFields        { get; set; }

            public string               Info                { get; set; }

            /// <summary>
            /// 커맨드 정의를 XML 문서에서 복원합니다.
            /// </summary>
            /// <param name="xml">커맨드 정의를 담은 XML</param>
            public void Deserialize(XElement xml)
            {
                var data        = new XmlData(xml);

                Category        = data.Get<string>("Category", null);
                Name            = data.Get<string>("Name", null);
                FunctionName    = data.Get<string>("FunctionName", null);
                // Code is the key CommandDatabase indexes commands by, so each command element in
                // a file needs a distinct value.
                Code            = data.Get<ushort>("Code", null);

                // A missing Parameter or Fields element gives an empty FieldsDefinition instead of
                // null, so callers can use ParameterFields and ReturnFields without null checks.
                ParameterFields = ParseFields(xml.Element("Parameter")?.Element("Fields"));
                ReturnFields    = ParseFields(xml.Element("Return")?.Element("Fields"));

                Info            = ParseInfo(xml.Element("Info"));
            }

            private IFieldsDefinition ParseFields(XElement fields)
            {
                if (null == fields)
                    return new FieldsDefinition();
                return new FieldsDefinition(fields);
            }

            private string ParseInfo(XElement info)
            {
                // A missing Info element yields an empty string, so Info is never left null after
                // Deserialize.
                return info?.Value?.ToString() ?? "";
            }
        }
    }
}
