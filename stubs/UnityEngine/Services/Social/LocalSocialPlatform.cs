// Stand-in for the Unity engine: the default social platform. There is no service to sign in to,
// so authentication and friend loading always report failure.
using System;

namespace UnityEngine.SocialPlatforms
{
    internal sealed class LocalSocialPlatform : ISocialPlatform
    {
        private readonly LocalUser user;

        public LocalSocialPlatform()
        {
            user = new LocalUser(this);
        }

        public ILocalUser localUser { get { return user; } }

        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            // Always reports failure here; Unity's local platform reports success and marks its
            // user as authenticated.
            if (callback != null)
                callback(false);
        }

        public void LoadFriends(ILocalUser user, Action<bool> callback)
        {
            // Always reports failure with no friends here; Unity's local platform fills in a few
            // friends and reports success.
            if (callback != null)
                callback(false);
        }

        private sealed class LocalUser : ILocalUser
        {
            private readonly ISocialPlatform platform;

            public LocalUser(ISocialPlatform platform)
            {
                this.platform = platform;
            }

            public string userName { get { return string.Empty; } }
            public string id { get { return string.Empty; } }
            public bool isFriend { get { return false; } }
            public IUserProfile[] friends { get { return new IUserProfile[0]; } }
            public bool authenticated { get { return false; } }
            public bool underage { get { return false; } }

            public void Authenticate(Action<bool> callback)
            {
                platform.Authenticate(this, callback);
            }

            public void LoadFriends(Action<bool> callback)
            {
                platform.LoadFriends(this, callback);
            }
        }
    }
}
