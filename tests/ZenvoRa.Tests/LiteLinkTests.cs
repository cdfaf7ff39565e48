using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZenvoRa.Tests
{
    [Collection("App")]
    [Trait("Device", "lite")]
    public class LiteLinkTests
    {
        private readonly App app = App.Instance;

        [Fact]
        public void ToggleOnFindsTheHcdLite()
        {
            app.Connect();
            // The unit's reply: boot 0x61, version 2.1.3, serial 12 34 56. With no version list
            // from the server (the licence refusal stops it), the labels and the licence check are
            // skipped and the server error is reported.
            Assert.Equal(new byte[] { 0x61, 2, 1, 3, 0, 0x12, 0x34, 0x56 }, app.Get<byte[]>("Customer_FW"));
            Assert.Contains("HCD-Lite Connected", app.Message);
            Assert.Contains("Server connection error, unable to know the latest version.", app.Message);
            Assert.DoesNotContain("VIP", app.Ui(() => app.Get<Label>("label5").Text));
            Assert.True(app.Get<bool>("Lite_900"));
            Assert.IsType<UserControl2>(app.Menu);
            Assert.IsType<UserControl3>(app.Content);
        }

        [Fact]
        public void ToggleOffReturnsToTheMainMenuAndStopsTheLite()
        {
            app.Connect();
            int from = app.DeviceLog().Length;
            app.Toggle(false);
            Assert.IsType<UserControl0>(app.Menu);
            Assert.IsType<UserControl3>(app.Content);
            Assert.Equal("", app.Ui(() => app.Get<Label>("label5").Text));
            App.WaitFor(() => app.DeviceLogSince(from).Contains("88 88 88 88"));
        }

        [Fact]
        public void LiteMenuOpensHomeGridAndFrequency()
        {
            app.Connect();
            app.MenuClick("HCDLitePage", 2);
            Assert.False(app.Ui(() => app.Get<Panel>("panel2").Visible));
            app.MenuClick("HCDLitePage", 3);
            Assert.IsType<UserControl4>(app.Content);
            app.MenuClick("HCDLitePage", 1);
            Assert.IsType<UserControl3>(app.Content);
        }

        [Fact]
        public void ThePortClosingUnderAConnectionTurnsTheSwitchOff()
        {
            app.Connect();
            app.Ui(() => app.Get<System.IO.Ports.SerialPort>("comport").Close());
            App.WaitFor(() => !app.Connected, 5000);
            Assert.IsType<UserControl0>(app.Menu);
        }
    }
}
