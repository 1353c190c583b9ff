/*
 * Wraps sign-in, profile, friend-list and invite calls for Google Play Games, VK, Odnoklassniki
 * and Facebook in one Unity component, and turns each service's callback style into plain Action
 * delegates. Awake registers the first instance as the static Instance, keeps it across scene
 * loads and activates Play Games. Start captures the VkApi instance, so the VK paths depend on
 * Start having run. Callers sign in through Authorizaton, which answers with a success flag and an
 * AuthResult, and then fetch data through the GetProfile, GetFriends and Invite methods, which
 * hand back UserProfile or UserProfiles values typed as object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using com.playGenesis.VkUnityPlugin;
using Assets.Plugins.Logs;
using Evrino.MadDogs;
using GameDevWare.Serialization;
using Odnoklassniki.HTTP;
using Facebook.Unity;

/// <summary>
/// Meant to live on a GameObject as a single shared component; other code reaches it through the
/// static Instance property rather than by searching the scene.
/// </summary>
public class SocialAPI : MonoBehaviour {

    /// <summary>
    /// The member names are also wire values: Authorizaton fills AuthResult.service with ToString()
    /// of these, for example "googlePlay" or "vk".
    /// </summary>
    public enum SocialService {
        none, vk, fb, ok, googlePlay, gameCenter
    }
    private static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(SocialAPI));
    /// <summary>
    /// Holds the first SocialAPI whose Awake ran; later instances never replace it, and it stays
    /// null until some Awake runs.
    /// </summary>
    private static SocialAPI _instance;
    /// <summary>
    /// Only GetCurrentSocialService writes this, so it stays none until that method is called.
    /// </summary>
    public SocialService CurrentService { get; private set; }
    /// <summary>
    /// Assigned in Start from VkApi.VkApiInstance, so it is null during Awake and before Start.
    /// </summary>
    private VkApi VK;

    /// <summary>
    /// Reports true once the SDK is initialized, running the same ActivateApp step on both the
    /// fresh-init and already-initialized paths. The second delegate given to Init reports false,
    /// which Authorizaton treats as an init failure.
    /// </summary>
    private void InitializeFB(Action<bool> callback) {
        if(!FB.IsInitialized) {
            FB.Init(delegate {
                FB.ActivateApp();
                callback(true);
            }, delegate (bool re) {
                callback(false);
            });
        } else {
            FB.ActivateApp();
            callback(true);
        }
    }

    /// <summary>
    /// Forwards the init success flag unchanged to the callback.
    /// </summary>
    private void InitializeOK(Action<bool> callback) {
        OK.Init(delegate (bool success) {
            callback(success);
        });
    }

    /// <summary>
    /// Holds the callback from the most recent VK Authorizaton call until OnLoggedInVK fires. A
    /// second VK sign-in started before the first finishes replaces it, so only the later caller is
    /// answered.
    /// </summary>
    private System.Action<bool, AuthResult> vkOnLoginCallback;
    /// <summary>
    /// Runs when the VkApi LoggedIn event fires and answers the stored callback with the current VK
    /// token and user id.
    /// </summary>
    private void OnLoggedInVK() {
        try {
            // Unsubscribes first so that a later LoggedIn event does not answer this callback a
            // second time. The try ensures that a failed unsubscribe is only logged and the
            // callback still runs.
            VkApi.VkApiInstance.LoggedIn -= OnLoggedInVK;
        }
        catch(Exception ex) { Log.Error(ex); }
        if(vkOnLoginCallback != null) vkOnLoginCallback(true, new AuthResult() {
            service = SocialService.vk.ToString(),
            token = VkApi.CurrentToken.access_token,
            uid = VkApi.CurrentToken.user_id
        });
    }

    /// <summary>
    /// Only the first instance becomes _instance, but every instance is kept alive across scene
    /// loads.
    /// </summary>
    void Awake() {
        if(_instance == null) {
            _instance = this;
        }
        GameObject.DontDestroyOnLoad(transform.gameObject);

        // Builds a Play Games configuration with default settings and makes Play Games the active
        // Social platform. GetProfileGoog and GetFriendsGoog depend on this when they cast
        // Social.localUser and friends to Play Games types.
        PlayGamesClientConfiguration.Builder builder = new PlayGamesClientConfiguration.Builder();
        PlayGamesClientConfiguration config = builder.Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
    }

    void Start() {
        VK = VkApi.VkApiInstance;
    }

    /// <summary>
    /// Always chooses googlePlay and reports success at once, without checking any sign-in state.
    /// </summary>
    public void GetCurrentSocialService(Action<bool, SocialService> callback) {
        CurrentService = SocialService.googlePlay;
        callback.Invoke(true, SocialService.googlePlay);
    }

    /// <summary>
    /// GetCurrentSocialService always reports googlePlay, so the Google profile is loaded; the vk,
    /// ok and fb branches run only if that service is reported.
    /// </summary>
    public void GetSocialNetworkProfile(Action<UserProfile> callback) {
        GetCurrentSocialService(delegate (bool success, SocialService service) {
            if(success) {
                switch(service) {
                    // Each loader returns object, so the cast back to UserProfile depends on every
                    // loader passing a UserProfile.
                    case SocialService.vk: GetProfileVK(delegate (object re) {
                        callback((UserProfile)re);
                    }); break;
                    case SocialService.ok: GetProfileOK(delegate (object re) {
                        callback((UserProfile)re);
                    }); break;
                    case SocialService.fb: GetProfileFB(delegate (object re) {
                        callback((UserProfile)re);
                    }); break;
                    case SocialService.googlePlay: GetProfileGoog(delegate (object re) {
                        callback((UserProfile)re);
                    }); break;
                    default: callback(null); break;
                }
            }
            else {
                callback(null);
            }
        });
    }

    /// <summary>
    /// Returns an empty string instead of calling GetIdToken when Play Games is not authenticated,
    /// so callers must treat "" as no token.
    /// </summary>
    public void GetTokenId(Action<string> callback) {
        if(PlayGamesPlatform.Instance.IsAuthenticated()) {
            PlayGamesPlatform.Instance.GetIdToken(delegate (string id) {
                callback(id);
            });
        }
        else {
            callback(string.Empty);
        }
    }

    /// <summary>
    /// Each branch answers through callback(success, result). On failure the result is null. On
    /// success it carries the service name and user id, plus a token for fb, ok and vk only.
    /// </summary>
    public void Authorizaton(SocialService service, Action<bool, AuthResult> callback) {
        // callback (sucess, params)
        switch(service) {
            case SocialService.gameCenter:
                Log.Error("Apple's GameCenter is not available on current platform.");
                callback(false, null);
                break;
            case SocialService.googlePlay:
                // Social.localUser is the Play Games user here because Awake activated Play Games,
                // so an already signed-in user is reported without a second Authenticate call.
                if(!Social.localUser.authenticated) {
                    PlayGamesPlatform.Instance.Authenticate(delegate (bool sucess) {
                        if(sucess) {
                            callback(sucess, new AuthResult() {
                                uid = PlayGamesPlatform.Instance.localUser.id,
                                service = SocialService.googlePlay.ToString()
                            });
                        }
                        else {
                            callback(false, null);
                        }
                    });
                }
                else {
                    callback(true, new AuthResult() {
                        uid = PlayGamesPlatform.Instance.localUser.id,
                        service = SocialService.googlePlay.ToString()
                    });
                }
                break;
            case SocialService.fb:
                InitializeFB(delegate (bool isinit) {
                    if(isinit) {
                        if(!FB.IsLoggedIn) {
                            // Requests only the profile and friends read permissions, which
                            // GetProfileFB and GetFriendsFB later query.
                            List<string> PermissionsRead = new List<string>() {
                                "public_profile",
                                "user_friends"
                            };
                            FB.LogInWithReadPermissions(PermissionsRead, delegate (ILoginResult result) {
                                // Success is judged by the SDK's logged-in state after the dialog
                                // and not by the result object, so the result's token is read only
                                // on that path.
                                if(FB.IsLoggedIn) {
                                    callback(FB.IsLoggedIn, new AuthResult() {
                                        service = SocialService.fb.ToString(),
                                        token = result.AccessToken.TokenString,
                                        uid = result.AccessToken.UserId
                                    });
                                }
                                else {
                                    callback(false, null);
                                }
                            });
                        }
                        else {
                            // Already logged in: the current access token is reused without
                            // showing a login dialog.
                            callback(true, new AuthResult() {
                                service = SocialService.fb.ToString(),
                                token = AccessToken.CurrentAccessToken.TokenString,
                                uid = AccessToken.CurrentAccessToken.UserId
                            });
                        }
                    }
                    else {
                        Log.Error("FB cant be initialized");
                        callback(false, null);
                    }
                });
                break;
            case SocialService.ok:
                InitializeOK(delegate (bool isinit) {
                    if(isinit) {
                        if(!OK.IsLoggedIn) {
                            OK.Auth(delegate (bool successAuth) {
                                if(successAuth) {
                                    // After Auth succeeds, a second call fetches only the uid
                                    // field, because the AuthResult needs the user id alongside
                                    // the access token.
                                    OK.GetCurrentUser(delegate (OKUserInfo userInfo) {
                                        callback(successAuth, new AuthResult() {
                                            service = SocialService.ok.ToString(),
                                            token = OK.AccessToken,
                                            uid = userInfo.uid
                                        });
                                    }, OKUserInfo.Field.uid);
                                }
                                else {
                                    callback(false, null);
                                }
                            });
                        }
                        else {
                            // Already logged in: skips Auth and fetches only the uid to build the
                            // same AuthResult as the branch above.
                            OK.GetCurrentUser(delegate (OKUserInfo userInfo) {
                                callback(OK.IsLoggedIn, new AuthResult() {
                                    service = SocialService.ok.ToString(),
                                    token = OK.AccessToken,
                                    uid = userInfo.uid
                                });
                            }, OKUserInfo.Field.uid);
                        }
                    }
                    else {
                        Log.Error("OK cant be initialized");
                        callback(false, null);
                    }
                });
                break;
            case SocialService.vk:
                // Unlike the other services, VK answers through the LoggedIn event. The callback
                // is stored and OnLoggedInVK is subscribed before Login is called.
                vkOnLoginCallback = callback;
                VK.LoggedIn += OnLoggedInVK;
                VK.Login();
                break;
        }
    }

    /// <summary>
    /// Builds the profile synchronously from the signed-in Play Games user, with url left null, and
    /// calls back before returning.
    /// </summary>
    public void GetProfileGoog(Action<object> callback) {
        PlayGamesLocalUser user = (PlayGamesLocalUser)Social.localUser;
        UserProfile profile = new UserProfile() {
            uid = user.id,
            name = user.userName,
            picture = user.AvatarURL,
            url = null
        };
        callback(profile);
    }

    /// <summary>
    /// Requests name, uid, profile URL and 128px picture fields, but builds the profile url from
    /// the uid rather than from the returned profile URL field.
    /// </summary>
    public void GetProfileOK(Action<object> callback) {
        OK.GetCurrentUser(delegate (OKUserInfo userInfo) {
            Debug.Log("!!!!!!!!!!!!!!!!!!!! GetProfileOK " + userInfo.name);
            callback(new UserProfile() {
                name = userInfo.name,
                uid = userInfo.uid,
                picture = userInfo.pic128x128,
                url = "https://ok.ru/profile/" + userInfo.uid
            });
        }, OKUserInfo.Field.name, OKUserInfo.Field.uid, OKUserInfo.Field.url_profile, OKUserInfo.Field.pic128x128);
    }

    /// <summary>
    /// Queries the signed-in user through users.get. On a VK error only the error message is logged
    /// and the callback is not invoked.
    /// </summary>
    public void GetProfileVK(Action<object> callback) {
        VKRequest request = new VKRequest() {
            url = "users.get?photo_50",
            CallBackFunction = (result) => {
                if(result.error != null) {
                    Debug.Log(result.error.error_msg);
                }
                else {
                    Debug.Log("------------------------ GetProfileVK ");
                    Debug.Log(result.response);
                    // The body is a JSON object whose "response" holds a list, and its first
                    // element is taken as the current user. The display name joins the first and
                    // last names with a space, so "Ann" and "Lee" give "Ann Lee".
                    var dict = Json.Deserialize<Dictionary<string, object>>(result.response);
                    var response = (List<object>)dict["response"];
                    VKUser profile = VKUser.Deserialize(response[0]);
                    callback(new UserProfile() { 
                        uid = profile.id.ToString(),
                        name = profile.first_name + " " + profile.last_name,
                        picture = profile.photo_200,
                        url = "https://vk.com/id" + profile.id
                    });
                }
            }
        };
        VK.Call(request);
    }

    public void GetProfileFB(Action<object> callback) {
        // Asks the Graph API for the link, the picture URL and the name of the signed-in user. The
        // result handler logs the raw result and the name field.
        string query = "/me?fields=link,picture{url},name";
        HttpMethod method = HttpMethod.GET;
        FacebookDelegate<IGraphResult> request = delegate (IGraphResult result) {
            Debug.Log("------------------------------- GetProfileFB " + result.RawResult);
            Debug.Log(result.ResultDictionary["name"]);
        };
        FB.API(query, method, request);
    }

    /// <summary>
    /// A non-empty page replaces the default friends query entirely, and an empty page uses the
    /// default query. The result is a UserProfiles with paging links when the response has a "data"
    /// list, and null when it has neither "error" nor "data".
    /// </summary>
    public void GetFriendsFB(Action<object> callback, string page = "") {
        string query = !string.IsNullOrEmpty(page) ? page : "/me/friends?fields=id,name,link,picture{url}";
        FB.API(query, HttpMethod.GET, delegate (IGraphResult result) {
            Debug.Log("----------------------------- GetFriendsFB " + result.RawResult);
            if(result != null) {
                // A Graph error object is logged by its message, and the method returns without
                // invoking the callback.
                if(result.ResultDictionary.ContainsKey("error")) {
                    var error = (Dictionary<string, object>)result.ResultDictionary["error"];
                    Debug.Log(error["message"]);
                    return;
                }
                else if(result.ResultDictionary.ContainsKey("data")) {
                    var userProfiles = new UserProfiles();
                    // The "previous" and "next" paging URLs are copied when they are present.
                    // total is never set on this path, so it stays 0.
                    if(result.ResultDictionary.ContainsKey("paging")) {
                        var paging = (Dictionary<string, object>)result.ResultDictionary["paging"];
                        if(paging.ContainsKey("previous")) userProfiles.fb_prevPage = (string)paging["previous"];
                        if(paging.ContainsKey("next")) userProfiles.fb_nextPage = (string)paging["next"];
                    }
                    userProfiles.list = new List<UserProfile>();
                    var response = (List<object>)result.ResultDictionary["data"];
                    foreach(var item in response) {
                        var dict = (Dictionary<string, object>)item;
                        var val = new UserProfile();
                        if(dict.ContainsKey("id")) val.uid = (string)dict["id"];
                        if(dict.ContainsKey("name")) val.name = (string)dict["name"];
                        if(dict.ContainsKey("link")) val.url = (string)dict["link"];
                        // The picture URL sits two levels down, under picture.data.url, because
                        // the query asks for picture{url}. Any level that is missing leaves
                        // picture null.
                        if(dict.ContainsKey("picture")) {
                            var picture = (Dictionary<string, object>)dict["picture"];
                            if(picture.ContainsKey("data")) {
                                var data = (Dictionary<string, object>)picture["data"];
                                if(data.ContainsKey("url")) val.picture = (string)data["url"];
                            }
                        }
                        userProfiles.list.Add(val);
                    }
                    callback(userProfiles);
                }
                else {
                    callback(null);
                }                
            }
        });
    }

    public void GetFriendsOK(Action<object> callback) {
        string method = "friends.get";
        Odnoklassniki.HTTP.Method request_method = Odnoklassniki.HTTP.Method.POST;
        OKRequestCallback api_callback = delegate (Response result) {
            Debug.Log("------------------------------- GetFriendsOK");
            Debug.Log(result);
        };
        OK.API(method, request_method, api_callback, true);
    }

    /// <summary>
    /// Requests one page of the signed-in user's friends. For example, offset 0 and limit 5000 send
    /// count=5000&amp;offset=0. It needs a current VK token, since user_id is read from
    /// VkApi.CurrentToken.
    /// </summary>
    public void GetFriendsVK(Action<object> callback, int offset = 0, int limit = 5000) {
        VKRequest request = new VKRequest() {
            url = "friends.get?user_id=" + VkApi.CurrentToken.user_id + "&count=" + limit + "&offset=" + offset + "&fields=first_name,last_name,photo_200",
            CallBackFunction = (result) => {
                if(result.error != null) {
                    Debug.Log(result.error.error_msg);
                }
                else {
                    var dict = Json.Deserialize<Dictionary<string, object>>(result.response);
                    var response = (Dictionary<string, object>)dict["response"];
                    var items = (List<object>)response["items"];
                    var lst = new UserProfiles();
                    lst.list = new List<UserProfile>();
                    // total is the server's full friend count, which can be larger than the items
                    // in this page when offset and limit split the list.
                    lst.total = (long)response["count"];
                    foreach(var item in items) {
                        VKUser profile = VKUser.Deserialize(item);
                        lst.list.Add(new UserProfile() {
                            uid = profile.id.ToString(),
                            name = profile.first_name + " " + profile.last_name,
                            picture = profile.photo_200,
                            url = "https://vk.com/id" + profile.id
                        });
                    }
                    callback(lst);
                }
            }
        };
        VK.Call(request);
    }

    /// <summary>
    /// The ok flag from LoadFriends is only logged. The list is built from whatever
    /// Social.localUser.friends holds at that moment, and total equals that array's length.
    /// </summary>
    public void GetFriendsGoog(Action<object> callback) {
        Social.localUser.LoadFriends(delegate (bool ok) {
            Debug.Log("Friends loaded OK: " + ok);
            UserProfiles usersList = new UserProfiles();
            usersList.total = Social.localUser.friends.Length;
            usersList.list = new List<UserProfile>();
            foreach(IUserProfile friend in Social.localUser.friends) {
                PlayGamesUserProfile user = (PlayGamesUserProfile)friend;
                usersList.list.Add(new UserProfile() {
                    uid = user.id,
                    name = user.userName,
                    picture = user.AvatarURL,
                    url = null
                });
            }
            callback(usersList);
        });
    }

    /// <summary>
    /// Opens the invite dialog with the given message and an empty uid array. The handler logs the
    /// response and passes false to the callback.
    /// </summary>
    public void InviteOK(string message, Action<object> callback) {
        OKRequestCallback api_callback = delegate (Response response) {
            Debug.Log("---------------------------- " + response);
            callback(false);
        };
        OK.OpenInviteDialog(api_callback, message, new string[0]);
    }

    /// <summary>
    /// Sends an invite request to the given uid, using the message as the text parameter. The
    /// result is only logged and the callback parameter is not used.
    /// </summary>
    public void InviteVK(string uid, string message, Action<object> callback) {
        VKRequest request = new VKRequest() {
            url = "apps.sendRequest?user_id=" + uid + "&text=" + message + "&type=invite&name=sayhello",
            CallBackFunction = (result) => {
                Debug.Log("------------------------- " + result.response);
                if(result.error != null) {
                    Debug.Log(result.error.error_msg);
                }
            }
        };
        VkApi.VkApiInstance.Call(request);
    }

    /// <summary>
    /// Opens the mobile app invite for a link built from the app id, with no preview image.
    /// </summary>
    public void InviteFB(string message, Action<object> callback) {
        FacebookDelegate<IAppInviteResult> request = delegate (IAppInviteResult result) {
            if(result.ResultDictionary.ContainsKey("error")) {
                var error = (Dictionary<string, object>)result.ResultDictionary["error"];
                Debug.Log(error["message"]);
                callback(false);
            }
            else {
                // Success requires a "did_complete" key whose value is true. If the key is
                // missing, the callback gets false.
                bool success = result.ResultDictionary.ContainsKey("did_complete") && (bool)result.ResultDictionary["did_complete"];
                callback(success);
            }
        };
        FB.Mobile.AppInvite(new System.Uri("https://fb.me/" + FB.AppId), null, request);
    }

    /// <summary>
    /// Returns the instance registered in Awake, and null if no instance has run Awake.
    /// </summary>
    public static SocialAPI Instance { get { return _instance; } }
}

#region Help classes
/// <summary>
/// Common profile shape filled by all the GetProfile and GetFriends methods. The url field stays
/// null for Play Games users, and locale is not set by any method shown.
/// </summary>
public class UserProfile {
    public string uid;
    public string url;
    public string name;
    public string picture;
    public string locale;
}

/// <summary>
/// total is set by the VK and Play Games friend loaders. The fb_ fields are set only by
/// GetFriendsFB, from the Graph paging links.
/// </summary>
public class UserProfiles {
    public long total;
    public List<UserProfile> list;
    public string fb_nextPage;
    public string fb_prevPage;
}

/// <summary>
/// Authorizaton fills only service, token and uid, and leaves token null for Play Games.
/// </summary>
public class AuthResult {
    public string service;
    public string token;
    public string auth_key;
    public string auth_sig;
    public string uid;
    public string session_key;
}

public class PaymentDialogParams {
    public string id;
    public string url;
    public string title;
    public string description;
    public float okPrice;
}
#endregion
