// Stand-in for the game's server: one player's account as the server keeps it in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Server.Api.Channels.PlayerRoom.RoomCommands.MissionRoomCommands;
using Evrino.MadDogs.Server.Api.Rest;

namespace GameServer
{
    public sealed class Account
    {
        public Account(string id, Dictionary<string, object> properties)
        {
            this.Id = id;
            this.Name = "Player_" + id.Substring(0, 8);
            this.Properties = properties ?? new Dictionary<string, object>();
            this.CustomState = new Dictionary<string, object>();
            this.Credentials = new List<CredentialsInfo>();
            this.Notifications = new List<NotificationMessageInfo>();
            this.Following = new HashSet<string>();
            this.AppliedToClanIds = new List<string>();
            this.NotificationPermissions = ProfileNotificationPermissions.Both;
        }

        public readonly object Sync = new object();
        public string Id { get; private set; }
        public string Name { get; set; }
        public string Picture { get; set; }
        public ProfileNotificationPermissions NotificationPermissions { get; set; }
        public Dictionary<string, object> Properties { get; private set; }
        public Dictionary<string, object> CustomState { get; set; }
        public List<CredentialsInfo> Credentials { get; private set; }
        public List<NotificationMessageInfo> Notifications { get; private set; }
        public HashSet<string> Following { get; private set; }
        public List<string> AppliedToClanIds { get; private set; }
        public string ClanId { get; set; }
        public int Victories { get; set; }
        public int Defeats { get; set; }
        public PlayerWorld World { get; set; }
        public string BackgroundTemplateId { get; set; }

        public AccountData ToData()
        {
            lock (this.Sync)
            {
                return new AccountData
                {
                    Id = this.Id,
                    Properties = new Dictionary<string, object>(this.Properties),
                    Roles = new List<string>(),
                    LockState = new AccountLockStateInfo { Status = AccountLockStatus.None },
                    CustomState = new Dictionary<string, object>(this.CustomState),
                    Credentials = this.Credentials.Select(c => new CredentialsInfo { Type = c.Type, Identifier = c.Identifier, Properties = new Dictionary<string, object>(c.Properties) }).ToList()
                };
            }
        }

        public void Notify(NotificationMessageInfo notification)
        {
            lock (this.Sync) this.Notifications.Add(notification);
        }

        public List<NotificationMessageInfo> ListNotifications(DateTime? from, DateTime? to, int? limit)
        {
            lock (this.Sync)
            {
                return this.Notifications
                    .Where(n => (from == null || n.CreationDate >= from.Value) && (to == null || n.CreationDate <= to.Value))
                    .OrderBy(n => n.CreationDate)
                    .Take(limit ?? int.MaxValue)
                    .ToList();
            }
        }
    }
}
