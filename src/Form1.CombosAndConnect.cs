/*
 * Handles the form's grid editing, row colouring, the manufacturer, chip and language pickers, and
 * connecting to or disconnecting from a serial device. Grid cells in columns 1 and 3 accept only
 * hex digits up to a fixed length, and each row's colour and editability follow one character of
 * the Venta string. Choosing a manufacturer refills the second picker and selects its first entry,
 * whose handler sets the shared Brand and IC fields. Checking the toggle switch probes the last
 * listed serial port at two baud rates in turn. Unchecking it restores the default pages and sends
 * a stop or standby frame. OpenToggleSwitch changes the switch without rerunning that logic, and
 * the three pause events are reset or set to match each outcome.
 */
namespace ZenvoRa
{
    using System;
    using System.Windows.Forms;
    using JCS;
    using System.Globalization;
    using System.Threading;
    using System.IO.Ports;
    using System.Drawing;
    using ZenvoRa.Properties;
    using System.Linq;
    using System.Drawing.Text;
    using System.ComponentModel;
    using System.Collections.Generic;

    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Runs each time a grid cell enters edit mode. The grid can hand back the same TextBox for
        /// later edits, so handlers from the previous edit are removed before new ones are added.
        /// Only TextBox editors get these filters.
        /// </summary>
        private void dataGridView1_EditingControlShowing(object sender, System.Windows.Forms.DataGridViewEditingControlShowingEventArgs e)
        {
            // Get a reference to the textbox.
            System.Windows.Forms.TextBox editBox = e.Control as System.Windows.Forms.TextBox;
            if (editBox != null)
            {
                // Remove an existing event-handler, if present, to avoid
                // adding multiple handlers when the editing control is reused.
                editBox.KeyPress -= DataGridViewTextBox_KeyPress;
                // Removing the old length lambda works only because each new lambda below is
                // stored in the CellLength_KeyPress field. Without that, a fresh lambda per edit
                // would pile up on the reused control.
                editBox.KeyPress -= CellLength_KeyPress;

                // Add the event handler. 
                int maxLength = 0;
                // Column 1 is capped at 7 characters and column 3 at 4. Any other column gets no
                // length cap, only the hex filter.
                if (dataGridView1.CurrentCell.ColumnIndex == 1)
                    maxLength = 7;
                else if (dataGridView1.CurrentCell.ColumnIndex == 3)
                    maxLength = 4;
                if (maxLength > 0)
                {
                    // The lambda captures editBox and maxLength for this edit. Selected text is
                    // replaced by the typed key, so its length is subtracted. With maxLength 4,
                    // text "12AB" and 2 characters selected, 4 - 2 = 2 is below 4 and the key is
                    // allowed. With nothing selected, 4 - 0 reaches the cap and the key is
                    // dropped.
                    editBox.KeyPress += CellLength_KeyPress = (object s, System.Windows.Forms.KeyPressEventArgs evt) =>
                    {
                        int selectlen = editBox.SelectionLength;
                        // Control characters such as Backspace always pass, so a full cell can
                        // still be shortened.
                        if (!char.IsControl(evt.KeyChar) && (editBox.Text.Length - selectlen) >= maxLength)
                        {
                            evt.Handled = true;
                        }
                    };
                }
                // The hex filter is added after the length check, so both run on each key press
                // and either one can mark the key handled.
                editBox.KeyPress += DataGridViewTextBox_KeyPress;

            }
        }

