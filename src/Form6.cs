using System.Drawing;
using System.Windows.Forms;

namespace ZenvoRa
{
    /// <summary>
    /// Create Tx on the HCD-Lite: shows the values of the remote to reproduce, with OK.
    /// </summary>
    public class Form6 : Form
    {
        private TableLayoutPanel tableLayoutPanel1 = new TableLayoutPanel();
        private Button button1 = new Button();

        public Form6()
        {
            ClientSize = new Size(360, 290);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            tableLayoutPanel1.SetBounds(12, 12, 336, 224);
            tableLayoutPanel1.ColumnCount = 2;
            button1.SetBounds(136, 246, 88, 30);
            button1.Text = "OK";
            button1.DialogResult = DialogResult.OK;
            AcceptButton = button1;
            Controls.AddRange(new Control[] { tableLayoutPanel1, button1 });
        }

        public void reproduce_data(string language, string brand, string name, string remark, int seed, int distributor, int adjustSN, int disc)
        {
            string[] names;
            if (language == "中文")
                names = new string[] { "再生", "型號", "序號(16進制)", "同步碼(16進制)", "種子", "經銷商", "序號調整", "DISC" };
            else if (language == "Español")
                names = new string[] { "Crear Mando", "Modelo", "No. Serie (Hex)", "Sinc. (Hex)", "Semilla", "Distribuidor", "Ajuste de serie", "DISC" };
            else if (language == "Português")
                names = new string[] { "Criar Tx", "Modelo", "No de série (Hex)", "Sinc. número (Hex)", "Semente", "Distribuidor", "Ajuste de série", "DISC" };
            else if (language == "Français")
                names = new string[] { "Créer Tx", "Modèle", "No de série (Hex)", "No de sync. (Hex)", "Graine", "Distributeur", "Ajustement de série", "DISC" };
            else
                names = new string[] { "Create Tx", "Model", "Serial number (Hex)", "Sync. number (Hex)", "Seed", "Distributor", "Adjust SN", "DISC" };
            string[] values = { brand, name, remark, seed.ToString(), distributor.ToString(), adjustSN.ToString(), disc.ToString() };

            Text = names[0];
            tableLayoutPanel1.Controls.Clear();
            tableLayoutPanel1.RowCount = values.Length;
            for (int i = 0; i < values.Length; i++)
            {
                tableLayoutPanel1.Controls.Add(new Label { Text = names[i + 1], AutoSize = true }, 0, i);
                tableLayoutPanel1.Controls.Add(new Label { Text = values[i], AutoSize = true, Font = new Font(Font, FontStyle.Bold) }, 1, i);
            }
        }
    }
}
