using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ClosedXML.Excel;
using Xunit;

namespace ZenvoRa.Tests
{
    [Collection("App")]
    [Trait("Device", "none")]
    public class DataTests
    {
        private readonly App app = App.Instance;

        private string Cell(int row, int column)
        {
            return app.Ui(() => Convert.ToString(app.Grid.Rows[row].Cells[column].Value));
        }

        private void Edit(int row, int column, string value)
        {
            app.Ui(() =>
            {
                app.Get<Panel>("panel2").Visible = false;
                app.Grid.CurrentCell = app.Grid.Rows[row].Cells[column];
                app.Grid.Rows[row].Cells[column].Value = value;
            });
        }

        [Fact]
        public void CopyeepromLoadsAPlainImageIntoTheGrid()
        {
            byte[] image = App.RandomImage(4096, 1);
            image[96] = 0x45; image[97] = 0x23; image[98] = 0xF1;          // row 1: serial 12345
            image[1596] = 0x00; image[1597] = 0x00;                          // sync 0000: off
            app.Load("GO", "GO 500", image);
            Assert.True(app.Get<bool>("Program"));
            Assert.Equal(image, app.Get<byte[]>("EEPROM").Take(4096).ToArray());
            Assert.Equal(500, app.Ui(() => app.Grid.Rows.Count));
            Assert.Equal(new[] { "1", "12345", "74565", "0000", "0", "Off" }, Enumerable.Range(0, 6).Select(c => Cell(0, c)));
        }

        [Fact]
        public void EditingSerialAndSyncNormalisesThemAndChangesTheImage()
        {
            app.Load("GO", "GO 500", App.RandomImage(4096, 2));
            byte high = app.Get<byte[]>("EEPROM")[98 + 9];
            Edit(3, 1, "1a2");
            Edit(3, 3, "ff");
            Assert.Equal(new[] { "001A2", "418", "00FF", "255", "Active" }, Enumerable.Range(1, 5).Select(c => Cell(3, c)));
            byte[] eeprom = app.Get<byte[]>("EEPROM");
            Assert.Equal(new byte[] { 0xA2, 0x01, (byte)(high & 0xF0) }, eeprom.Skip(96 + 9).Take(3).ToArray());
            Assert.Equal(new byte[] { 0xFF, 0x00 }, eeprom.Skip(1596 + 15).Take(2).ToArray());
        }

        [Fact]
        public void ABadEntryShowsInputErrorAndRestoresTheCell()
        {
            app.Load("SRT", "SRT 255", App.RandomImage(2048, 3));
            string serial = Cell(7, 1);
            Edit(7, 1, "XYZ");
            Assert.Equal("Input Error.", app.LastTip());
            Assert.Equal(serial, Cell(7, 1));
        }

        [Theory]
        [InlineData("GO", "GO 500", 4096, new[] { 0, 499 }, "12345")]
        [InlineData("SRT", "SRT 255", 2048, new[] { 0, 254 }, "1234567")]
        [InlineData("SRT", "SRT 1000", 8192, new[] { 0, 999 }, "1234567")]
        [InlineData("NICE", "NICE-BM 250", 512, new[] { 0, 62 }, "89ABCDEF")]
        [InlineData("ERREKA", "ERREKA 250", 2048, new[] { 0, 249 }, "1234567")]
        [InlineData("ERREKA", "ERREKA 500", 4096, new[] { 0, 249, 250, 499 }, "1234567")]
        [InlineData("ERREKA", "ERREKA 1000", 4096, new[] { 249, 250, 499 }, "1234567")]
        [InlineData("CLEMSA", "CLEMSA-MUT 400", 2048, new[] { 0, 399 }, "601234")]
        [InlineData("NEO-JCM", "NEO-JCM TM 126", 1024, new[] { 0, 62, 63, 125 }, "61234")]
        [InlineData("NEO-JCM", "NEO-JCM TM 2G 500", 4096, new[] { 0, 253, 254, 499 }, "71234")]
        public void ShowEepromReadsRemotesWhereCellEditsWriteThem(string manufacturer, string model, int size, int[] rows, string serial)
        {
            app.Load(manufacturer, model, App.RandomImage(size, size + rows.Length));
            foreach (int row in rows)
            {
                Edit(row, 1, serial);
                Edit(row, 3, "0b0c");
            }
            string[][] edited = rows.Select(row => Enumerable.Range(1, 5).Select(c => Cell(row, c)).ToArray()).ToArray();
            app.Ui(() => typeof(Form1).GetMethod("ShowEEPROM", App.All).Invoke(app.Form, new object[] { size }));
            for (int i = 0; i < rows.Length; i++)
                Assert.Equal(edited[i], Enumerable.Range(1, 5).Select(c => Cell(rows[i], c)).ToArray());
            Assert.Equal(serial.ToUpper(), edited[0][0]);
        }

