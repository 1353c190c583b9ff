/*
 * Event naming the weapon item that received a modification and the template id of that
 * modification. The parameterless constructor leaves the id at 0 and the template null.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class WeaponModificationInstalledEvent : IEvent
	{
		public WeaponModificationInstalledEvent()
		{
		}

		public WeaponModificationInstalledEvent(int weaponItemId, string weaponModificationTemplateId)
		{
			this.WeaponItemId = weaponItemId;
			this.WeaponModificationTemplateId = weaponModificationTemplateId;
		}

		public int WeaponItemId { get; set; }
		public string WeaponModificationTemplateId { get; set; }

		public override string ToString()
		{
			return string.Format("WeaponModificationInstalledEvent WeaponItemId: {0}, WeaponModificationTemplateId: {1}", this.WeaponItemId, this.WeaponModificationTemplateId);
		}
	}
}
