/*
 * Builds the mail screen. Initialize hooks every playcard item on the canvas to a playcard info
 * popup and fills a pooled list of UiMessage rows with seven messages made in code, covering each
 * mail type. Playcard ids in those messages are drawn at random from the templates the player
 * owns, using the helpers below. Each message's time is set back from now by a fixed number of
 * ticks. Clicking a row is handled by UiMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Assets.Scripts.Game.UI.Items;
using Evrino.MadDogs.Game.Components.Strategy;
using Time = System.Threading.Thread;

namespace Assets.Scripts.Game.UI.Canvases.Messages
{
	[UiTopPanelDisabled]
	[UiResource("Mail/UiMail")]
	public class UiMail : UiCanvas
	{
		[SerializeField]
		private UiMessage messageCard;

		public override void Initialize()
		{
			base.Initialize();
			// Each child item is expected to carry a Button, and every one gets the same handler.
			foreach (var item in GetComponentsInChildren<UiBaseItem>())
			{
				item.GetComponent<Button>().onClick.AddListener(OnPlaycardClicked);
			}

			// messageCard is the row the pooled accepter uses to show each message.
			var accepter = new UiPoolDataAccepter<UiMessage>(messageCard, false);
			accepter.SetData(new List<IUiData>
			{
				new UpdateMessage
				{
					// Ticks are 100 ns, so the 9000000000 below puts this message 15 minutes back;
					// the later offsets give 12, 7 and 2 minutes.
					SenderName = "Administration",
					Time = DateTime.Now.Ticks - 9000000000,
					Theme = "Обновился баланс игры и добавились новые функции",
					UpdateText = "Визит ФИФА на строящийся стадион Крестовского острова был закрытым от прессы. В последний день октября без лишних свидетелей на арену прибыли самые главные лица в деле проведения игр 2018-го — Колин Смит, директор по организации соревнований ФИФА, руководитель департамента по подготовке чемпионатов мира Кристиан Унгер и представители российского «Оргкомитета-2018».",
					IsUnread = false
				},
				new CardGivenMessage
				{
					SenderName = "Clan",
					Time = DateTime.Now.Ticks - 7200000000,
					Theme = "Вам пожертвовали карты",
					IsUnread = false,
					PlaycardTemplateId = GetRandomPlaycard(),
					Count = 3,
					Persons = new Dictionary<string, int>()
					{
						{"SOMEBODY",1},
						{"MR BINELLY", 2}
					}
				},
				new BattleInviteMessage
				{
					SenderName = "JOHNY2016",
					Time = DateTime.Now.Ticks - 4200000000,
					Theme = "Вызывает тебя на бой",
					IsUnread = false,
					Playcards = GetPlaycards()
				},
				new ClanInvite()
				{
					SenderName = "MASTERLOMASTER",
					Time = DateTime.Now.Ticks,
					Theme = "ПРИГЛАШЕНИЕ В КЛАН",
					IsUnread = true
				},
				new BattleInviteMessage
				{
					SenderName = "JOHNY2016",
					Time = DateTime.Now.Ticks - 1200000000,
					Theme = "Вызывает тебя на бой",
					IsUnread = true,
					Playcards = GetPlaycards()
				},
				new BossInviteMessage
				{
					SenderName = "POKEMOSHA",
					Time = DateTime.Now.Ticks,
					Theme = "Просит помощи в бою с боссом",
					IsUnread = true,
					BossPlaycards = GetPlaycards(),
					FriendPlaycards = GetPlaycards()
				},
				new CardGivenMessage
				{
					SenderName = "Clan",
					Time = DateTime.Now.Ticks,
					Theme = "Вам пожертвовали карты",
					IsUnread = true,
					PlaycardTemplateId = GetRandomPlaycard(),
					Count = 7,
					Persons = new Dictionary<string, int>()
					{
						{"SOMEBODY",1 },
						{"MR BINELLY", 2 },
						{"SUPERMAN", 1 },
						{"PIKACHU", 3 },
					}
				}
			}, false, true);
		}

		/// <summary>
		/// Picks 4 distinct random cards. If the player owns fewer than 4 distinct templates, the
		/// list holds all of them.
		/// </summary>
		private List<string> GetPlaycards()
		{
			var playcards = new List<string>();
			// Example: owned items with templates A, A, B give a target of 2, and the loop draws
			// until both A and B are in the list; with no owned cards the target is 0 and the list
			// comes back empty.
			var target = Math.Min(4, GameWorld.Strategy.Items.ListPlaycards()
				.Select(p => p.GetComponent<PlaycardComponent>().TemplateId).Distinct().Count());
			while (playcards.Count < target)
			{
				var playcard = GetRandomPlaycard();
				// A duplicate draw is discarded and the loop draws again.
				if (playcards.Contains(playcard))
					continue;
				playcards.Add(playcard);
			}
			return playcards;
		}

		private string GetRandomPlaycard()
		{
			var playcards = GameWorld.Strategy.Items.ListPlaycards().ToList();
			// Draws over items, not templates, so with items A, A, B the template A comes up two
			// times in three.
			var rand = UnityEngine.Random.Range(0, playcards.Count);
			return playcards[rand].GetComponent<PlaycardComponent>().TemplateId;

		}

		private void OnPlaycardClicked()
		{
			// Every item opens info for the same fixed template, whichever one was clicked.
			UiManager.ShowPlaycardInfo("PlaycardPhilAnarchist");
		}
	}
}
