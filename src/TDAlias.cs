/*
 * Parses a comma-separated field list into name and alias pairs, upper-casing the whole input
 * first.
 */
namespace RaldaNo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class TDAlias
    {
        public string FieldName { get; set; }
        public string FieldAlias { get; set; }

        private static readonly char[] charsToTrim = new char[] { '\r', '\n', '\t', ' ', '\"', '[', ']' };

        public static List<TDAlias> GetAliasesList(string value)
        {
            // value could be :
            //    [FIELD1] AS ALIAS1,
            //    FIELD1 AS ALIAS1,
            //    FIELD1 ALIAS1,                    

            List<TDAlias> aliases = new List<TDAlias>();

            if (string.IsNullOrEmpty(value))
                return aliases;

            // Example: "[f1] AS a1, f2 b2, f3" gives "[F1] AS A1", " F2 B2" and " F3", which
            // become F1:A1, F2:B2 and F3:F3.
            List<string> fields = new List<string>(value.ToUpper().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            foreach (string rawField in fields)
            {
                if (string.IsNullOrEmpty(rawField))
                    continue;

                // clear the String
                string[] fieldAlias = rawField.Trim(charsToTrim).Split(new string[] { " AS ", " " }, StringSplitOptions.RemoveEmptyEntries);
                // A piece made only of trimmed characters, such as "[]", splits into nothing and
                // is skipped.
                if (!fieldAlias.Any())
                    continue;

                TDAlias da = new TDAlias();
                da.FieldName = fieldAlias[0].Trim(charsToTrim);
                // The last part is taken as the alias, so extra spaces between name and alias do
                // no harm.
                da.FieldAlias = (fieldAlias.Length > 1) ? fieldAlias[fieldAlias.Length - 1].Trim(charsToTrim) : da.FieldName;

                aliases.Add(da);
            }

            return aliases;
        }

        public override string ToString()
        {
            return $"{FieldName} : {FieldAlias}";
        }
    }
}
