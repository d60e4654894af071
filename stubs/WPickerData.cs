// Stand-in for the document-management SDK's picker type filters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace iManage.Work.Tools.WPickerData
{
    public class WOpenTypeFilter
    {
        internal readonly string Label;
        readonly string[] Types;

        public WOpenTypeFilter(string label, int index, string types)
        {
            Label = label;
            Types = types.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim()).ToArray();
        }

        // text has the form "label @ index|types"
        public WOpenTypeFilter(string text)
            : this(text.Substring(0, text.IndexOf('@')).Trim(), 0, text.Substring(text.IndexOf('|') + 1))
        {
        }

        // A document passes when its type or extension, in any case, is in the list; every
        // document passes an empty list.
        internal bool Passes(JObject document)
        {
            return Types.Length == 0 || Types.Any(t => string.Equals(t, (string)document["type"], StringComparison.OrdinalIgnoreCase)
                || string.Equals(t, (string)document["extension"], StringComparison.OrdinalIgnoreCase));
        }
    }

    public class WOpenTypeFilters : List<WOpenTypeFilter>
    {
    }

    public class WSaveTypeFilter
    {
        internal readonly string Label;

        // text has the form "label@index"
        public WSaveTypeFilter(string text)
        {
            Label = text.Substring(0, text.LastIndexOf('@'));
        }

        // the "ext" of the label's "(*.ext)"
        internal string Extension
        {
            get { return Regex.Match(Label, @"\(\*\.(\w+)\)").Groups[1].Value; }
        }
    }

    public class WSaveTypeFilters : List<WSaveTypeFilter>
    {
    }
}
