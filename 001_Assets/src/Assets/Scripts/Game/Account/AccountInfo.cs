/*
 * Keeps local account records in PlayerPrefs. Each account is serialized to JSON under a key made
 * from a prefix and its id, and a separate key holds the semicolon-joined list of all saved ids.
 * Save writes the record and adds the id to that list, Delete removes both, TryLoad reads one
 * record back, and GetIds enumerates the list. The constructor fills every collection, so a new
 * instance never holds null collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Server.Api.Channels.PlayerRoom.RoomCommands.MissionRoomCommands;
using GameDevWare.Serialization;
using UnityEngine;

namespace Assets.Scripts.Game.Account
{
	public sealed class AccountInfo
	{
		private const string PrefsKeyPrefix = "AccountInfo_";
		private const string IdsPrefsKey = "AccountInfo_LIST";
		private const char IdsSeparator = ';';

		public string Id { get; set; }
		public Dictionary<string, object> Properties { get; set; }
		public List<string> Roles { get; set; }
		public AccountLockStateInfo LockState { get; set; }
		public Dictionary<string, object> CustomState { get; set; }
		public HashSet<SecurityCredentials> Credentials { get; set; }

		public AccountInfo()
		{
			this.Properties = new Dictionary<string, object>();
			this.Roles = new List<string>();
			this.LockState = new AccountLockStateInfo();
			this.CustomState = new Dictionary<string, object>();
			this.Credentials = new HashSet<SecurityCredentials>();
		}

		public static IEnumerable<string> GetIds()
		{
			// An unset key yields an empty string, which splits to no ids; RemoveEmptyEntries also
			// drops blanks, such as those from a trailing separator.
			return PlayerPrefs.GetString(IdsPrefsKey).Split(new[] { IdsSeparator }, StringSplitOptions.RemoveEmptyEntries);
		}

		public static bool TryLoad(string id, out AccountInfo accountInfo)
		{
			accountInfo = null;
			if (string.IsNullOrEmpty(id)) return false;

			var json = PlayerPrefs.GetString(PrefsKeyPrefix + id);
			if (string.IsNullOrEmpty(json)) return false;

			try
			{
				// Any parse failure ends as false with a null result rather than an exception.
				accountInfo = Json.Deserialize<AccountInfo>(json);
			}
			catch (Exception)
			{
				accountInfo = null;
			}
			return accountInfo != null;
		}

		public void Save()
		{
			if (string.IsNullOrEmpty(this.Id)) throw new InvalidOperationException("Can't save an account without an id.");
			// An id holding the separator would split into separate entries in the id list; for
			// example, 'a;b' would be listed as 'a' and 'b'.
			if (this.Id.IndexOf(IdsSeparator) >= 0) throw new InvalidOperationException(string.Format("Account id '{0}' contains '{1}'.", this.Id, IdsSeparator));

			PlayerPrefs.SetString(PrefsKeyPrefix + this.Id, Json.SerializeToString(this));
			var ids = GetIds().ToList();
			if (!ids.Contains(this.Id))
			{
				ids.Add(this.Id);
				PlayerPrefs.SetString(IdsPrefsKey, string.Join(IdsSeparator.ToString(), ids.ToArray()));
			}
			PlayerPrefs.Save();
		}

		public void Delete()
		{
			if (string.IsNullOrEmpty(this.Id)) return;

			PlayerPrefs.DeleteKey(PrefsKeyPrefix + this.Id);
			var ids = GetIds().Where(id => id != this.Id).ToArray();
			PlayerPrefs.SetString(IdsPrefsKey, string.Join(IdsSeparator.ToString(), ids));
			PlayerPrefs.Save();
		}
	}
}
