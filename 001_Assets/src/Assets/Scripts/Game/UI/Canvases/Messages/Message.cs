/*
 * Base mail message for every mail type; UiMessage reads its sender, time, theme and unread flag
 * for each list row.
 */
using Assets.Scripts.Game.UI.Common;

namespace Assets.Scripts.Game.UI.Canvases.Messages
{
    public class Message : IUiData
	{
		public string Id { get; set; }

	    public string SenderName;

	    /// <summary>
	    /// Held as DateTime ticks of 100 ns each; UiMessage turns it back into a DateTime for
	    /// display.
	    /// </summary>
	    public long Time;

	    public string Theme;

		public bool IsUnread;
	}
}
