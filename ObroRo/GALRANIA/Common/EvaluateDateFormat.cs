namespace GALRANIA.Common
{
    /// <summary>
    /// The date format of the index values: the tokens DD, MM and YYYY that Utilities.ToDate reads,
    /// and the separators between them. It has no placeholders.
    /// </summary>
    internal class EvaluateDateFormat : EvaluateText
    {
        /// <summary>
        /// Single shared instance. UpdateMenu changes its options' Ids in place.
        /// </summary>
        internal static readonly EvaluateDateFormat Instance = new EvaluateDateFormat();

        /// <summary>
        /// No option has a Tag, so Localize and Normalize never replace anything and OptionValue is
        /// never called. "Clear" has an empty Value, so UpdateText empties the box.
        /// </summary>
        private readonly EvaluateOption[] m_Options =
        {
            new EvaluateOption(null, null, "Day (DD)", "DD", "Two digits.", string.Empty, true),
            new EvaluateOption(null, null, "Month (MM)", "MM", "Two digits.", string.Empty, true),
            new EvaluateOption(null, null, "Year (YYYY)", "YYYY", "Four digits.", string.Empty, true),
            new EvaluateOption(null, null, string.Empty, string.Empty, string.Empty, string.Empty),
            new EvaluateOption("Separator", null, "Period (.)", ".", string.Empty, string.Empty, true),
            new EvaluateOption("Separator", null, "Hyphen (-)", "-", string.Empty, string.Empty, true),
            new EvaluateOption("Separator", null, "Slash (/)", "/", string.Empty, string.Empty, true),
            new EvaluateOption("Separator", null, "Space", " ", string.Empty, string.Empty, true),
            new EvaluateOption(null, null, string.Empty, string.Empty, string.Empty, string.Empty),
            new EvaluateOption(null, null, "Clear", string.Empty, "Empties the date format.", string.Empty, true),
        };

        private EvaluateDateFormat()
        {
        }

        internal override string Label()
        {
            return "Date format";
        }

        internal override EvaluateOption[] Options()
        {
            return m_Options;
        }

        internal override Syntax SyntaxCheck()
        {
            return Syntax.Text;
        }

        /// <summary>
        /// Every tag is unknown here.
        /// </summary>
        internal override string OptionValue(string tag, bool allowAllFields)
        {
            return null;
        }
    }
}
