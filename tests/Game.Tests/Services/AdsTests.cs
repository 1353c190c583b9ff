/*
 * Checks the rewarded-video flow when no ad is available. After Init, a request and a show for the
 * Casino place, each given two frames, must together deliver exactly one answer, and that answer
 * is false, so no bonus is granted.
 */
using System.Collections.Generic;
using Ads;
using Xunit;

namespace Game.Tests.Services
{
    public class AdsTests : EngineTest
    {
        [Fact]
        public void ARequestWithNoAdReportsFailureAndGivesNoBonus()
        {
            AdsHelper.Init("account", true);
            var answers = new List<bool>();

            AdsHelper.TryRequestRewardedVideoAd(AdsHelper.AdPlaceType.Casino, answers.Add);
            Frames(2);
            AdsHelper.TryShowRewardedVideoAd(AdsHelper.AdPlaceType.Casino, answers.Add);
            Frames(2);

            Assert.Equal(new[] { false }, answers);
        }
    }
}
