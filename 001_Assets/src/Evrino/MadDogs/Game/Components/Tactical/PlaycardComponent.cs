/*
 * Tactical copy of a playcard. The constructor sets ExternalId to -1 and Level to 1 until real
 * values are assigned.
 */
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public sealed class PlaycardComponent : IComponent
	{
		public PlaycardComponent()
		{
			this.ExternalId = -1;
			this.Level = 1;
		}

		public int Id { get; set; }
		public int ExternalId { get; set; }
		public string TemplateId { get; set; }
		public int Level { get; set; }
		public string UtilityItemTemplateId { get; set; }
	}
}
