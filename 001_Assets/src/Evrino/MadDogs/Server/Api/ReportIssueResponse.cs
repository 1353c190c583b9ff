/*
 * Response returning the id of a reported issue.
 */
namespace Evrino.MadDogs.Server.Api
{
	public sealed class ReportIssueResponse : IResponse
	{
		public string IssueId { get; set; }
	}
}
