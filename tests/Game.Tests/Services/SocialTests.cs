/*
 * Asserts that SocialAPI's Authorizaton reports failure with a null result for each of four social
 * services, turning every callback into one text answer.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests.Services
{
    public class SocialTests : EngineTest
    {
        [Fact]
        public void SignInThroughEverySocialNetworkReportsFailure()
        {
            var social = new GameObject("SocialAPI").AddComponent<SocialAPI>();
            Frames(1);
            var answers = new List<string>();

            foreach (var service in new[] { SocialAPI.SocialService.googlePlay, SocialAPI.SocialService.fb, SocialAPI.SocialService.ok, SocialAPI.SocialService.gameCenter })
                social.Authorizaton(service, (success, result) => answers.Add(service + " " + success + " " + (result == null)));
            Client.Until(() => answers.Count == 4);

            // Callbacks may arrive in any order, so the answers are sorted to match the
            // alphabetical expected list.
            answers.Sort();
            Assert.Equal(new[] { "fb False True", "gameCenter False True", "googlePlay False True", "ok False True" }, answers);
        }
    }
}
