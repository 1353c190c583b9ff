/*
 * Clan location with an id and a localized name; Name only returns Name_ByLanguage and has no
 * setter.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanLocation
	{
		public string Id { get; set; }
		public string Name_ByLanguage { get; set; }
		public string Name { get { return this.Name_ByLanguage; } }
	}
}
