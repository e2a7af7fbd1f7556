// Stand-in for the ERP host's plug-in SDK (NAF): the descriptors of a lookup over an ERP view.
using System.Collections.Generic;

namespace NAF.Dialog
{
    /// <summary>A lookup: which view, which fields, which rows, which field comes back.</summary>
    public class NetsisNetLookUp
    {
        public List<NetsisLookUpFields> LookUpFields { get; set; } = new List<NetsisLookUpFields>();
        /// <summary>The dialog's caption (the SDK's own spelling).</summary>
        public string LookUpCation { get; set; }
        /// <summary>1-based index into LookUpFields of the field whose value is returned.</summary>
        public int ReturnIndex { get; set; }
        public string ViewName { get; set; }
        public string WhereClause { get; set; }
    }

    /// <summary>One column of a lookup.</summary>
    public class NetsisLookUpFields
    {
        public string FieldCaption { get; set; }
        public string FieldName { get; set; }
        public int FieldType { get; set; }
    }
}
