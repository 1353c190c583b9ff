/*
 * Notification kinds, from server and email messages to clan, mission and timer notices.
 */
namespace Evrino.MadDogs.Server.Api.Rest
{
	public enum NotificationMessageType
	{
		ServerMessage,
		ForcedServerMessage,
		EventsDisabledServerMessage,
		EmailMessage,
		ChatAdminMessage,
		ClanActionMessage,
		ClanChanged,
		MissionAlert,
		MissionCompleted,
		MissionShutdown,
		TimerStateChanged
	}
}
