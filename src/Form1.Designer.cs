namespace ZenvoRa
{
    partial class Form1
    {
        /// <summary>
        /// Creates the window: the menu (panel1) on the left, the grid with the content page
        /// (panel2) over it in the middle, the message area and command box below, and the
        /// selections, the connection switch and the buttons on the right.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column7 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Column6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.textBox11 = new System.Windows.Forms.TextBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.comboBox3 = new System.Windows.Forms.ComboBox();
            this.toggleSwitch1 = new JCS.ToggleSwitch();
            this.button_WOC1 = new ZenvoRa.Button_WOC();
            this.button_WOC2 = new ZenvoRa.Button_WOC();
            this.button_WOC3 = new ZenvoRa.Button_WOC();
            this.button_WOC4 = new ZenvoRa.Button_WOC();
            this.button_WOC5 = new ZenvoRa.Button_WOC();
            this.button_WOC6 = new ZenvoRa.Button_WOC();
            this.button_WOC7 = new ZenvoRa.Button_WOC();
            this.button_WOC8 = new ZenvoRa.Button_WOC();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            //
            // panel1
            //
            this.panel1.Location = new System.Drawing.Point(12, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(170, 556);
            //
            // panel2
            //
            this.panel2.Location = new System.Drawing.Point(192, 12);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(640, 430);
            //
            // dataGridView1
            //
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4,
            this.Column5,
            this.Column7,
            this.Column6});
            this.dataGridView1.Location = new System.Drawing.Point(192, 12);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new System.Drawing.Size(640, 430);
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            this.dataGridView1.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridView1_EditingControlShowing);
            //
            // Column1 .. Column7: number, serial (hex, decimal), sync (hex, decimal), state, sales
            //
            this.Column1.CellTemplate = new ZenvoRa.GridTextCell();
            this.Column2.CellTemplate = new ZenvoRa.GridTextCell();
            this.Column3.CellTemplate = new ZenvoRa.GridTextCell();
            this.Column4.CellTemplate = new ZenvoRa.GridTextCell();
            this.Column5.CellTemplate = new ZenvoRa.GridTextCell();
            this.Column6.CellTemplate = new ZenvoRa.GridTextCell();
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.Width = 50;
            this.Column2.Name = "Column2";
            this.Column2.Width = 100;
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.Width = 100;
            this.Column4.Name = "Column4";
            this.Column4.Width = 100;
            this.Column5.Name = "Column5";
            this.Column5.ReadOnly = true;
            this.Column5.Width = 100;
            this.Column7.Items.AddRange(new object[] {
            "Active",
            "Off"});
            this.Column7.Name = "Column7";
            this.Column7.Width = 80;
            this.Column6.Name = "Column6";
            this.Column6.Width = 80;
            //
            // textBox11: the message area
            //
            this.textBox11.Location = new System.Drawing.Point(192, 452);
            this.textBox11.Multiline = true;
            this.textBox11.Name = "textBox11";
            this.textBox11.ReadOnly = true;
            this.textBox11.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox11.Size = new System.Drawing.Size(640, 84);
            //
            // textBox1: the command box
            //
            this.textBox1.Location = new System.Drawing.Point(192, 544);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(640, 24);
            this.textBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox1_KeyDown);
            this.textBox1.MouseLeave += new System.EventHandler(this.textBox1_MouseLeave);
            //
            // textBox2
            //
            this.textBox2.Location = new System.Drawing.Point(842, 544);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(200, 24);
            this.textBox2.Visible = false;
            //
            // label2, comboBox1: manufacturer; label3, comboBox2: model
            //
            this.label2.Location = new System.Drawing.Point(842, 12);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(200, 20);
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.Items.AddRange(new object[] {
            "Fenlavia",
            "GO",
            "SRT",
            "NICE",
            "ERREKA",
            "CLEMSA",
            "NEO-JCM",
            "Professional"});
            this.comboBox1.Location = new System.Drawing.Point(842, 34);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(200, 26);
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            this.label3.Location = new System.Drawing.Point(842, 68);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(200, 20);
            this.comboBox2.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox2.Location = new System.Drawing.Point(842, 90);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new System.Drawing.Size(200, 26);
            this.comboBox2.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBox2_DrawItem);
            this.comboBox2.SelectedIndexChanged += new System.EventHandler(this.comboBox2_SelectedIndexChanged);
            //
            // label1, toggleSwitch1: the connection
            //
            this.label1.Location = new System.Drawing.Point(842, 130);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(90, 30);
            this.label1.Text = "HCD";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toggleSwitch1.Location = new System.Drawing.Point(942, 130);
            this.toggleSwitch1.Name = "toggleSwitch1";
            this.toggleSwitch1.Size = new System.Drawing.Size(100, 30);
            this.toggleSwitch1.CheckedChanged += new System.EventHandler(this.toggleSwitch1_CheckedChanged);
            //
            // label4, label5: the connected device
            //
            this.label4.Location = new System.Drawing.Point(842, 168);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(80, 76);
            this.label5.Location = new System.Drawing.Point(922, 168);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(120, 76);
            //
            // button_WOC1 .. button_WOC8: Read, Write, Create Tx, Clear, Save, Open, Upgrade, Export
            //
            this.button_WOC1.Location = new System.Drawing.Point(842, 252);
            this.button_WOC1.Name = "button_WOC1";
            this.button_WOC1.Size = new System.Drawing.Size(96, 36);
            this.button_WOC2.Location = new System.Drawing.Point(946, 252);
            this.button_WOC2.Name = "button_WOC2";
            this.button_WOC2.Size = new System.Drawing.Size(96, 36);
            this.button_WOC2.Click += new System.EventHandler(this.button_WOC2_Click);
            this.button_WOC3.Location = new System.Drawing.Point(842, 296);
            this.button_WOC3.Name = "button_WOC3";
            this.button_WOC3.Size = new System.Drawing.Size(96, 36);
            this.button_WOC3.Click += new System.EventHandler(this.button_WOC3_Click);
            this.button_WOC4.Location = new System.Drawing.Point(946, 296);
            this.button_WOC4.Name = "button_WOC4";
            this.button_WOC4.Size = new System.Drawing.Size(96, 36);
            this.button_WOC4.Click += new System.EventHandler(this.button_WOC4_Click);
            this.button_WOC5.Location = new System.Drawing.Point(842, 340);
            this.button_WOC5.Name = "button_WOC5";
            this.button_WOC5.Size = new System.Drawing.Size(96, 36);
            this.button_WOC6.Location = new System.Drawing.Point(946, 340);
            this.button_WOC6.Name = "button_WOC6";
            this.button_WOC6.Size = new System.Drawing.Size(96, 36);
            this.button_WOC8.Location = new System.Drawing.Point(842, 384);
            this.button_WOC8.Name = "button_WOC8";
            this.button_WOC8.Size = new System.Drawing.Size(96, 36);
            this.button_WOC8.Click += new System.EventHandler(this.button_WOC8_Click);
            this.button_WOC7.Location = new System.Drawing.Point(946, 384);
            this.button_WOC7.Name = "button_WOC7";
            this.button_WOC7.Size = new System.Drawing.Size(96, 36);
            this.button_WOC7.Visible = false;
            this.button_WOC7.Click += new System.EventHandler(this.button_WOC7_Click);
            //
            // comboBox3: the language; the pages take its index
            //
            this.comboBox3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox3.Items.AddRange(new object[] {
            "中文",
            "English",
            "Español",
            "Português",
            "Français"});
            this.comboBox3.Location = new System.Drawing.Point(842, 452);
            this.comboBox3.Name = "comboBox3";
            this.comboBox3.Size = new System.Drawing.Size(200, 26);
            this.comboBox3.SelectedIndexChanged += new System.EventHandler(this.comboBox3_SelectedIndexChanged);
            //
            // Form1
            //
            this.ClientSize = new System.Drawing.Size(1054, 580);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.textBox11);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.comboBox2);
            this.Controls.Add(this.comboBox3);
            this.Controls.Add(this.toggleSwitch1);
            this.Controls.Add(this.button_WOC1);
            this.Controls.Add(this.button_WOC2);
            this.Controls.Add(this.button_WOC3);
            this.Controls.Add(this.button_WOC4);
            this.Controls.Add(this.button_WOC5);
            this.Controls.Add(this.button_WOC6);
            this.Controls.Add(this.button_WOC7);
            this.Controls.Add(this.button_WOC8);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
