// Stand-in for the game's server: the operator's console. Each line of the server's standard input is an operator's
// command; "message <minutes> <text>" puts a server message, with a restart countdown of that many minutes (0 for
// none), into every account's notification feed and pushes it to the players connected.
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Evrino.MadDogs.Server.Api.Channels.PlayerRoom;
using Evrino.MadDogs.Server.Api.Rest;

namespace GameServer
{
    public sealed class Operator
    {
        private readonly Server server;

        public Operator(Server server)
        {
            this.server = server;
        }

        public void Start(TextReader input)
        {
            new Thread(() => this.Read(input)) { IsBackground = true, Name = "Operator console" }.Start();
        }

        private void Read(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (line.Trim().Length > 0) this.Execute(line.Trim());
            }
        }

        private void Execute(string line)
        {
            var words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            double minutes;
            if (words.Length < 3 || words[0] != "message" || !double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out minutes) || minutes < 0)
            {
                Console.WriteLine("Unknown console command '{0}'; the command is: message <minutes> <text>", line);
                return;
            }

            var now = DateTime.UtcNow;
            var count = 0;
            foreach (var account in this.server.Accounts.All)
            {
                var content = new ServerMessageEvent { Message = words[2], Countdown = TimeSpan.FromMinutes(minutes), ServerTime = now };
                this.server.PlayerRooms.Notify(account, new NotificationMessageInfo { Type = NotificationMessageType.ServerMessage, Content = content, CreationDate = now });
                count++;
            }
            Console.WriteLine("Server message '{0}' with a countdown of {1} min is sent to {2} accounts.", words[2], minutes, count);
        }
    }
}