        [Fact]
        public void FenlaviaExportIsEncryptedAndCopyeepromReadsItBack()
        {
            byte[] image = App.RandomImage(8192, 4);
            app.Load("Fenlavia", "HSⅡ", image);
            string path = App.TempPath(".txt");
            app.Ui(() => app.Files.Enqueue(path));
            app.Click("button_WOC8");
            string text = File.ReadAllText(path);
            Assert.DoesNotContain(" ", text);
            Assert.DoesNotContain(image[0].ToString("x2") + " " + image[1].ToString("x2"), text);

            app.Ui(() => app.Get<byte[]>("EEPROM")[0] ^= 0xFF);
            app.Ui(() => app.Files.Enqueue(path));
            app.Command("copyeeprom");
            Assert.True(app.Get<bool>("Program"));
            Assert.Equal(image, app.Get<byte[]>("EEPROM"));
        }

        [Fact]
        public void ExcelExportWritesTheGridWithItsColouredRows()
        {
            app.Set("Venta", "21");                 // row 1 sold, row 2 available
            try
            {
                app.Load("NICE", "NICE-BM 250", App.RandomImage(512, 5));
            }
            finally
            {
                app.Set("Venta", "");
            }
            string path = App.TempPath(".xlsx");
            app.Ui(() => app.Files.Enqueue(path));
            app.Click("button_WOC8");
            using (XLWorkbook book = new XLWorkbook(path))
            {
                IXLWorksheet sheet = book.Worksheet("DataGridView Data");
                Assert.Equal("Serial number (Hex)", sheet.Cell(1, 2).GetString());
                Assert.Equal(Cell(0, 1), sheet.Cell(2, 2).GetString());
                Assert.Equal(Cell(62, 3), sheet.Cell(64, 4).GetString());
                Assert.Equal(new[] { "Vendido", "Disponible" }, new[] { sheet.Cell(2, 7).GetString(), sheet.Cell(3, 7).GetString() });
                Assert.Equal(XLColor.FromArgb(255, 0, 0), sheet.Cell(2, 1).Style.Fill.BackgroundColor);
                Assert.Equal(XLColor.FromArgb(0, 128, 0), sheet.Cell(3, 7).Style.Fill.BackgroundColor);
                Assert.NotEqual(XLColor.FromArgb(0, 128, 0), sheet.Cell(4, 1).Style.Fill.BackgroundColor);
            }
        }

        [Fact]
        public void ClearEmptiesTheLoadedImage()
        {
            app.Load("GO", "GO 500", App.RandomImage(4096, 6));
            app.Click("button_WOC4");
            Assert.Equal(0, app.Ui(() => app.Grid.Rows.Count));
            Assert.Equal(-1, app.Ui(() => app.Get<ComboBox>("comboBox1").SelectedIndex));
            Assert.False(app.Get<bool>("Program") || app.Get<bool>("FileZoom"));
        }
    }
}
