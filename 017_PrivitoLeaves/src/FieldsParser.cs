/*
 * Wraps a fields XML string after checking it with XmlFieldsValidator. Parse throws one exception
 * that joins every validation message with newlines; otherwise it keeps the text unchanged, and
 * ToString returns it.
 */
using System;
using System.Linq;

namespace Privito.Leaves {
    public class FieldsParser {
        private string Entity;

        public FieldsParser(string fields) {
            this.Entity = fields;
        }

        public override string ToString() {
            return Entity;
        }

        public static FieldsParser Parse(string xml) {
            var errors = XmlFieldsValidator.Validate(xml);

            if (errors.Any()) {
                throw new Exception(string.Join("\n", errors.Select(e => e.Message)));
            }
            return new FieldsParser(xml);
        }
    }
}
