/*
 * Holds a stuff entity's template, owner id and ability template id.
 */
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public sealed class StuffComponent : IComponent
	{
		public string TemplateId { get; set; }
		public int OwnerId { get; set; }
		public string AbilityTemplateId { get; set; }
	}
}
