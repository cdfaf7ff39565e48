using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZenvoRa.Tests
{
    [Collection("App")]
    [Trait("Device", "lite")]
    public class LiteDataTests
    {
        private readonly App app = App.Instance;

        [Fact]
        public void WriteStreamsTheImageToTheLite()
        {
            byte[] image = App.RandomImage(4096, 11);
            app.Connect();
            app.Load("GO", "GO 500", image);
            app.Click("button_WOC2");
            Assert.Equal("Write Completed!", app.Message);
            Assert.Equal(image, app.DeviceFile("eeprom.bin"));
            Assert.Contains("66 02 00 0b", app.DeviceLog());
        }

        [Fact]
        public void FenlaviaWriteNeedsFenlaviaPlus()
        {
            byte[] image = App.RandomImage(2048, 12);
            app.Set("WriteEEData", false);
            app.Connect();
            app.Load("Fenlavia", "B / BH / H / HS", image);
            app.Click("button_WOC2");
            Assert.Equal("No write permission for Fenlavia.", app.LastTip());

            app.Command("fenlavia+");
            app.Click("button_WOC2");
            Assert.Equal("Write Completed!", app.Message);
            Assert.Equal(image, app.DeviceFile("eeprom.bin"));
        }

        [Fact]
        public void CreateTxOnTheLiteShowsTheSelectedRemote()
        {
            app.Connect();
            app.Load("SRT", "SRT 255", App.RandomImage(2048, 13));
            app.Ui(() => app.Grid.Rows[4].Selected = true);
            string serial = app.Ui(() => (string)app.Grid.Rows[4].Cells[1].Value);
            int dialogs = app.Dialogs.Count;
            app.Click("button_WOC3");
            Form form6 = app.Ui(() => app.Dialogs.Skip(dialogs).Single());
            Assert.IsType<Form6>(form6);
            Assert.Contains(serial, app.Ui(() => form6.Controls[0].Controls.Cast<Control>().Select(c => c.Text).ToArray()));
        }
    }
}
