/*
 * Builds context menus of insertable options for text fields and converts text between three
 * forms. The internal form alternates quoted literals with bare tags such as <IndexValue1>. The
 * display form shows each tag as its option value, or as a {@Name} index-field placeholder.
 * Evaluate resolves internal text into the final string. A concrete EvaluateText supplies the
 * options, the syntax mode and the value of each tag. UpdateMenu must run before Localize and
 * Normalize can handle index-field placeholders, because only UpdateMenu assigns option Ids and
 * ShowValue.
 */
using System;
using System.Windows.Forms;
using GALRANIA.Common.Kofax;
using Kofax.ReleaseLib;

namespace GALRANIA.Common
{
    /// <summary>
    /// Describes one option. Id is -1 for entries that are not menu items, and UpdateMenu later
    /// renumbers the items from 0. ShowValue stays empty until UpdateShow finds a matching index
    /// field.
    /// </summary>
    internal class EvaluateOption
    {
        internal string Menu;
        internal string SubMenu;
        internal string Text;
        internal string Help;
        internal string Tag;
        internal string Value;
        internal int Id;
        internal string ShowValue;

        internal EvaluateOption(string menu, string subMenu, string text, string value, string help, string tag, bool menuItem)
        {
            Menu = menu;
            SubMenu = subMenu;
            Text = text;
            Value = value;
            Help = help;
            Tag = tag;
            Id = menuItem ? 0 : -1;
            ShowValue = string.Empty;
        }

        internal EvaluateOption(string menu, string subMenu, string text, string value, string help, string tag)
            : this(menu, subMenu, text, value, help, tag, false)
        {
        }

        /// <summary>
        /// Copies every field, including the assigned Id and ShowValue, but swaps in a new Value.
        /// UpdateMenu uses it to store the separator-converted value on each menu item.
        /// </summary>
        internal EvaluateOption(EvaluateOption option, string value)
            : this(option.Menu, option.SubMenu, option.Text, value, option.Help, option.Tag)
        {
            Id = option.Id;
            ShowValue = option.ShowValue;
        }

        /// <summary>
        /// For index-field tags, the caption becomes the field name at position Id minus
        /// firstIndexFieldId. For example, with firstIndexFieldId 5 and Id 7 it uses field 2. If
        /// that name is empty, the method falls back to Text.
        /// </summary>
        internal string Caption(int firstIndexFieldId, KfxIndexValue[] indexFields)
        {
            if (Tag.StartsWith("<IndexValue"))
            {
                // This catches options that lie beyond the available index fields. They get an
                // empty caption, which makes UpdateMenu leave them out of the menu.
                if (firstIndexFieldId + indexFields.Length <= Id)
                    return string.Empty;

                string sIndexFieldLabel = Utilities.GetIndexField(indexFields, Id - firstIndexFieldId).Name;

                if (!string.IsNullOrEmpty(sIndexFieldLabel))
                    return sIndexFieldLabel;
            }
            return Text;
        }

        internal void UpdateShow(KfxIndexValue[] indexFields)
        {
            if (Tag.StartsWith("<IndexValue"))
            {
                ShowValue = string.Empty;
                // The prefix "<IndexValue" is 11 characters long, and the trailing '>' is cut off.
                // So "<IndexValue3>" gives "3", and with field 3 named Invoice, ShowValue becomes
                // "{@Invoice}". A tag whose middle part is not a number makes Convert.ToInt32
                // throw.
                int indexFieldTagNo = Convert.ToInt32(Tag.Substring(11, Tag.Length - 12));
                // Numbers outside 1..indexFields.Length leave ShowValue empty, so Localize and
                // Normalize fall back to Value.
                if (0 < indexFieldTagNo && indexFieldTagNo <= indexFields.Length)
                    ShowValue = $"{{@{indexFields[indexFieldTagNo - 1].Name}}}";
            }
        }
    }

    /// <summary>
    /// Subclasses define the tag vocabulary. Options lists the entries in menu order, and
    /// OptionValue resolves a tag, returning null when the tag can't be evaluated.
    /// </summary>
    internal abstract class EvaluateText
    {
        internal abstract string Label();
        internal abstract EvaluateOption[] Options();
        internal abstract Syntax SyntaxCheck();
        internal abstract string OptionValue(string tag, bool allowAllFields);

