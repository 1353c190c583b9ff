/*
 * Tests the logs feature. The logs button must send the logs to the server and copy an issue
 * address to the clipboard, and the server's output must report a non-empty upload for that issue.
 * A log past its size limit must keep only its newest three quarters.
 */
using System.Linq;
using System.Text;
using Assets.Plugins.Logs;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.Services
{
    public class LogsTests : EngineTest, IClassFixture<ServerHost>
    {
        private readonly ServerHost server;

        public LogsTests(ServerHost server)
        {
            this.server = server;
        }

        [Fact]
        public void TheLogsButtonSendsTheLogsAndCopiesTheIssueAddress()
        {
            var client = new Client(this.server.Address);
            // Clearing the clipboard first makes a non-null value the sign that the copy happened.
            GUIUtility.systemCopyBuffer = null;

            TypedInput.Execute("click logsButton");
            Client.Until(() => GUIUtility.systemCopyBuffer != null);

            // The issue id is whatever follows ServerAddress + "#/issue/" in the copied text.
            var address = client.Settings.ServerAddress + "#/issue/";
            Assert.StartsWith(address, GUIUtility.systemCopyBuffer);
            var issue = GUIUtility.systemCopyBuffer.Substring(address.Length);
            // The server must have printed a line for that issue, marked Improvement, that does
            // not end in " 0 bytes.".
            Assert.Contains(this.server.Output, line => line.StartsWith("Issue '" + issue + "' (Improvement)") && !line.EndsWith(" 0 bytes."));
        }

        [Fact]
        public void AFullLogKeepsItsNewestThreeQuarters()
        {
            MemoryLogs.Clear();
            for (var i = 1; i <= 10001; i++)
                MemoryLogs.Log("INFO", "line " + i);

            // The encoded log is decoded and split on newlines, dropping empty pieces; TrimEnd
            // below tolerates CRLF line ends.
            var lines = Encoding.UTF8.GetString(MemoryLogs.Encode(Encoding.UTF8)).Split('\n').Where(l => l.Length > 0).ToList();

            Assert.Equal(7501, lines.Count);
            Assert.EndsWith("[INFO] line 2501", lines.First().TrimEnd('\r'));
            Assert.EndsWith("[INFO] line 10001", lines.Last().TrimEnd('\r'));
        }
    }
}
