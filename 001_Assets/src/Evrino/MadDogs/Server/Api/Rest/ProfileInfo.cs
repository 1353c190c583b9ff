/*
 * Player profile data: identity, level and score, win and defeat counts, clan membership, premium
 * expiry, notification permissions, and lists of unlocked templates, clan applications and
 * showcase items.
 */
using System;
using System.Collections.Generic;
using Evrino.MadDogs.Game.Components.Strategy;

namespace Evrino.MadDogs.Server.Api.Rest
{
	public sealed class ProfileInfo
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public int Level { get; set; }
		public float LevelProgress { get; set; }
		public int Score { get; set; }
		public int Victories { get; set; }
		public int Defeats { get; set; }
		public string ClanId { get; set; }
		public string ClanName { get; set; }
		public string ClanPicture { get; set; }
		/// <summary>
		/// Nullable, so a profile may carry no premium expiration date at all.
		/// </summary>
		public DateTime? PremiumExpirationDate { get; set; }
		public ProfileNotificationPermissions NotificationPermissions { get; set; }
		public List<string> UnlockedPlaycardTemplateIds { get; set; }
		public List<string> AppliedToClanIds { get; set; }
		public List<CarComponent> ShowcaseCars { get; set; }
		public List<PlaycardComponent> ShowcasePlaycards { get; set; }
	}
}
