/*
 * Reads the single player entity, found by tag, and derives values from it. Money, score and
 * experience are item quantities summed through ItemsHelper. Roulette rolls, premium and star case
 * timing compare stored tick timestamps against world time or a given time, using GameData
 * periods.
 */
using System;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Rest;

namespace Evrino.MadDogs.Game.Helpers.Strategy
{
	public sealed class PlayerHelper : StrategyHelper
	{
		public const string ScoreItemId = "Score";
		public const string ExperienceItemId = "Experience";

		public PlayerHelper(GameWorld gameWorld)
			: base(gameWorld)
		{
		}

		public int Level
		{
			get { return this.GetPlayer().Level; }
		}

		public bool HasPremium
		{
			// Premium holds only while its expiration tick lies strictly after the world's current
			// time.
			get { return this.GetPlayer().PremiumExpirationTime > this.GameWorld.Time.Ticks; }
		}

		public int Money
		{
			get { return this.GameWorld.Strategy.Items.GetQuantity(this.Resolve<GameData>().Items.Money.Id); }
		}

		public int RealMoney
		{
			get { return this.GameWorld.Strategy.Items.GetQuantity(this.Resolve<GameData>().Items.RealMoney.Id); }
		}

		public int Score
		{
			get { return this.GameWorld.Strategy.Items.GetQuantity(ScoreItemId); }
		}

		public int Experience
		{
			get { return this.GameWorld.Strategy.Items.GetQuantity(ExperienceItemId); }
		}

		public EventsTracker EventsTracker
		{
			get { return this.GetPlayer().EventsTracker; }
		}

		public Entity GetPlayerEntity()
		{
			var entity = this.GameWorld.World.Player;
			// Every property and method here goes through this, so a world without a player throws
			// on each of them.
			if (entity == null) throw new InvalidOperationException("The world has no player.");
			return entity;
		}

		public PlayerComponent GetPlayer()
		{
			return this.GetPlayerEntity().GetComponent<PlayerComponent>();
		}

		// The roulette's free and advertisement rolls refill to the settings' amounts once their period has passed
		// since the last refill; the refill itself is stored when a roll is played.
		public int GetRouletteFreeRolls()
		{
			return this.GetRouletteFreeRolls(this.GameWorld.Time.Ticks);
		}

		public int GetRouletteFreeRolls(long timeTicks)
		{
			var player = this.GetPlayer();
			var settings = this.Resolve<GameData>().CasinoSettings;
			// Example: last refill at tick 100 with a period of 50 ticks. At 149 the stored count
			// is returned; at 150 or later it is the full settings amount, whatever was spent.
			return IsDue(player.LastRouletteFreeRollUpdateTime, settings.FreeRollsPeriod, timeTicks) ? settings.FreeRolls : player.RouletteFreeRolls;
		}

		public int GetRouletteAdvertisementRolls()
		{
			return this.GetRouletteAdvertisementRolls(this.GameWorld.Time.Ticks);
		}

		public int GetRouletteAdvertisementRolls(long timeTicks)
		{
			var player = this.GetPlayer();
			var settings = this.Resolve<GameData>().CasinoSettings;
			return IsDue(player.LastRouletteAdvertisementRollUpdateTime, settings.AdvertisementRollsPeriod, timeTicks) ? settings.AdvertisementRolls : player.RouletteAdvertisementRolls;
		}

		public TimeSpan GetNextRouletteFreeRollUpdateTime()
		{
			// Returns a point in time as ticks, the last refill plus the period, not the time left
			// until it.
			return TimeSpan.FromTicks(this.GetPlayer().LastRouletteFreeRollUpdateTime) + this.Resolve<GameData>().CasinoSettings.FreeRollsPeriod;
		}

		public TimeSpan GetNextRouletteAdvertisementRollUpdateTime()
		{
			return TimeSpan.FromTicks(this.GetPlayer().LastRouletteAdvertisementRollUpdateTime) + this.Resolve<GameData>().CasinoSettings.AdvertisementRollsPeriod;
		}

		// The star case can be received again a period after the last one (at once if none was received yet).
		public TimeSpan GetTimeToStarCaseUpdate(long timeTicks)
		{
			var last = this.GetPlayer().LastStarCaseTime;
			if (last == 0) return TimeSpan.Zero;
			// Example: last case at 10 hours, period 24 hours, now 30 hours gives 4 hours; past 34
			// hours it stays at zero.
			var next = last + this.Resolve<GameData>().CaseSettings.StarCasePeriod.Ticks;
			return TimeSpan.FromTicks(Math.Max(0, next - timeTicks));
		}

		internal static bool IsDue(long lastUpdateTime, TimeSpan period, long timeTicks)
		{
			// Inclusive: reaching exactly the last time plus the period counts as due.
			return timeTicks >= lastUpdateTime + period.Ticks;
		}
	}
}
