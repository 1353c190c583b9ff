/*
 * Entry in a clan list. SetClanInfo fills the labels from a clan record and the game settings, and
 * keeps the record. The info button opens the clan profile screen and hands that record to it.
 */
using Assets.Scripts.Game.UI.Canvases;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.GameParameters;

namespace Assets.Scripts.Game.UI.Profiles
{
	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;


	using DataOwner;

	using Evrino.MadDogs.Server.Api.Channels.ClanRoom;


	public class UiClanListProfile : UiCanvasElement
	{
		[SerializeField]
		private Image clanIcon;
		[SerializeField]
		private Text clanName;
		[SerializeField]
		private Text clanRequirements;
		[SerializeField]
		private Text clanCountry;
		[SerializeField]
		private Text clanMembers;
		[SerializeField]
		private Text clanScore;
		[SerializeField]
		private Button infoButton;

		private ClanInfo clanInfo;

		private void Start()
		{
			infoButton.onClick.AddListener(OnButtonClicked);
		}

		private void OnButtonClicked()
		{
			var uiManager = UiManager;
			uiManager.UiScreenManager.RedirectTo(UiScreen.UiClanProfile);
			// The canvas is looked up after the redirect, and the result is used without a null
			// check.
			uiManager.UiCanvasManager.FindCanvas<UiClanProfile>().SetClanInfo(clanInfo);
		}

		public void SetClanInfo(ClanInfo info, GameData gamedata)
		{
			clanInfo = info;
			clanIcon.sprite = UiClanIconHelper.LoadSprite(info);
			clanName.text = info.Name;
			// Shows current members against the maximum; for example, 12 members with a limit of
			// 30 gives "12/30".
			clanMembers.text = info.Members.Count + "/" + gamedata.ClanSettings.MaxMembers;
			clanScore.text = info.Score.ToString();
			clanRequirements.text = clanInfo.MembershipScoreRequirement.ToString();
			// First throws if no location returned by GetClanLocations has the clan's country id.
			clanCountry.text = gamedata.GetClanLocations(false).First(l => l.Id == info.Country).Name;
		}
	}
}
