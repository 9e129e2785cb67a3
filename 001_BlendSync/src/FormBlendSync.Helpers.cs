/*
 * Supporting pieces for the main form: a name comparer for files and a holder that moves the
 * status grid to the next step. It marks the previous step's row Complete and adds a row for the
 * new step marked Process.
 */
using System.IO;
using System.Windows.Forms;

namespace BlendSync
{
    public partial class FormBlendSync : Form
    {
        /// <summary>
        /// Culture-sensitive order by file name, shaped to serve as a Comparison&lt;FileInfo&gt;.
        /// </summary>
        private static int CompareFiles(FileInfo f1, FileInfo f2) => f1.Name.CompareTo(f2.Name);

        private sealed class GridUpdateState
        {
            public FormBlendSync Owner;
            public string Particuler;

            public void ProcessStatusUpdate()
            {
                // On an empty grid there is no earlier step, so only the new row is added.
                if (Owner.dgvStatus.Rows.Count > 0)
                {
                    Owner.dgvStatus.Rows[Owner.dgvStatus.Rows.Count - 1].Cells["gtxtStatus"].Value = "Complete";
                }

                Owner.dgvStatus.Rows.Add();
                Owner.dgvStatus.Rows[Owner.dgvStatus.Rows.Count - 1].Cells["gtxtParticular"].Value = Particuler;
                Owner.dgvStatus.Rows[Owner.dgvStatus.Rows.Count - 1].Cells["gtxtStatus"].Value = "Process";
            }
        }
    }
}
