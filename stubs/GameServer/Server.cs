// Stand-in for the game's server: everything the server keeps in memory, in one place.
using Assets.Scripts.Game;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server;

namespace GameServer
{
    public sealed class Server
    {
        public Server(GameData gameData, byte[] gameDataFile, ServerMode mode)
        {
            this.GameData = gameData;
            this.GameDataFile = gameDataFile;
            this.Mode = mode;
            this.Accounts = new AccountStore();
            this.Hub = new ChannelHub(this.Accounts);
            this.WebApi = new WebApi(this);
            this.PlayerRooms = new PlayerRooms(this);
            this.Matchmaker = new Matchmaker(this);
            this.Clans = new Clans(this);
            this.Battles = new Battles(this);
            this.Hub.Router = new Router(this);
        }

        public GameData GameData { get; private set; }
        public byte[] GameDataFile { get; private set; }
        public ServerMode Mode { get; private set; }
        public AccountStore Accounts { get; private set; }
        public ChannelHub Hub { get; private set; }
        public WebApi WebApi { get; private set; }
        public PlayerRooms PlayerRooms { get; private set; }
        public Matchmaker Matchmaker { get; private set; }
        public Clans Clans { get; private set; }
        public Battles Battles { get; private set; }

        public bool CheatsEnabled
        {
            get { return BuildParameters.IsTestBuild; }
        }
    }
}
