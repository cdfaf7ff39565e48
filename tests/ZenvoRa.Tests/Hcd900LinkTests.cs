using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZenvoRa.Tests
{
    [Collection("App")]
    [Trait("Device", "900")]
    public class Hcd900LinkTests
    {
        private readonly App app = App.Instance;

        // The emulator logs a frame once it has read it, which may be after the handler returns.
        private bool Sent(int from, string frame)
        {
            return app.DeviceLogSince(from).Contains(frame);
        }

        [Fact]
        public void ToggleOnFindsTheHcd900()
        {
            app.Connect();
            Assert.Equal("HCD-900\rFenlavia Spain\r1006.02\r", app.Ui(() => app.Get<Label>("label5").Text));
            Assert.Contains("HCD-900 Connected", app.Message);
            Assert.Contains("Server connection error, unable to know the latest version.", app.Message);
            Assert.False(app.Get<bool>("Lite_900"));
            Assert.IsType<UserControl1>(app.Menu);
            Assert.IsType<UserControl3_1>(app.Content);
        }

        [Fact]
        public void ToggleOffReturnsToTheMainMenuAndSendsStandby()
        {
            app.Connect();
            int from = app.DeviceLog().Length;
            app.Toggle(false);
            Assert.IsType<UserControl0>(app.Menu);
            Assert.IsType<UserControl3>(app.Content);
            App.WaitFor(() => Sent(from, "55 55 21 00 df 04"));
        }

        [Fact]
        public void FrequencyPageShowsWhatTheDeviceSends()
        {
            app.Connect();
            int from = app.DeviceLog().Length;
            app.MenuClick("HCD900Page", 3);
            Assert.IsType<UserControl4>(app.Content);
            App.WaitFor(() => Sent(from, "55 55 21 00 df 04") && Sent(from, "55 55 11 00 ef 04"));
            App.WaitFor(() => app.PageText("FreqPage").Contains("55 55 01 11"));
            app.MenuClick("HCD900Page", 1);
            Assert.IsType<UserControl3_1>(app.Content);
        }

        [Fact]
        public void FixedCodeAndCheckCodePagesSendTheirModes()
        {
            app.Connect();
            int from = app.DeviceLog().Length;
            app.MenuClick("HCD900Page", 4);
            Assert.IsType<UserControl5>(app.Content);
            App.WaitFor(() => Sent(from, "55 55 14 00 ec 04"));      // the Fenlavia Spain boot's fixed code mode
            app.MenuClick("HCD900Page", 6);
            Assert.IsType<UserControl7>(app.Content);
            App.WaitFor(() => Sent(from, "55 55 12 00 ee 04"));      // and its check code mode
            app.MenuClick("HCD900Page", 2);
            Assert.False(app.Ui(() => app.Get<Panel>("panel2").Visible));
        }

        [Fact]
        public void CustomerPageQueriesAndLeavingItAsksFirst()
        {
            app.Connect();
            app.MenuClick("HCD900Page", 8);
            Assert.IsType<UserControl9>(app.Content);
            int from = app.DeviceLog().Length;
            app.Ui(() => ((Button)app.Content.Controls.OfType<Button>().First()).PerformClick());
            App.WaitFor(() => app.PageText("CustomerPage").Contains("55 55 01 00 12 34 10 06 02"));
            App.WaitFor(() => Sent(from, "55 55 00 00 00 04"));

            app.MenuClick("HCD900Page", 3);                    // answered Cancel: stay
            Assert.Equal("Are You Sure To Quit?", app.LastTip());
            Assert.IsType<UserControl9>(app.Content);
            Assert.Equal(System.Drawing.Color.Peru, app.Ui(() => app.Get<Control>("HCD900Page").Controls.Find("button8", true)[0].BackColor));

            from = app.DeviceLog().Length;
            app.Ui(() => app.Answers.Enqueue(DialogResult.OK));
            app.MenuClick("HCD900Page", 1);
            Assert.IsType<UserControl3_1>(app.Content);
            App.WaitFor(() => Sent(from, "55 55 21 00 df 04") && Sent(from, "55 55 20 00 e0 04"));
        }

        [Fact]
        public void RollingCodeAndCreateTxPagesAreRefused()
        {
            app.Connect();
            foreach (int page in new[] { 5, 7 })
            {
                int tips = app.Tips.Count;
                app.MenuClick("HCD900Page", page);
                App.WaitFor(() => app.Tips.Count > tips);
                Assert.Equal("Your computer does not support this function.", app.LastTip());
                Assert.IsType<UserControl3_1>(app.Content);
            }
        }

        [Fact]
        public void NoDeviceAnsweringTurnsTheSwitchBackOff()
        {
            app.Toggle(false);
            app.SignalDevice("STOP");
            try
            {
                app.Toggle(true);
                Assert.False(app.Connected);
                Assert.Equal("Connecting to HCD-900...", app.Message);
            }
            finally
            {
                app.SignalDevice("CONT");
            }
        }
    }
}
