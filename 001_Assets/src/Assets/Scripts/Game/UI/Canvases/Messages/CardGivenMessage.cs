/*
 * Mail message for donated cards; in UiMail the per-person counts add up to Count, as 1 + 2 = 3.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Game.UI.Canvases.Messages
{
	public class CardGivenMessage : Message
	{
		public Dictionary<string, int> Persons;
		public string PlaycardTemplateId;
		public int Count;
	}

}
