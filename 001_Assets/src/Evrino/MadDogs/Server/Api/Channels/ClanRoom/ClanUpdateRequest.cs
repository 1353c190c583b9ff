/*
 * Request to change a clan's name, picture, description, membership conditions, score requirement
 * and location in one message.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanUpdateRequest
	{
		public ClanUpdateRequest()
		{
		}

		public ClanUpdateRequest(string newName, string newPicture, string newDescription, ClanMembershipConditions? newMembershipConditions, int? newMembershipScoreRequirement, string newLocation)
		{
			this.NewName = newName;
			this.NewPicture = newPicture;
			this.NewDescription = newDescription;
			this.NewMembershipConditions = newMembershipConditions;
			this.NewMembershipScoreRequirement = newMembershipScoreRequirement;
			this.NewLocation = newLocation;
		}

		public string NewName { get; set; }
		public string NewPicture { get; set; }
		public string NewDescription { get; set; }
		/// <summary>
		/// The membership conditions and score requirement are nullable and the strings are
		/// references, so each field can be null independently of the others.
		/// </summary>
		public ClanMembershipConditions? NewMembershipConditions { get; set; }
		public int? NewMembershipScoreRequirement { get; set; }
		public string NewLocation { get; set; }
	}
}
