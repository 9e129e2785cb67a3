using System;

namespace DBL
{
    /// <summary>
    /// One row of UpdateStatus: the update UpdateID applied on the PC PCID at UpdateStatusDate.
    /// </summary>
    public class UpdateStatusProperty
    {
        public int PCID { get; set; }
        public int UpdateID { get; set; }
        public DateTime UpdateStatusDate { get; set; }
        public string Table_name { get; } = "UpdateStatus";
    }
}
