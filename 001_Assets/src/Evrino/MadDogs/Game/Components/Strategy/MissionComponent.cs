/*
 * Stores a mission's template, whether it is new and the stars earned on it.
 */
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Strategy
{
	public sealed class MissionComponent : IComponent
	{
		public string TemplateId { get; set; }
		public bool IsNew { get; set; }
		public int Stars { get; set; }
	}
}
