/*
 * Mail message for a battle invite, carrying the sender's playcard template ids.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Game.UI.Canvases.Messages
{
	public class BattleInviteMessage : Message
	{
		public List<string> Playcards;	
	}
}
