using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

namespace ZenvoRa.Tests
{
    /// <summary>
    /// The reply check and the background frame parser: 55 55 01 ... checksum 04, where 0x01, the
    /// data and the checksum wrap to 0 and 05 escapes 04, 05 and 55.
    /// </summary>
    [Collection("App")]
    [Trait("Device", "none")]
    public class FrameTests
    {
        private readonly App app = App.Instance;

        private byte[] Check(params byte[] reply)
        {
            return app.Ui(() =>
            {
                app.Set("HCD900CMD", reply);
                typeof(Form1).GetMethod("CheckHCD900CMD", App.All).Invoke(app.Form, new object[] { reply });
                return app.Get<byte[]>("HCD900CMD");
            });
        }

        [Fact]
        public void CheckHCD900CMDKeepsGoodRepliesAndRejectsOthers()
        {
            Assert.NotNull(Check(0x55, 0x55, 0x01, 0x10, 0x00, 0xEF, 0x04));
            Assert.NotNull(Check(0x55, 0x55, 0x01, 0x10, 0x00, 0xEF, 0x04, 0x55, 0x55, 0x01));   // more follows
            Assert.NotNull(Check(0x55, 0x55, 0x01, 0x05, 0x05, 0xFA, 0x04));                     // escaped 05 in the data
            Assert.NotNull(Check(0x55, 0x55, 0x01, 0xFB, 0x05, 0x04, 0x04));                     // escaped checksum 04
            Assert.Null(Check(0x55, 0x55, 0x01, 0x10, 0x00, 0xEE, 0x04));                        // wrong checksum
            Assert.Null(Check(0x55, 0x55, 0x02, 0x10, 0x00, 0xEE, 0x04));                        // not a reply
            Assert.Null(Check(0x55, 0x55, 0x01, 0x10, 0x00, 0xEF));                              // no end
        }

        [Fact]
        public void ParserHandsUnescapedFramesToThePageAndKeepsBrokenOnes()
        {
            List<byte> received = app.Get<List<byte>>("allReceivedData");
            string page = app.Get<string>("NowPage");
            try
            {
                app.Ui(() => app.Get<UserControl7>("CheckCodePage").Reset());
                app.Set("NowPage", "CheckCode");
                // Noise, then a frame carrying an escaped 55 and 04, then one with a bad checksum.
                received.Clear();
                received.AddRange(new byte[] { 0x00, 0x55, 0x55, 0x01, 0x05, 0x55, 0x05, 0x04, 0xA6, 0x04 });
                received.AddRange(new byte[] { 0x55, 0x55, 0x01, 0x20, 0x00, 0x04 });
                typeof(Form1).GetMethod("ProcessTimerElapsed", App.All).Invoke(null, new object[] { null, null });
                App.WaitFor(() => app.PageText("CheckCodePage").Length > 0);
                Assert.Equal("55 55 01 55 04 A6 04", app.PageText("CheckCodePage").Trim());
                Assert.Equal(new byte[] { 0x00, 0x55, 0x55, 0x01, 0x20, 0x00, 0x04 }, received.ToArray());
            }
            finally
            {
                received.Clear();
                app.Set("NowPage", page);
            }
        }

        [Fact]
        public void ParserEndsAtNoiseWaitsForAnUnfinishedEscapeAndDropsA05BeforeData()
        {
            List<byte> received = app.Get<List<byte>>("allReceivedData");
            string page = app.Get<string>("NowPage");
            MethodInfo parse = typeof(Form1).GetMethod("ProcessTimerElapsed", App.All);
            try
            {
                app.Ui(() => app.Get<UserControl7>("CheckCodePage").Reset());
                app.Set("NowPage", "CheckCode");
                // More than five bytes and no header: the parse ends and leaves them.
                received.Clear();
                received.AddRange(new byte[] { 0x01, 0x02, 0x03, 0x04, 0x06, 0x07, 0x08 });
                Assert.True(Task.Run(() => parse.Invoke(null, new object[] { null, null })).Wait(5000));
                Assert.Equal(7, received.Count);
                // A frame that so far ends in 05 and one more byte is still arriving.
                received.Clear();
                received.AddRange(new byte[] { 0x55, 0x55, 0x01, 0x10, 0x05, 0x20 });
                parse.Invoke(null, new object[] { null, null });
                Assert.Equal(6, received.Count);
                // 05 before an ordinary byte is dropped, and the frame keeps its end mark.
                received.Clear();
                received.AddRange(new byte[] { 0x55, 0x55, 0x01, 0x05, 0x20, 0xDF, 0x04 });
                parse.Invoke(null, new object[] { null, null });
                App.WaitFor(() => app.PageText("CheckCodePage").Length > 0);
                Assert.Equal("55 55 01 20 DF 04", app.PageText("CheckCodePage").Trim());
            }
            finally
            {
                app.Get<System.Timers.Timer>("_inputTimer").Stop();
                received.Clear();
                app.Set("running", false);
                app.Set("NowPage", page);
            }
        }
    }
}
