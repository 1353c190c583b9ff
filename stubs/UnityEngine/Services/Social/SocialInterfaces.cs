// Stand-in for the Unity engine: the social platform interfaces of UnityEngine.SocialPlatforms.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Unity's IUserProfile also carries image and state, which this stub leaves out.
    /// </summary>
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        IUserProfile[] friends { get; }
        bool authenticated { get; }
        bool underage { get; }

        void Authenticate(Action<bool> callback);

        void LoadFriends(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void Authenticate(ILocalUser user, Action<bool> callback);

        void LoadFriends(ILocalUser user, Action<bool> callback);
    }
}