        /// <summary>
        /// Rejects any printable key other than a digit or a hex letter; 65 to 70 are 'A' to 'F'
        /// and 97 to 102 are 'a' to 'f'. Setting Handled stops the character reaching the TextBox,
        /// and control keys are left alone.
        /// </summary>
        private void DataGridViewTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
                if (e.KeyChar < 65 || e.KeyChar > 70)
                    if (e.KeyChar < 97 || e.KeyChar > 102)
                        e.Handled = true;
        }

        /// <summary>
        /// Refreshes rows from startRow up to, but not including, startRow + rowCount by calling
        /// UpdateRow directly, so it must run on the grid's UI thread. For example, startRow 8,
        /// rowCount 5 and a Venta of length 10 updates rows 8 and 9 only.
        /// </summary>
        void UpdateRowsInView(int startRow, int rowCount)
        {

            // Loop through horizontal rows 
            for (int row = startRow; row < startRow + rowCount; row++)
            {
                if (row >= Venta.Length)
                    return;

                UpdateRow(row);
            }
        }
        /// <summary>
        /// Refreshes rows startRow to endRow - 1 and marshals each row onto the grid's thread with
        /// Invoke, so it can be called from a worker thread. Invoke blocks until the row is done,
        /// so the loop variable captured by the lambda still holds that row when UpdateRow runs.
        /// </summary>
        void UpdateRemainingRows(int startRow, int endRow)
        {

            // Loop through horizontal rows 
            for (int row = startRow; row < endRow; row++)
            {
                // Rows past the end of Venta have no status character, so the loop ends there
                // instead of indexing past the string.
                if (row >= Venta.Length)
                    return;
                dataGridView1.Invoke(new Action(() => UpdateRow(row)));
            }
        }
        /// <summary>
        /// Sets the status text, colours and editability of one grid row from the character at the
        /// same index in Venta.
        /// </summary>
        void UpdateRow(int row)
        {
            // While isClearing is set, every row update is skipped, whichever caller asked for it.
            if(isClearing)
                return;
            if (row < Venta.Length)
            {
                // '2' gives the row its status text and crimson colours, and locks the two hex
                // entry columns, 1 and 3, against editing.
                if (Venta.Substring(row, 1) == "2")
                {
                    dataGridView1.Rows[row].Cells[6].Value = "Vendido";

                    dataGridView1.Rows[row].DefaultCellStyle.BackColor = Color.Crimson;
                    dataGridView1.Rows[row].Cells[5].Style.BackColor = Color.Crimson;
                    dataGridView1.Rows[row].Cells[6].Style.BackColor = Color.Crimson;
                    dataGridView1.Rows[row].Cells[1].ReadOnly = true;
                    dataGridView1.Rows[row].Cells[3].ReadOnly = true;

                }
                else if (Venta.Substring(row, 1) == "1")
                {
                    // '1' shows the other status in sea green and reopens columns 1 and 3 for
                    // editing, which undoes an earlier lock on the same row.
                    dataGridView1.Rows[row].Cells[6].Value = "Disponible";

                    dataGridView1.Rows[row].DefaultCellStyle.BackColor = Color.SeaGreen;
                    dataGridView1.Rows[row].Cells[5].Style.BackColor = Color.SeaGreen;
                    dataGridView1.Rows[row].Cells[6].Style.BackColor = Color.SeaGreen;
                    dataGridView1.Rows[row].Cells[1].ReadOnly = false;
                    dataGridView1.Rows[row].Cells[3].ReadOnly = false;

                }
                else
                {
                    // Any other character blanks the status cell, paints the row white with dim
                    // grey status cells, and leaves the entry columns editable.
                    dataGridView1.Rows[row].Cells[6].Value = " ";

                    dataGridView1.Rows[row].DefaultCellStyle.BackColor = Color.White;
                    dataGridView1.Rows[row].Cells[5].Style.BackColor = Color.DimGray;
                    dataGridView1.Rows[row].Cells[6].Style.BackColor = Color.DimGray;
                    dataGridView1.Rows[row].Cells[1].ReadOnly = false;
                    dataGridView1.Rows[row].Cells[3].ReadOnly = false;

                }
            }
        }

        /// <summary>
        /// Owner-draws each item of comboBox2 centred in its bounds. The text uses the combo's
        /// ForeColor normally and the system highlight text colour when the item is selected.
        /// </summary>
        private void comboBox2_DrawItem(object sender, DrawItemEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                // The normal or selected background is painted first so the text is drawn on top
                // of it.
                e.DrawBackground();

                // Index -1 is passed when there is no item to draw, and then only the background
                // is painted.
                if (e.Index > -1)
                {
                    var format = new StringFormat();
                    format.LineAlignment = StringAlignment.Center;
                    format.Alignment = StringAlignment.Center;

                    Brush brush = new SolidBrush(comboBox.ForeColor);
                    // The brush made above is disposed before it is swapped for the shared system
                    // brush, which is not owned here and must not be disposed.
                    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                    {
                        brush.Dispose();
                        brush = SystemBrushes.HighlightText;
                    }

                    e.Graphics.DrawString(comboBox.Items[e.Index].ToString(), comboBox.Font, brush, e.Bounds, format);
                    format.Dispose();
                    // Only the SolidBrush created for this call is disposed; the system brush
                    // stays usable by the rest of the application.
                    if (brush != SystemBrushes.HighlightText)
                        brush.Dispose();
                }
 
            }
        }

        /// <summary>
        /// Rebuilds comboBox2 for the manufacturer chosen in comboBox1, then selects the first
        /// entry. That selection raises comboBox2_SelectedIndexChanged, which sets Brand and IC.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing first stops entries from the previous manufacturer from remaining. It also
            // resets SelectedIndex to -1, so setting it to 0 at the end counts as a change and
            // fires the second handler.
            comboBox2.Items.Clear();
            // With no brand selected, the Fenlavia list is shown. HCD-Lite is offered only while
            // Lite_900 is true.
            if (comboBox1.Text == "Fenlavia" || comboBox1.SelectedIndex == -1)
            {
                comboBox2.Items.Add("B / BH / H / HS");                
                comboBox2.Items.Add("HSⅡ");
                comboBox2.Items.Add("C series / CH series");
                if (Lite_900) comboBox2.Items.Add("HCD-Lite");
            }
            else if (comboBox1.Text == "GO")
            {
                comboBox2.Items.Add("GO 500");
            }
            else if (comboBox1.Text == "SRT")
            {
                comboBox2.Items.Add("SRT 255");
                comboBox2.Items.Add("SRT 1000");
            }
            else if (comboBox1.Text == "NICE")
            {
                comboBox2.Items.Add("NICE-BM 250");
            }
            else if (comboBox1.Text == "ERREKA")
            {
                comboBox2.Items.Add("ERREKA 250");
                comboBox2.Items.Add("ERREKA 500");
                comboBox2.Items.Add("ERREKA 1000");
            }
            else if (comboBox1.Text == "CLEMSA")
            {
                comboBox2.Items.Add("CLEMSA-MUT 400");
            }
            else if (comboBox1.Text == "NEO-JCM")
            {
                comboBox2.Items.Add("NEO-JCM TM 126");
                comboBox2.Items.Add("NEO-JCM TM 500");
                comboBox2.Items.Add("NEO-JCM TM 2G 126");
                comboBox2.Items.Add("NEO-JCM TM 2G 500");
            }
            else if (comboBox1.Text == "Professional")
            {
                // These entries are chip names rather than models, and the second handler copies
                // the selected text straight into IC.
                comboBox2.Items.Add("24C16");
                comboBox2.Items.Add("24C32");
                comboBox2.Items.Add("24C64");
                comboBox2.Items.Add("93C46-8");
                comboBox2.Items.Add("93C46-16");
                comboBox2.Items.Add("93C66-8");
                comboBox2.Items.Add("93C66-16");
                comboBox2.Items.Add("93C86-8");
                comboBox2.Items.Add("93C86-16");
            }
            // Index 0 exists only because a branch above added entries. A comboBox1 text that
            // matches no branch leaves the list empty.
            comboBox2.SelectedIndex = 0;
        }


        /// <summary>
        /// Derives the shared Brand and IC fields from the current selection in both pickers.
        /// </summary>
        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBox1.Text == "Fenlavia")
            {
                Brand = "Fenlavia";
                // For Fenlavia, the first entry uses 24C16, HCD-Lite is matched by substring, and
                // every other entry uses 24C64.
                if (comboBox2.SelectedIndex == 0)
                    IC = "24C16";
                else if (comboBox2.Text.Contains("HCD-Lite"))
                    IC = "HCD-Lite";
                else
                    IC = "24C64";
            }
            else if (comboBox1.Text == "Professional")
            {
                // Professional entries are chip names, so the text becomes IC directly while Brand
                // stays "Fenlavia".
                Brand = "Fenlavia";
                IC = comboBox2.Text;
            }
            else
            {
                // For the remaining manufacturers, Brand becomes the chosen model text itself and
                // IC is looked up from it. A model text that matches none of the branches leaves
                // IC at its previous value.
                Brand = comboBox2.Text;
                if (Brand == "GO 500")
                {
                    IC = "24C32";
                }
                else if (Brand == "SRT 255")
                {
                    IC = "24C16";
                }
                else if (Brand == "SRT 1000")
                {
                    IC = "24C64";
                }
                else if (Brand == "NICE-BM 250")
                {
                    IC = "93C66-16";
                }
                else if (Brand == "ERREKA 250")
                {
                    // Several models map to the same chip id, so IC alone does not identify the
                    // model; Brand keeps that distinction.
                    IC = "93C86-16";
                }
                else if (Brand == "ERREKA 500")
                {
                    IC = "93C86-16";
                }
                else if (Brand == "ERREKA 1000")
                {
                    IC = "93C86-16";
                }
                else if (Brand == "CLEMSA-MUT 400")
                {
                    IC = "93C86-8";
                }
                else if (Brand == "NEO-JCM TM 126")
                {
                    IC = "93C66-16";
                }
                else if (Brand == "NEO-JCM TM 500")
                {
                    IC = "93C86-16";
                }
                else if (Brand == "NEO-JCM TM 2G 126")
                {
                    IC = "93C66-16";
                }
                else if (Brand == "NEO-JCM TM 2G 500")
                {
                    IC = "93C86-16";
                }
            }

        }

        /// <summary>
        /// Applies the chosen interface language. It records Language and the index, relabels the
        /// form's controls and grid headers, and sets the default culture. It then passes the index
        /// to each page and saves it in the settings.
        /// </summary>
        private void comboBox3_SelectedIndexChanged(object sender, EventArgs e)
        {

            // Language keeps the display text, and the connection handlers in this class compare
            // it to the same five literal names to pick their messages. A text outside those five
            // produces no status message at all.
            Language = comboBox3.Text; comboBox3_SelectedIndex = comboBox3.SelectedIndex;

            // Each branch sets the same set of controls, so a branch that skipped one would leave
            // the previous language's text on it.
            if (Language == "中文")
            {
                textBox11.Text = "訊息欄";
                label2.Text = "請選擇製造商";
                label3.Text = "請選擇記憶體";
                button_WOC1.Text = "讀取";
                button_WOC2.Text = "寫入";
                button_WOC3.Text = "再生";
                button_WOC4.Text = "清除資料";
                button_WOC5.Text = "儲存檔案";
                button_WOC6.Text = "開啟檔案";
                button_WOC7.Text = "更新";
                button_WOC8.Text = "匯出";
                SetGlobalCulture("zh-TW");
                dataGridView1.Columns[0].HeaderText = "編號";
                dataGridView1.Columns[1].HeaderText = "序號(16進制)";
                dataGridView1.Columns[2].HeaderText = "序號(10進制)";
                dataGridView1.Columns[3].HeaderText = "同步碼(16進制)";
                dataGridView1.Columns[4].HeaderText = "同步碼(10進制)";
                dataGridView1.Columns[5].HeaderText = "啟用狀態";
                dataGridView1.Columns[6].HeaderText = "銷售狀態";
            }
            else if (Language == "English")
            {
                textBox11.Text = "Information";
                label2.Text = "Choose Manufacturer";
                label3.Text = "Choose EEPROM";
                button_WOC1.Text = "Read";
                button_WOC2.Text = "Write";
                button_WOC3.Text = "Create Tx";
                button_WOC4.Text = "Clear";
                button_WOC5.Text = "Save";
                button_WOC6.Text = "Open";
                button_WOC7.Text = "Upgrade";
                button_WOC8.Text = "Export";
                SetGlobalCulture("en-US");
                dataGridView1.Columns[0].HeaderText = "No.";
                dataGridView1.Columns[1].HeaderText = "Serial number (Hex)";
                dataGridView1.Columns[2].HeaderText = "Serial number (Decimal)";
                dataGridView1.Columns[3].HeaderText = "Sync. number (Hex)";
                dataGridView1.Columns[4].HeaderText = "Sync. number (Decimal)";
                dataGridView1.Columns[5].HeaderText = "Enable";
                dataGridView1.Columns[6].HeaderText = "Sales";
            }
            else if (Language == "Español")
            {
                textBox11.Text = "Información";
                label2.Text = "Elige Fabricante";
                label3.Text = "Elige EEPROM";
                button_WOC1.Text = "Leer";
                button_WOC2.Text = "Escribir";
                button_WOC3.Text = "Crear Mando";
                button_WOC4.Text = "Borrar";
                button_WOC5.Text = "Guardar";
                button_WOC6.Text = "Cargar";
                button_WOC7.Text = "Actualizar";
                button_WOC8.Text = "Exportar";
                SetGlobalCulture("es-ES");
                dataGridView1.Columns[0].HeaderText = "No.";
                dataGridView1.Columns[1].HeaderText = "No. Serie (Hex)";
                dataGridView1.Columns[2].HeaderText = "No. Serie (Decimal)";
                dataGridView1.Columns[3].HeaderText = "Sinc. (Hex)";
                dataGridView1.Columns[4].HeaderText = "Sinc. (Decimal)";
                dataGridView1.Columns[5].HeaderText = "Estado";
                dataGridView1.Columns[6].HeaderText = "Venta";
            }
            else if (Language == "Português")
            {
                textBox11.Text = "Informação";
                label2.Text = "Escolha o fabricante";
                label3.Text = "Escolha EEPROM";
                button_WOC1.Text = "Ler";
                button_WOC2.Text = "Escrever";
                button_WOC3.Text = "Criar Tx";
                button_WOC4.Text = "Excluir";
                button_WOC5.Text = "Manter";
                button_WOC6.Text = "Carregar";
                button_WOC7.Text = "Atualizar";
                button_WOC8.Text = "Exportar";
                SetGlobalCulture("pt-PT");
                dataGridView1.Columns[0].HeaderText = "No.";
                dataGridView1.Columns[1].HeaderText = "No de série (Hex)";
                dataGridView1.Columns[2].HeaderText = "No de série (Décimal)";
                dataGridView1.Columns[3].HeaderText = "Sinc. número (Hex)";
                dataGridView1.Columns[4].HeaderText = "Sinc. número (Decimal)";
                dataGridView1.Columns[5].HeaderText = "Estado";
                dataGridView1.Columns[6].HeaderText = "Oferta";
            }
            else if (Language == "Français")
            {
                textBox11.Text = "Information";
                label2.Text = "Choisir le fabricant";
                label3.Text = "Choisissez l'EEPROM";
                button_WOC1.Text = "Lire";
                button_WOC2.Text = "Écrire";
                button_WOC3.Text = "Créer Tx";
                button_WOC4.Text = "Clair";
                button_WOC5.Text = "Magasin";
                button_WOC6.Text = "Ouvrir";
                button_WOC7.Text = "Mise à niveau";
                button_WOC8.Text = "Exporter";
                SetGlobalCulture("fr-FR");
                dataGridView1.Columns[0].HeaderText = "No.";
                dataGridView1.Columns[1].HeaderText = "No de série (Hex)";
                dataGridView1.Columns[2].HeaderText = "No de série (Décimal)";
                dataGridView1.Columns[3].HeaderText = "No de sync. (Hex)";
                dataGridView1.Columns[4].HeaderText = "No de sync. (Décimal)";
                dataGridView1.Columns[5].HeaderText = "État";
                dataGridView1.Columns[6].HeaderText = "Vente";
            }
            // Each page receives the selection index rather than the language text. These calls
            // and the save below run even when no branch above matched.
            MainPage.UpdateLabelName(comboBox3.SelectedIndex);
            HCD900Page.UpdateLabelName(comboBox3.SelectedIndex);
            HCDLitePage.UpdateLabelName(comboBox3.SelectedIndex);
            FreqPage.UpdateLabelName(comboBox3.SelectedIndex);
            FixedCodePage.UpdateLabelName(comboBox3.SelectedIndex);
            RollingCodePage.UpdateLabelName(comboBox3.SelectedIndex);
            CheckCodePage.UpdateLabelName(comboBox3.SelectedIndex);
            ReproducePage.UpdateLabelName(comboBox3.SelectedIndex);
            CustomerPage.UpdateLabelName(comboBox3.SelectedIndex);
            // Stores the index in the user settings and saves them, so the choice outlasts this
            // session.
            Settings.Default.ComboBox3 = comboBox3.SelectedIndex;
            Settings.Default.Save();
        }

        /// <summary>
        /// Sets the default culture and UI culture used by threads that have no culture set
        /// explicitly. An unrecognised code would make the CultureInfo constructor throw.
        /// </summary>
        public void SetGlobalCulture(string cultureCode)
        {
            var culture = new CultureInfo(cultureCode);
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }

        /// <summary>
        /// Changes the switch state from code without running the connect or disconnect logic. The
        /// flag makes toggleSwitch1_CheckedChanged return at once while Checked is being set, and
        /// it is cleared right after.
        /// </summary>
        private void OpenToggleSwitch(bool enable)
        {
            _isToggleSwitchChanging = true;
            toggleSwitch1.Checked = enable;
            _isToggleSwitchChanging = false;
        }

        /// <summary>
        /// Connects when the switch is turned on and disconnects when it is turned off. Connecting
        /// first probes at 115200 baud with a four-byte query that must be answered with the text
        /// OK. It then probes at 38400 baud with six-byte frames whose replies are checked by their
        /// first four bytes. Each failed path resets the three pause events and turns the switch
        /// back off.
        /// </summary>
        private void toggleSwitch1_CheckedChanged(object sender, EventArgs e)
        {
            // The flag is set by OpenToggleSwitch; without this return, flipping the switch from
            // code would start a second connect or disconnect.
            if (_isToggleSwitchChanging)
                return;
            if (toggleSwitch1.Checked)
            {
                if (Language == "中文")
                    textBox11.Text = "嘗試連線HCD-Lite...";
                else if (Language == "English")
                    textBox11.Text = "Connecting to HCD-Lite...";
                else if (Language == "Español")
                    textBox11.Text = "Conectando a la HCD-Lite...";
                else if (Language == "Português")
                    textBox11.Text = "Ligar á HCD-Lite...";
                else if (Language == "Français")
                    textBox11.Text = "Connexion au HCD-Lite...";

                // Any exception in this block lands in the catch below, including ones thrown
                // inside HCDLiteconnected.
                try
                {
                    string receive;
                    // PortName cannot change while the port is open, so the port is closed before
                    // the settings change and reopened afterwards.
                    if (comport.IsOpen)
                        comport.Close();
                    comport.BaudRate = 115200;
                    ports = SerialPort.GetPortNames();
                    // Only the last name returned by GetPortNames is tried. With no ports at all,
                    // Last throws and the catch turns the switch off.
                    comport.PortName = ports.Last();
                    if (!comport.IsOpen)
                        comport.Open();
                    // Stale bytes are dropped so that ReadExisting sees only the reply to this
                    // query.
                    comport.DiscardInBuffer();
                    byte[] Query = new byte[4];
                    Query[0] = 0x16;
                    Query[1] = 0x03;
                    Query[2] = 0x77;
                    Query[3] = 0x56;
                    comport.Write(Query, 0, 4);
                    // The reply gets a fixed 100 ms. ReadExisting returns whatever has arrived by
                    // then, so a partial or late reply fails the comparison and the 38400 probe
                    // follows.
                    Thread.Sleep(100);
                    receive = comport.ReadExisting();
                    // An exact match is required, so a reply with extra characters, or one split
                    // across the wait, is not accepted.
                    if (receive == "OK")
                    {
                        HCDLiteconnected();
                        return;
                    }
                    if (Language == "中文")
                        textBox11.Text = "嘗試連線HCD-900...";
                    else if (Language == "English")
                        textBox11.Text = "Connecting to HCD-900...";
                    else if (Language == "Español")
                        textBox11.Text = "Conectando a la HCD-900...";
                    else if (Language == "Português")
                        textBox11.Text = "Ligar á HCD-900...";
                    else if (Language == "Français")
                        textBox11.Text = "Connexion au HCD-900...";
                    Thread.Sleep(100);
                    if (comport.IsOpen)
                        comport.Close();
                    // The second probe reopens the same last port at 38400 baud.
                    comport.BaudRate = 38400;
                    ports = SerialPort.GetPortNames();
                    comport.PortName = ports.Last();
                    if (!comport.IsOpen)
                        comport.Open();
                    comport.DiscardInBuffer();
                    // receive is cleared so the string left over from the first probe cannot be
                    // compared again.
                    receive = "";
                    byte[] Query_Setup = new byte[6];
                    Query_Setup[0] = 0x55;
                    Query_Setup[1] = 0x55;
                    Query_Setup[2] = 0x10;
                    Query_Setup[3] = 0x00;
                    Query_Setup[4] = 0xF0;
                    Query_Setup[5] = 0x04;
                    comport.Write(Query_Setup, 0, 6);


                    // Waits up to InputDelay for a 7-byte reply. A null result leaves receive
                    // empty, which fails the check below.
                    byte[] By = ReceiveByteDataWithTimeout(InputDelay, 7);
                    if (By != null)
                        receive = BitConverter.ToString(By, 0, 4).Replace("-", "");
                    if (receive == "55550110")
                    {
                        //HCD900獨有：連線後直接取得CMD
                        comport.DiscardInBuffer();
                        receive = "";
                        byte[] Query_Custom = new byte[6];
                        Query_Custom[0] = 0x55;
                        Query_Custom[1] = 0x55;
                        Query_Custom[2] = 0x00;
                        Query_Custom[3] = 0x00;
                        Query_Custom[4] = 0x00;
                        Query_Custom[5] = 0x04;
                        comport.Write(Query_Custom, 0, 6);
                        // The reply to the query frame is stored in the HCD900CMD field, read with
                        // a 6000 ms limit and 17 bytes. It is passed to CheckHCD900CMD before its
                        // first four bytes are compared.
                        HCD900CMD = ReceiveByteDataWithTimeout(6000, 17);
                        CheckHCD900CMD(HCD900CMD);
                        if (HCD900CMD != null)
                            receive = BitConverter.ToString(HCD900CMD, 0, 4).Replace("-", "");
                        // Only this header leads to HCD900connected. Anything else resets the
                        // pause events and turns the switch off through OpenToggleSwitch, so the
                        // off branch of this handler does not run.
                        if (receive == "55550100")
                        {
                            HCD900connected();
                        }
                        else
                        {
                            pauseEvent_Clear.Reset();
                            pauseEvent_Receive.Reset();
                            pauseEvent_Check.Reset();
                            OpenToggleSwitch(false);
                        }
                    }
                    else
                    {
                        //有些HCD連線起始異常，需要先進行Standby00再進行連線取CMD
                        comport.DiscardInBuffer();
                        receive = "";
                        byte[] Query_Standby = new byte[6];
                        Query_Standby[0] = 0x55;
                        Query_Standby[1] = 0x55;
                        Query_Standby[2] = 0x01;
                        Query_Standby[3] = 0x00;
                        Query_Standby[4] = 0xFF;
                        Query_Standby[5] = 0x04;
                        comport.Write(Query_Standby, 0, 6);
                        // The reply to the standby frame is read with a 6000 ms limit only to
                        // drain it. It is then discarded with anything else in the buffer before
                        // the setup frame is resent.
                        By = ReceiveByteDataWithTimeout(6000, 21);
                        //不確定是否有資料回傳
                        comport.DiscardInBuffer();
                        receive = "";
                        // A 500 ms pause separates the standby exchange from the repeated setup
                        // frame, which reuses the Query_Setup bytes from the first attempt.
                        Thread.Sleep(500);
                        comport.Write(Query_Setup, 0, 6);
                        By = ReceiveByteDataWithTimeout(InputDelay, 7);
                        if (By != null)
                            receive = BitConverter.ToString(By, 0, 4).Replace("-", "");

                        if (receive == "55550110")
                        {
                            byte[] Query_Custom = new byte[6];
                            Query_Custom[0] = 0x55;
                            Query_Custom[1] = 0x55;
                            Query_Custom[2] = 0x00;
                            Query_Custom[3] = 0x00;
                            Query_Custom[4] = 0x00;
                            Query_Custom[5] = 0x04;
                            // Unlike the direct path, this retry waits 500 ms and clears the
                            // buffer before the query frame. It also allows only InputDelay
                            // instead of 6000 ms for the 17-byte reply.
                            Thread.Sleep(500);
                            comport.DiscardInBuffer();
                            comport.Write(Query_Custom, 0, 6);
                            HCD900CMD = ReceiveByteDataWithTimeout(InputDelay, 17);
                            CheckHCD900CMD(HCD900CMD);
                            if (HCD900CMD != null)
                                receive = BitConverter.ToString(HCD900CMD, 0, 4).Replace("-", "");

                            if (receive == "55550100")
                            {
                                HCD900connected();
                            }
                            else
                            {
                                pauseEvent_Clear.Reset();
                                pauseEvent_Receive.Reset();
                                pauseEvent_Check.Reset();
                                OpenToggleSwitch(false);
                            }
                        }
                        else
                        {
                            // The retried setup frame also failed, so the attempt ends here with
                            // the switch turned off.
                            pauseEvent_Clear.Reset();
                            pauseEvent_Receive.Reset();
                            pauseEvent_Check.Reset();
                            OpenToggleSwitch(false);
                        }
                    }
                }
                catch (Exception)
                {
                    // Cleanup matches the other failed paths. When the port did open, both the
                    // four-byte frame used on the Lite path and the six-byte standby frame used on
                    // the other are written, without checking which device answered.
                    pauseEvent_Clear.Reset();
                    pauseEvent_Receive.Reset();
                    pauseEvent_Check.Reset();
                    OpenToggleSwitch(false);
                    if (comport.IsOpen)
                    {
                        byte[] Query_End = new byte[4];
                        Query_End[0] = 0x88;
                        Query_End[1] = 0x88;
                        Query_End[2] = 0x88;
                        Query_End[3] = 0x88;
                        comport.Write(Query_End, 0, 4);
                        byte[] Custom_Standby = new byte[6];
                        Custom_Standby[0] = 0x55;
                        Custom_Standby[1] = 0x55;
                        Custom_Standby[2] = 0x21;
                        Custom_Standby[3] = 0x00;
                        Custom_Standby[4] = 0xDF;
                        Custom_Standby[5] = 0x04;
                        comport.Write(Custom_Standby, 0, 6);
                    }
                    return;
                }
            }
            else
            {
                // Disconnect path, which runs when the user turns the switch off but not when
                // OpenToggleSwitch(false) does. It restores the default pages and status, raises
                // button_WOC4's click, and then sends the device a stop or standby frame.
                if (Language == "中文")
                    textBox11.Text = "尚未連線";
                else if (Language == "English")
                    textBox11.Text = "No Connect.";
                else if (Language == "Español")
                    textBox11.Text = "Sin conexión.";
                else if (Language == "Português")
                    textBox11.Text = "Sem conexão.";
                else if (Language == "Français")
                    textBox11.Text = "Aucune connexion.";
                // White backgrounds and empty text undo the device details that HCDLiteconnected
                // writes into label4 and label5.
                label4.BackColor = Color.White;
                label5.BackColor = Color.White;
                label4.Text = "";
                label5.Text = "";
                button_WOC7.Visible = false;
                button_WOC7.Enabled = false;
                CustomerPage.ConnectEnable(false);
                panel1.Controls.Add(MainPage);
                panel2.Controls.Add(FenlaviaPage);
                // Emptying Customer_Boot means that if the next unit's first identity byte matches
                // no boot name, HCDLiteconnected chooses the brand page from "".
                Customer_Boot = "";
                // Lite_900 still reflects the last device reached, so the matching page's button1
                // is triggered here. The same flag picks the frame sent below.
                if (Lite_900)
                {
                    HCDLitePage.TriggerButton1Click();
                }
                else
                {
                    HCD900Page.TriggerButton1Click();
                }
                button_WOC4.PerformClick();
                pauseEvent_Clear.Reset();
                pauseEvent_Receive.Reset();
                pauseEvent_Check.Reset();
                // The switch is already off, so setting Checked to false again changes nothing and
                // raises no handler.
                OpenToggleSwitch(false);
                // The Contains guard makes the removal harmless when the entry is not in the list.
                if (comboBox1.Items.Contains("HCD-Lite"))
                    comboBox1.Items.Remove("HCD-Lite");
                try
                {
                    // Nothing is sent if the port is not open. Any write or read error is caught
                    // and ignored, so the UI reset above still stands.
                    if (comport.IsOpen)
                    {
                        if (Lite_900)
                        {
                            //停止所有動作
                            byte[] Query_End = new byte[4];
                            Query_End[0] = 0x88;
                            Query_End[1] = 0x88;
                            Query_End[2] = 0x88;
                            Query_End[3] = 0x88;
                            comport.Write(Query_End, 0, 4);
                        }
                        else
                        {
                            comport.DiscardInBuffer();
                            byte[] Custom_Standby = new byte[6];
                            Custom_Standby[0] = 0x55;
                            Custom_Standby[1] = 0x55;
                            Custom_Standby[2] = 0x21;
                            Custom_Standby[3] = 0x00;
                            Custom_Standby[4] = 0xDF;
                            Custom_Standby[5] = 0x04;
                            comport.Write(Custom_Standby, 0, 6);
                            // The reply to the standby frame is awaited for up to 1000 ms but not
                            // inspected.
                            byte[] By = ReceiveByteDataWithTimeout(1000, 7);
                            //Actively leave Custom command mode
                            if (LeavePage)
                            {
                                // When LeavePage is set, the leave frame follows, again with up to
                                // 1000 ms for a reply that is not checked.
                                comport.DiscardInBuffer();
                                byte[] Custom_Leave = new byte[6];
                                Custom_Leave[0] = 0x55;
                                Custom_Leave[1] = 0x55;
                                Custom_Leave[2] = 0x20;
                                Custom_Leave[3] = 0x00;
                                Custom_Leave[4] = 0xE0;
                                Custom_Leave[5] = 0x04;
                                comport.Write(Custom_Leave, 0, 6);
                                By = ReceiveByteDataWithTimeout(1000, 7);
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }
                // LeavePage is cleared here, so setting it affects only one disconnect.
                LeavePage = false;
            }
        }

        /// <summary>
        /// Finishes a connection to the device that answered the 115200 probe. It shows that
        /// device's page and asks it for eight identity bytes. When the version list Lite_ver is
        /// available, it fills the model labels, checks the serial number against Lite_license and
        /// offers an upgrade when the device firmware is older. It ends by choosing the brand page
        /// and signalling pauseEvent_Check.
        /// </summary>
        private void HCDLiteconnected()
        {
            if (Language == "中文")
                textBox11.Text = "HCD-Lite已連線";
            else if (Language == "English")
                textBox11.Text = "HCD-Lite Connected";
            else if (Language == "Español")
                textBox11.Text = "Conectado a la HCD-Lite";
            else if (Language == "Português")
                textBox11.Text = "Ligado ao HCD-Lite";
            else if (Language == "Français")
                textBox11.Text = "Connexion au HCD-Lite";

            // This is called from the on path, where the switch is already on; the guard keeps it
            // from re-entering the connect handler.
            OpenToggleSwitch(true);


            // Lite_900 stays true until other code changes it, and both the disconnect path and
            // the manufacturer list read it.
            Lite_900 = true;
            panel1.Controls.Clear();
            panel1.Controls.Add(HCDLitePage);
            byte[] Query = new byte[4];
            Query[0] = 100;
            Query[1] = 0;
            Query[2] = 0;
            Query[3] = 0;
            // The identity request is followed by a 100 ms wait. SerialPort.Read then copies up to
            // 8 available bytes into Customer_FW and can return fewer than requested.
            comport.Write(Query, 0, 4);
            Thread.Sleep(100);
            comport.Read(Customer_FW, 0, 8);
            // A null Lite_ver means no version list was obtained, as the else branch's message
            // reports. In that case the identity bytes are not used.
            if (Lite_ver != null)
            {
                // Each of the three serial bytes is printed as two hex digits, and the joined text
                // is parsed as a decimal number. Bytes 0x10, 0x50 and 0x60 give "105060" and the
                // value 105060. A byte containing a hex letter makes int.Parse throw, which
                // reaches the caller's catch.
                Lite_Customer_SN = int.Parse(Customer_FW[5].ToString("X2") + Customer_FW[6].ToString("X2") + Customer_FW[7].ToString("X2"));

                 // The first identity byte selects the boot name and which entry of Lite_ver holds
                 // the newest firmware for it. A first byte outside 0x60 to 0x64 leaves
                 // Lite_Master_FW_ver and Customer_Boot at their earlier values.
                 if (Customer_FW[0] == 0x60)
                {
                    Lite_Master_FW_ver = int.Parse(Lite_ver[0]);
                    Customer_Boot = "IW";
                }
                else if (Customer_FW[0] == 0x61)
                {
                    Lite_Master_FW_ver = int.Parse(Lite_ver[1]);
                    Customer_Boot = "Fenlavia Spain";
                }
                else if (Customer_FW[0] == 0x62)
                {
                    Lite_Master_FW_ver = int.Parse(Lite_ver[2]);
                    Customer_Boot = "SYVELIX";
                }
                else if (Customer_FW[0] == 0x63)
                {
                    Lite_Master_FW_ver = int.Parse(Lite_ver[3]);
                    Customer_Boot = "Taiwan";
                }
                else if (Customer_FW[0] == 0x64)
                {
                    // For this boot byte the serial number splits the units. Up to and including
                    // 105060, a unit uses Lite_ver[4] with NewFendavio false; higher numbers use
                    // Lite_ver[5] with NewFendavio true.
                    if ((Lite_Customer_SN <= 105060))
                    {
                        NewFendavio = false;
                        Lite_Master_FW_ver = int.Parse(Lite_ver[4]);
                    }
                    else
                    {
                        NewFendavio = true;
                        Lite_Master_FW_ver = int.Parse(Lite_ver[5]);
                    }
                    Customer_Boot = "Fendavio";
                }

                label4.BackColor = Color.LightYellow;
                label5.BackColor = Color.LightYellow;
                // Bytes 1 to 3 are weighted 100, 10 and 1 so the version compares as one number;
                // for example, 2, 1 and 5 give 215.
                Lite_Customer_FW_ver = Customer_FW[1] * 100 + Customer_FW[2] * 10 + Customer_FW[3];
                label4.Text = "Model : " + "\r" + "Boot : " + "\r" + "Version : " + "\r" + "SN : ";
                // A zero third part is left off the displayed version, so bytes 2, 1, 0 show as
                // 2.1 while 2, 1, 5 show as 2.1.5. The serial number is padded to six digits.
                if (Customer_FW[3] != 0)
                    label5.Text = "HCD-Lite" + "\r" + Customer_Boot + "\r" + Customer_FW[1] + "." + Customer_FW[2] + "." + Customer_FW[3] + "\r" + Lite_Customer_SN.ToString("D6");
                else
                    label5.Text = "HCD-Lite" + "\r" + Customer_Boot + "\r" + Customer_FW[1] + "." + Customer_FW[2] + "\r" + Lite_Customer_SN.ToString("D6");
                // LicenseOK is reset for each connection and becomes true only when the serial
                // number appears in Lite_license. A match also tags the label with VIP.
                LicenseOK = false;
                if (Lite_license_count > 0)
                {
                    for (i = 0; i < Lite_license_count; i++)
                    {
                        // Both sides are compared as integers, so license strings with or without
                        // leading zeros match the same serial. Parsing the padded text simply
                        // returns Lite_Customer_SN.
                        if (int.Parse(Lite_Customer_SN.ToString("D6")) == int.Parse(Lite_license[i]))
                        {
                            LicenseOK = true;
                            label5.Text = label5.Text + "  ( VIP )";
                            break;
                        }
                    }
                }


                // An upgrade is offered only when the server version is newer and either the unit
                // is licensed or the server version is a multiple of 10. With the device at 215, a
                // server version of 220 is offered to every unit, while 221 is offered only to
                // licensed ones.
                if (Lite_Master_FW_ver > Lite_Customer_FW_ver && (LicenseOK || Lite_Master_FW_ver % 10 == 0))
                {
                    button_WOC7.Visible = true;
                    button_WOC7.Enabled = true;
                    if (Language == "中文")
                        message_textbox = Environment.NewLine + "HCD-Lite主機韌體不是最新版本，請更新。";
                    else if (Language == "English")
                        message_textbox = Environment.NewLine + "HCD-Lite firmware is not the latest version." + Environment.NewLine + "Please upgrade.";
                    else if (Language == "Español")
                        message_textbox = Environment.NewLine + "El firmware de HCD-Lite no está en la última versión." + Environment.NewLine + "Por favor, actualice.";
                    else if (Language == "Português")
                        message_textbox = Environment.NewLine + "O firmware do HCD-Lite não está na versão mais recente." + Environment.NewLine + "Por favor, atualize.";
                    else if (Language == "Français")
                        message_textbox = Environment.NewLine + "Le firmware HCD-Lite n'est pas à jour." + Environment.NewLine + "Veuillez mettre à jour.";
                    textBox11.Text = textBox11.Text + message_textbox;
                }
                else
                {
                    // Otherwise the upgrade button is hidden and disabled, and the same up-to-date
                    // message is shown whether or not a newer version exists.
                    button_WOC7.Visible = false;
                    button_WOC7.Enabled = false;
                    if (Language == "中文")
                        message_textbox = Environment.NewLine + "HCD-Lite主機韌體已是最新版本。";
                    else if (Language == "English")
                        message_textbox = Environment.NewLine + "HCD-Lite firmware is the latest version.";
                    else if (Language == "Español")
                        message_textbox = Environment.NewLine + "El firmware de HCD-Lite está en la última versión.";
                    else if (Language == "Português")
                        message_textbox = Environment.NewLine + "O firmware do HCD-Lite está na versão mais recente.";
                    else if (Language == "Français")
                        message_textbox = Environment.NewLine + "e firmware HCD-Lite est à jour.";
                    textBox11.Text = textBox11.Text + message_textbox;
                }
            }
            else
            {
                // Without a version list the upgrade button is only disabled; its visibility is
                // left as it was.
                button_WOC7.Enabled = false;
                if (Language == "中文")
                    message_textbox = Environment.NewLine + "伺服器連線異常，無法得知最新版本。";
                else if (Language == "English")
                    message_textbox = Environment.NewLine + "Server connection error, unable to know the latest version.";
                else if (Language == "Español")
                    message_textbox = Environment.NewLine + "Error de conexión al servidor, no se puede saber la última versión.";
                else if (Language == "Português")
                    message_textbox = Environment.NewLine + "Erro de ligação do servidor, não é possível saber a versão mais recente.";
                else if (Language == "Français")
                    message_textbox = Environment.NewLine + "Erreur de connexion au serveur, impossible de connaître la dernière version.";
                textBox11.Text = textBox11.Text + message_textbox;
            }
            // The brand page follows the boot name that this unit's reply set above; without a
            // server version list Customer_Boot keeps its value, "" after a disconnect.
            if (Customer_Boot == "Fenlavia Spain")
                panel2.Controls.Add(FenlaviaSpainPage);
            else if (Customer_Boot == "Taiwan")
                panel2.Controls.Add(TaiwanPage);
            else
                panel2.Controls.Add(FenlaviaPage);
            // The success path leaves only pauseEvent_Check signalled, while the failure paths in
            // the connect handler reset all three events.
            pauseEvent_Clear.Reset();
            pauseEvent_Receive.Reset();
            pauseEvent_Check.Set();
        }
    }
}
