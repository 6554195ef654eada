using System.Windows.Forms;

namespace CustomControls
{
    /// <summary>
    /// The tool's grid. It can fix its column widths when first shown, so that they don't move
    /// as rows come and go, keeping room for a vertical scroll bar while none is shown.
    /// </summary>
    public class hkDataGridView : DataGridView
    {
        private bool m_columnsFixed = false;

        /// <summary>
        /// When first shown, the last column keeps its width and can't be resized, and the
        /// columns before it keep the widths they were given.
        /// </summary>
        public bool FixLastColumnOnFirstShow { get; set; }

        /// <summary>
        /// When the columns are fixed and no vertical scroll bar is shown, the first column that
        /// fills the grid is narrowed by a scroll bar's width, so that one can appear later.
        /// </summary>
        public bool UseDummyScrollbar { get; set; }

        /// <summary>
        /// Removes every row.
        /// </summary>
        public void ClearAll()
        {
            Rows.Clear();
        }

        /// <summary>
        /// Removes the row at the given index.
        /// </summary>
        public void RemoveRow(int row)
        {
            Rows.RemoveAt(row);
        }

        protected override void OnVisibleChanged(System.EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible && FixLastColumnOnFirstShow && !m_columnsFixed && Columns.Count > 0)
            {
                m_columnsFixed = true;
                bool roomLeft = !UseDummyScrollbar || VerticalScrollBar.Visible;
                foreach (DataGridViewColumn column in Columns)
                {
                    bool fills = (column.InheritedAutoSizeMode == DataGridViewAutoSizeColumnMode.Fill);
                    int width = column.Width;
                    column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                    if (fills && !roomLeft)
                    {
                        width -= SystemInformation.VerticalScrollBarWidth;
                        roomLeft = true;
                    }
                    column.Width = width;
                }
                Columns[Columns.Count - 1].Resizable = DataGridViewTriState.False;
            }
        }
    }
}
