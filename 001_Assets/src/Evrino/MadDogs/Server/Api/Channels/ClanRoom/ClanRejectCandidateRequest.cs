/*
 * Request to reject a clan candidate, identified by profile id.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanRejectCandidateRequest
	{
		/// <summary>
		/// The parameterless constructor leaves the candidate id null.
		/// </summary>
		public ClanRejectCandidateRequest()
		{
		}

		public ClanRejectCandidateRequest(string candidateProfileIdToReject)
		{
			this.CandidateProfileIdToReject = candidateProfileIdToReject;
		}

		public string CandidateProfileIdToReject { get; set; }
	}
}
