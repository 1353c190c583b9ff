/*
 * Holds an owned car's id, its template and whether it is in the squad.
 */
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Strategy
{
	public sealed class CarComponent : IComponent
	{
		public int Id { get; set; }
		public string TemplateId { get; set; }
		public bool IsInSquad { get; set; }
	}
}
