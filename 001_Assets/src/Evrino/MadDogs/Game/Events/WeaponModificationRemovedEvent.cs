/*
 * Event naming the weapon item, the template id of the modification taken off it, and IsDestroyed,
 * which tells whether the modification was destroyed. ToString prints all three.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class WeaponModificationRemovedEvent : IEvent
	{
		public WeaponModificationRemovedEvent()
		{
		}

		public WeaponModificationRemovedEvent(int weaponItemId, string weaponModificationTemplateId, bool isDestroyed)
		{
			this.WeaponItemId = weaponItemId;
			this.WeaponModificationTemplateId = weaponModificationTemplateId;
			this.IsDestroyed = isDestroyed;
		}

		public int WeaponItemId { get; set; }
		public string WeaponModificationTemplateId { get; set; }
		public bool IsDestroyed { get; set; }

		public override string ToString()
		{
			return string.Format("WeaponModificationRemovedEvent WeaponItemId: {0}, WeaponModificationTemplateId: {1}, IsDestroyed: {2}", this.WeaponItemId, this.WeaponModificationTemplateId, this.IsDestroyed);
		}
	}
}
