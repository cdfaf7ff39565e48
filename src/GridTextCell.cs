using System.Windows.Forms;

namespace ZenvoRa
{
    /// <summary>
    /// The grid's text cells. CellValueChanged is raised only when a cell's value changes, as on
    /// .NET. Mono raises it whenever another object is set, even an equal one, and
    /// dataGridView1_CellValueChanged, which sets the cells it normalises again, would then call
    /// itself without end.
    /// </summary>
    public class GridTextCell : DataGridViewTextBoxCell
    {
        protected override bool SetValue(int rowIndex, object value)
        {
            if (Equals(GetValue(rowIndex), value))
                return false;
            return base.SetValue(rowIndex, value);
        }
    }
}