        internal enum Syntax
        {
            Text,
            WindowsPath,    // e.g. C:\test
            UnixPath        // e.g. /user/bin
        }

        /// <summary>
        /// Passes an empty index-field array. As a result, no index-field option gets a ShowValue,
        /// and every index-field option beyond the first gets an empty caption.
        /// </summary>
        internal void UpdateMenu(ContextMenuStrip menu, EventHandler clickHandler)
        {
            UpdateMenu(menu, clickHandler, new KfxIndexValue[0]);
        }

        /// <summary>
        /// Makes two passes over Options(). The first pass throws if any tagged option resolves to
        /// null. The second pass numbers the options and adds the menu items. The nesting comes
        /// from Menu and SubMenu, and only consecutive options with the same names share a
        /// drop-down. A repeated name that is not adjacent creates a second drop-down with that
        /// name.
        /// </summary>
        internal void UpdateMenu(ContextMenuStrip menu, EventHandler clickHandler, KfxIndexValue[] indexFields)
        {
            // Validity check
            foreach (EvaluateOption option in Options())
            {
                // Dummy evaluation - letting the function handle it's dependencies
                if (!string.IsNullOrEmpty(option.Tag) && null == OptionValue(option.Tag, true))
                    throw new Exception(string.Format("Setup menu {0}: option {1} can't be evaluated", Label(), option.Tag));
            }

            // Clear menus
            ToolStripMenuItem[] subMenu = new ToolStripMenuItem[2];

            // Rebuild menus
            var separatorPending = false;
            // Ids are written back onto the option objects, and they advance even when no menu or
            // handler is given. So a call with a null menu still numbers the options.
            int nextId = 0;
            // Stays -1 until the option tagged <IndexValue1> is reached, so Caption measures
            // index-field positions from that option's Id.
            int firstIndexFieldId = -1;
            foreach (EvaluateOption option in Options())
            {
                // A non-item option without a tag acts as a separator marker. A non-item option
                // with a tag is skipped and adds nothing to the menu.
                if (0 > option.Id)
                {  // Exclude top level options not a menu item
                    if (string.IsNullOrEmpty(option.Tag))
                        separatorPending = true;
                }
                else
                {
                    // In Text mode, an option whose value is a lone backslash gets no Id and does
                    // not clear a pending separator.
                    if (!(@"\" == option.Value && Syntax.Text == SyntaxCheck()))  // No single \ options for Text
                    {
                        option.Id = nextId++;

                        option.UpdateShow(indexFields);

                        if ("<IndexValue1>" == option.Tag)
                            firstIndexFieldId = option.Id;

                        string menuCaption = option.Caption(firstIndexFieldId, indexFields);
                        string menuValue = option.Value;
                        switch (SyntaxCheck())
                        {
                            case Syntax.WindowsPath:
                                menuCaption = menuCaption.Replace('/', '\\');
                                menuValue = menuValue.Replace('/', '\\');
                                break;
                            case Syntax.UnixPath:
                                menuCaption = menuCaption.Replace('\\', '/');
                                menuValue = menuValue.Replace('\\', '/');
                                break;
                            case Syntax.Text:
                                break;
                        }

                        // The separator flag is cleared below even when no item is added here, for
                        // example when the caption is empty.
                        if (null != menu && null != clickHandler && !string.IsNullOrEmpty(menuCaption))
                        {
                            ToolStripMenuItem menuItem = new ToolStripMenuItem(menuCaption)
                            {
                                Tag = new EvaluateOption(option, menuValue)
                            };
                            menuItem.Click += clickHandler;
                            // A separator is added only before a top-level item or before a newly
                            // opened first-level drop-down. It never goes inside a drop-down.
                            if (string.IsNullOrEmpty(option.Menu))
                            {
                                if (separatorPending)
                                    menu.Items.Add(new ToolStripSeparator());
                                menu.Items.Add(menuItem);
                            }
                            else if (string.IsNullOrEmpty(option.SubMenu))
                            {
                                // Opening a new first-level drop-down resets the current
                                // second-level one. This prevents a SubMenu with the same name
                                // under the previous Menu from being reused.
                                if (null == subMenu[0] || subMenu[0].Text != option.Menu)
                                {
                                    subMenu[0] = new ToolStripMenuItem(option.Menu);
                                    subMenu[1] = null;
                                    if (separatorPending)
                                        menu.Items.Add(new ToolStripSeparator());
                                    menu.Items.Add(subMenu[0]);
                                }
                                subMenu[0].DropDownItems.Add(menuItem);
                            }
                            else
                            {
                                // This branch expects subMenu[0] to be set by an earlier option. A
                                // SubMenu entry that appears before any Menu entry would fail on
                                // subMenu[0].
                                if (null == subMenu[1] || subMenu[1].Text != option.SubMenu)
                                {
                                    subMenu[1] = new ToolStripMenuItem(option.SubMenu);
                                    subMenu[0].DropDownItems.Add(subMenu[1]);
                                }
                                subMenu[1].DropDownItems.Add(menuItem);
                            }
                        }
                        separatorPending = false;
                    }
                }
            }
        }

        // Translate from internal to display
        internal string Localize(string text)
        {
            // replace tags with display text
            string replaced = text.Replace("\"", "");


            // When ShowValue is used, the tag is already gone, so the following Value replacement
            // has no effect for that option. For example, "<IndexValue1>" with ShowValue
            // "{@Invoice}" becomes "{@Invoice}".
            foreach (EvaluateOption option in Options())
                if (!string.IsNullOrEmpty(option.Tag))
                {
                    if (!string.IsNullOrEmpty(option.ShowValue))
                        replaced = replaced.Replace(option.Tag, option.ShowValue);
                    replaced = replaced.Replace(option.Tag, option.Value);
                }

            // perform requested syntax checks
            switch (SyntaxCheck())
            {
                case Syntax.WindowsPath:
                    return replaced.Replace('/', '\\');
                case Syntax.UnixPath:
                    return replaced.Replace('\\', '/');
                default:
                    return replaced;
            }
        }

        // Translate from display to internal
        internal string Normalize(string localizedText)
        { 
            // The input must be display text, so a double quote means it has already been
            // normalized.
            if (string.IsNullOrEmpty(localizedText))
                return string.Empty;
            if (-1 != localizedText.IndexOf('"'))  // Invalid if contains double quote '"'
                throw new Exception();  // Should not be seeing this string - it should already had been normalized

            // replace localized with tags
            string replaced = localizedText;
            // Walks the options from last to first, so later options replace their text before
            // earlier ones whose values might overlap.
            for (int menuId = Options().Length; 0 <= --menuId;)
            {
                EvaluateOption option = Options()[menuId];
                if (!string.IsNullOrEmpty(option.Tag))
                {
                    if (!string.IsNullOrEmpty(option.ShowValue))
                        replaced = replaced.Replace(option.ShowValue, string.Format("\"{0}\"", option.Tag));
                    replaced = replaced.Replace(option.Value, string.Format("\"{0}\"", option.Tag));
                }
            }

            // add double quotes at begin and end and separate tags
            if (localizedText.StartsWith("{") && replaced.StartsWith("\"<"))
                replaced = replaced.Substring(1);
            else
                replaced = "\"" + replaced;
            // Tags are left bare and literals are quoted. "{@Invoice}" becomes "<IndexValue1>",
            // and "abc{@Invoice}" becomes "\"abc\"<IndexValue1>". Text that does not start with
            // '{' keeps a leading quote, which can produce an empty literal "" that Evaluate later
            // drops.
            if (localizedText.EndsWith("}") && replaced.EndsWith(">\""))
                replaced = replaced.Substring(0, replaced.Length - 1);
            else
                replaced += "\"";
            // Two tags next to each other would otherwise be joined by an empty literal, so
            // "\"<A>\"\"<B>\"" collapses to "<A><B>".
            replaced = replaced.Replace(">\"\"<", "><");

            // A brace that is left over means some {...} placeholder matched no option.
            if (replaced.Contains("{"))     // No option braces in a normalized string
                throw new Exception();

            return replaced;
        }

        // Enter text at a location in the text edit
        internal static void UpdateText(TextBox textControl, ToolStripMenuItem button)
        {
            // Inserts at the caret and replaces any selection. If both ShowValue and Value are
            // empty, the whole box is cleared instead.
            string buttonValue = ((EvaluateOption)button.Tag).ShowValue;
                
            if (string.IsNullOrEmpty(buttonValue))
                buttonValue = ((EvaluateOption)button.Tag).Value;
                
            if (string.IsNullOrEmpty(buttonValue))
            {
                textControl.Text = string.Empty;
                return;
            }

            textControl.SelectedText = buttonValue;
        }

        protected string Evaluate(string text)
        {
            string resolved = string.Empty;

            if (0 < text.Length)
            {
                // Wrapping the text in quotes and splitting on '"' gives tokens that alternate
                // text, tag, text. For example, "\"abc\"<T>" becomes "abc\"<T>\"", which splits
                // into ["abc", "<T>", ""]. The "\"\"" removal runs before "><" gets its empty
                // literal, so the literal inserted between adjacent tags survives.
                string[] parsed = string.Format("\"{0}\"", text).Replace("\"\"", "").Replace("><", ">\"\"<").Split('"');

                bool bTag = false;
                // Even positions are literals and are appended unchanged. Odd positions are tags
                // and go through OptionValue with strict index-field checking.
                foreach (string token in parsed)
                {
                    if (bTag)
                    {
                        string value = OptionValue(token);
                        if (null == value)
                            throw new ArgumentNullException("Value(" + token + ")");    // Returned value is invalid
                        resolved += value;
                    }
                    else
                    {
                        resolved += token;
                    }
                    bTag = !bTag;
                }

                // A well-formed split has an odd number of tokens. An even count means the quotes
                // were unbalanced, so the text is rejected.
                if (!bTag)   // The tokens must end with text, not with a tag
                    throw new Exception("Evaluate requires text.");

                // Perform syntax checks on the resolved value
                resolved = resolved.Trim();
                switch (SyntaxCheck())
                {
                    case Syntax.Text:
                        break;
                    // A resolved path that ends in a separator is rejected after the separators
                    // have been converted. Empty input skips these checks and returns an empty
                    // string.
                    case Syntax.WindowsPath:
                        resolved = resolved.Replace('/', '\\');
                        if (resolved.EndsWith(@"\"))
                            throw new Exception();  // Invalid resolved path for this syntax
                        break;
                    case Syntax.UnixPath:
                        resolved = resolved.Replace('\\', '/');
                        if (resolved.EndsWith("/"))
                            throw new Exception();  // Invalid resolved path for this syntax
                        break;
                }
            }

            return resolved;
        }

        internal string OptionValue(string tag)
        {
            // Evaluate uses this strict form, so tags that refer to index fields outside the given
            // array throw. UpdateMenu's check uses the lenient form instead.
            return OptionValue(tag, false);
        }

        /// <summary>
        /// With allowAllFields false, a null array or an index at or beyond its length throws
        /// before the lookup. With allowAllFields true, the arguments pass straight to
        /// Utilities.GetIndexField.
        /// </summary>
        internal static string GetValue(KfxIndexValue[] indexFieldValues, int indexFieldIndex, bool allowAllFields)
        {
            if (!allowAllFields)
            {
                // Parameters must be in the index fields
                if (indexFieldValues == null || indexFieldIndex >= indexFieldValues.Length)
                    throw new Exception();
            }

            return Utilities.GetIndexField(indexFieldValues, indexFieldIndex).Value;
        }
    }


    /// <summary>
    /// Pairs an identifier with a display label, and both are fixed at construction.
    /// </summary>
    internal class ExporterInfo
    {
        // Instance members

        internal readonly string Id;
        internal readonly string Label;

        internal ExporterInfo(string id, string label)
        {
            Id = id;
            Label = label;
        }
    }
}
