/*
 * Boss fight help request, with separate playcard id lists for the boss and the friend.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Game.UI.Canvases.Messages
{
	public class BossInviteMessage : Message
	{
		public List<string> BossPlaycards;

		public List<string> FriendPlaycards;	
	}
}
