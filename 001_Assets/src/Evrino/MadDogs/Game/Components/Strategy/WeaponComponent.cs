/*
 * Strategy-layer weapon data: id, template, type, a level that starts at 1, and an ordered set of
 * modification template ids that starts empty.
 */
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Components.Strategy
{
	public sealed class WeaponComponent : IComponent
	{
		public WeaponComponent()
		{
			this.Level = 1;
			this.WeaponModificationTemplateIds = new OrderedSet<string>();
		}

		public int Id { get; set; }
		public string TemplateId { get; set; }
		public WeaponType Type { get; set; }
		public int Level { get; set; }
		public OrderedSet<string> WeaponModificationTemplateIds { get; set; }
	}
}
