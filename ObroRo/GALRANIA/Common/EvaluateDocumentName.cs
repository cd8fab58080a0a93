using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GALRANIA.Common.Kofax;

namespace GALRANIA.Common
{
    /// <summary>
    /// The document name: a repository path ("folder/name") made of text and placeholders for the
    /// batch, the document, the batch start, the current time and the index field values.
    /// </summary>
    internal class EvaluateDocumentName : EvaluateText
    {
        /// <summary>
        /// How many index field options the menu holds; only those of existing fields show.
        /// </summary>
        private const int IndexFieldCount = 50;

        /// <summary>
        /// Single shared instance. Evaluate stores each document's values in fields before
        /// resolving, so calls must not overlap.
        /// </summary>
        internal static readonly EvaluateDocumentName Instance = new EvaluateDocumentName();

        private readonly EvaluateOption[] m_Options;

        private string m_BatchName = string.Empty;
        private DateTime m_BatchStart;
        private int m_DocumentNumber;
        private int m_PageCount;
        private DateTime m_Now;
        private KfxIndexValue[] m_IndexValues = new KfxIndexValue[0];

        /// <summary>
        /// List order sets menu order and Ids. Batch start tags are "&lt;BatchStart" plus the part
        /// name, e.g. "&lt;BatchStartYear&gt;" shown as "{Batch start year}". Current-time tags are
        /// the bare "&lt;Year&gt;", shown as "{Year}".
        /// </summary>
        private EvaluateDocumentName()
        {
            var options = new List<EvaluateOption>
            {
                new EvaluateOption(null, null, "Batch name", "{Batch name}", "The name of the batch.", "<BatchName>", true),
                new EvaluateOption(null, null, "Document number", "{Document number}", "The number of the document in the batch, from 1.", "<DocumentNumber>", true),
                new EvaluateOption(null, null, "Page count", "{Page count}", "The number of pages of the document.", "<PageCount>", true),
                new EvaluateOption(null, null, string.Empty, string.Empty, string.Empty, string.Empty),
            };
            foreach (bool batchStart in new[] { true, false })
            {
                string menu = batchStart ? "Batch start" : "Current date and time";
                foreach (string[] part in new[] { new[] { "Year", "Year (YYYY)", "Four digits." }, new[] { "Month", "Month (MM)", "Two digits." }, new[] { "Day", "Day (DD)", "Two digits." }, new[] { "Hour", "Hour (hh)", "Two digits, 00 to 23." }, new[] { "Minute", "Minute (mm)", "Two digits." }, new[] { "Second", "Second (ss)", "Two digits." } })
                {
                    options.Add(new EvaluateOption(menu, null, part[1], batchStart ? "{Batch start " + part[0].ToLowerInvariant() + "}" : "{" + part[0] + "}", part[2], batchStart ? "<BatchStart" + part[0] + ">" : "<" + part[0] + ">", true));
                }
            }
            // The fifty index options appear only for fields that exist, because Caption returns
            // empty for Ids past the field count.
            for (int i = 1; i <= IndexFieldCount; i++)
            {
                options.Add(new EvaluateOption("Index fields", null, "Index field " + i, "{Index field " + i + "}", "The value of this index field.", "<IndexValue" + i + ">", true));
            }
            options.Add(new EvaluateOption(null, null, string.Empty, string.Empty, string.Empty, string.Empty));
            // Declared as "\" but converted to "/" by UnixPath. It is kept because the
            // lone-backslash exclusion applies only to Text syntax.
            options.Add(new EvaluateOption(null, null, "Folder separator", @"\", "Puts the document into a subfolder.", string.Empty, true));
            options.Add(new EvaluateOption(null, null, "Clear", string.Empty, "Empties the document name.", string.Empty, true));
            m_Options = options.ToArray();
        }

        internal override string Label()
        {
            return "Document name";
        }

        internal override EvaluateOption[] Options()
        {
            return m_Options;
        }

        /// <summary>
        /// Backslashes become '/' in menus, display text and results. A result ending in '/' is
        /// rejected.
        /// </summary>
        internal override Syntax SyntaxCheck()
        {
            return Syntax.UnixPath;
        }

        /// <summary>
        /// Resolves a normalized document name with the values of one document.
        /// </summary>
        internal string Evaluate(string text, string batchName, DateTime batchStart, int documentNumber, int pageCount, DateTime now, KfxIndexValue[] indexValues)
        {
            m_BatchName = batchName;
            m_BatchStart = batchStart;
            m_DocumentNumber = documentNumber;
            m_PageCount = pageCount;
            m_Now = now;
            // Null is treated as no fields, so any index tag then throws in GetValue.
            m_IndexValues = indexValues ?? new KfxIndexValue[0];
            return Evaluate(text);
        }

        internal override string OptionValue(string tag, bool allowAllFields)
        {
            // An N outside 1 to 50 falls through to the switch and returns null, which Evaluate
            // rejects.
            if (tag.StartsWith("<IndexValue") && tag.EndsWith(">") && int.TryParse(tag.Substring(11, tag.Length - 12), out int indexFieldNumber) && 1 <= indexFieldNumber && indexFieldNumber <= IndexFieldCount)
                return GetValue(m_IndexValues, indexFieldNumber - 1, allowAllFields);

            bool batchStart = tag.StartsWith("<BatchStart");
            DateTime date = batchStart ? m_BatchStart : m_Now;
            // "<BatchStart" is 11 characters, so "<BatchStartYear>" maps to "<Year>" but with the
            // batch start date.
            switch (batchStart ? "<" + tag.Substring(11) : tag)
            {
                // A batch start prefix on a non-date tag, e.g. "<BatchStartBatchName>", returns
                // null.
                case "<BatchName>": return batchStart ? null : m_BatchName;
                case "<DocumentNumber>": return batchStart ? null : m_DocumentNumber.ToString(CultureInfo.InvariantCulture);
                case "<PageCount>": return batchStart ? null : m_PageCount.ToString(CultureInfo.InvariantCulture);
                case "<Year>": return date.ToString("yyyy", CultureInfo.InvariantCulture);
                case "<Month>": return date.ToString("MM", CultureInfo.InvariantCulture);
                case "<Day>": return date.ToString("dd", CultureInfo.InvariantCulture);
                // "HH" is the 24-hour clock, 00 to 23, matching the help text.
                case "<Hour>": return date.ToString("HH", CultureInfo.InvariantCulture);
                case "<Minute>": return date.ToString("mm", CultureInfo.InvariantCulture);
                case "<Second>": return date.ToString("ss", CultureInfo.InvariantCulture);
                default: return null;
            }
        }
    }
}
