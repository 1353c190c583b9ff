/*
 * Requests ratings from the server when the canvas is initialized. Once the response arrives, a
 * coroutine clones the hidden profile row for each rated user, one per frame. Each clone gets that
 * user's info and a level taken from the score ladder. If the request fails, the error is logged
 * and no rows appear.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Plugins.Async;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Profiles;
using Evrino.MadDogs.Server.Api.Rest;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
	[UiResource("Ratings/UiRatings")]
	[UiTopPanelDisabled]
	public class UiRatings : UiCanvas
	{
		[SerializeField] private UiRatingPlayerProfile userProfile;
		
		public override void Initialize()
		{
			base.Initialize();
			// The serialized row is only a template for the clones, so it is hidden. Each clone is
			// activated individually once it is filled in.
			userProfile.gameObject.Disable();
			StrategyGameInstance.ServerApi.GetRatings().ContinueWith(OnRatingsLoaded);
		}

		private IEnumerator OnRatingLoadedCoroutine(RatingsResponse response)
		{
			var cachedUserInfo = StrategyGameInstance.ServerApi.CachedUserInfo;
			var cachedUserBgItemId = cachedUserInfo.UserBackgroundTemplateId;
			var cachedUserBgTemplate = GameData.GetBackgroundTemplate(cachedUserBgItemId);

			foreach (var userInfo in response.UserInfos)
			{
				var ratingItem = Instantiate(userProfile);
				// Yielding after each Instantiate spreads row creation across frames, one row per
				// frame, instead of building the whole list in one frame.
				yield return null;
				// Passing false to SetParent keeps the row's local layout values instead of
				// preserving its world position.
				ratingItem.transform.SetParent(transform, false);
				ratingItem.userRatingInfo = userInfo;
				// Uses the first ladder step whose Score is at least the user's score. With steps
				// 100/L1 and 200/L2, a score of 150 gets L2. A score above the top step gets the
				// top step's level.
				var ladderStep = response.UserScoreLadder.Find(ladder => ladder.Score >= userInfo.Score)
					?? response.UserScoreLadder[response.UserScoreLadder.Count - 1];
				ratingItem.userLevel = ladderStep.Level;
				ratingItem.gameObject.SetActive(true);
			}

			yield return null;
		}

		private void OnRatingsLoaded(Promise<RatingsResponse> promise)
		{
			// On error nothing is shown: the canvas keeps only its hidden template row.
			if (promise.HasErrors)
			{
				Log.Error(promise.Error);
				return;
			}

			var response = promise.GetResult();
			StartCoroutine(OnRatingLoadedCoroutine(response));
		}
	}
}
