/*
 * Holds an item's id, template, stack quantity, flags and free status. ToString prints it as, for
 * example, Item #7 medkit x3.
 */
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Components.Strategy
{
	public sealed class ItemComponent : IComponent
	{
		public int Id { get; set; }
		public string TemplateId { get; set; }
		public int Quantity { get; set; }
		public ItemFlags Flags { get; set; }
		public bool IsFree { get; set; }

		public override string ToString()
		{
			return string.Format("Item #{0} {1} x{2}", this.Id, this.TemplateId, this.Quantity);
		}
	}
}
