/*
 * Kinds of message that can appear in a clan room, covering chat, membership, playcard and
 * clan-update notices.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public enum ClanMessageType
	{
		ChatMessage,
		MessageOfTheDay,
		ChatMessageOfTheDayChanged,
		MemberJoined,
		MemberKicked,
		PlaycardAsked,
		PlaycardDonated,
		PlaycardRequestCooldown,
		RequestedPlaycards,
		ReceivedDonatedPlaycards,
		ReceivedInvite,
		ReceivedQuit,
		ReceivedKick,
		ReceivedDismiss,
		ReceivedMemberRankChange,
		ReceivedClanUpdated
	}
}
