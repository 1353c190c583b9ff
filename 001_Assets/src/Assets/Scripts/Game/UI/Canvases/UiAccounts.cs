/*
 * Lets the player pick a saved account, or start a new one on the local or the remote game server,
 * before the game starts. Start wires the buttons and launches FetchServerVersion, which asks both
 * servers for their build status, records each server's code hash, unlocks the server buttons that
 * match this build and then fills the account list. Selecting an account shows its server and
 * enables Continue only if that server reported this build's code hash. Continue and both
 * new-account buttons set the server addresses in gameSettings, hand control to
 * GameStarter.OnContinue and close this canvas.
 */
using System.Collections;
using Assets.Plugins.Async;
using Assets.Scripts.Game.Account;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Net;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs;
using Evrino.MadDogs.Server.Api.Rest;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("Accounts/UiAccounts")]
    [UiBackButtonDisabled]
    public class UiAccounts : UiCanvas
    {
        [SerializeField]
        private Text loadingText;

        /// <summary>
        /// Number of dots that Update draws; it climbs to 31 and then restarts at 1.
        /// </summary>
        private int dotCounter = 0;

        public System.Action ContinueCallback = () => { };
        public GameSettings gameSettings;
        private const string ServerAddressLocal = "http://localhost:8080";
        private const string ServerWebSocketAddressLocal = "ws://localhost:8081/ws/";

        public UiTabToggle NewAccountToggle;
        public Button ContinueButton;
        public Button LocalServerButton;
        public Button DeleteAllButton;
        public Button MadDogsServer;
        public InputField AccountInfoText;
        public Text ServerAdressText;
        public GameObject NewAccountGameObject;
        public GameObject AccountInfoGameObject;
        public ToggleGroup ToggleGroup;
        public UiTabToggle AccountIdTabTogle;

        private UiPool<UiTabToggle> togglePool;
        private string serverAddress;
        private string currentAccountId;
        private readonly TimeElapser timeElapser = new TimeElapser(true);
        private Text localServerButtontext;
        private Text maddogsServerButtonText;
        private Text continueButtonText;
        /// <summary>
        /// Code hash reported by each server, keyed by its base address and compared ignoring case;
        /// the value is null when that server failed or did not answer in time.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, string> serverVersion = new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Non-null while the server check runs; Update animates the loading text only then, and
        /// FetchServerVersion clears it when done.
        /// </summary>
        private Coroutine<object> coroutine;

        [SerializeField]
        private Text VersionText;

        public string AccountPrefsKey;

        protected void Start()
        {
            localServerButtontext =
                LocalServerButton.transform.FindChild("Text").GetComponent<Text>();
            maddogsServerButtonText =
                MadDogsServer.transform.FindChild("Text").GetComponent<Text>();
            continueButtonText =
                ContinueButton.transform.FindChild("Text").GetComponent<Text>();
            NewAccountToggle.OnValueChanged = OnValueChanged;
            // The server buttons stay disabled until FetchServerVersion finds a matching build on
            // that server.
            LocalServerButton.enabled = false;

            LocalServerButton.onClick.AddListener(() =>
            {
                CreateNewAccount(false);
            });

            MadDogsServer.enabled = false;
            MadDogsServer.onClick.AddListener(() =>
            {
                CreateNewAccount(true);
            });

            DeleteAllButton.onClick.AddListener(OnDeleteAllButton);

            ContinueButton.onClick.AddListener(Continue);
            // Continue stays locked until UpdateAccountInfo finds that the selected account's
            // server runs this build.
            ContinueButton.interactable = false;
            
            togglePool = new UiPool<UiTabToggle>(AccountIdTabTogle, true);

            // FetchServerVersion ends by calling FillAccounts, so the account list stays empty
            // until both status calls finish or time out.
            coroutine = new Coroutine<object>(FetchServerVersion(), null, null, null);

            VersionText.text = string.Format("Build Time: {0} {1}\nCode Hash: {2}\n\nCommit Hash: {3}\nCode Origin: {4}", BuildParameters.BuildTime.ToLongDateString(), BuildParameters.BuildTime.ToLongTimeString(), BuildParameters.CodeHash, BuildParameters.CommitHash, BuildParameters.CodeOrigin);
        }

        private void FillAccounts()
        {
            togglePool.Reset();
            NewAccountGameObject.Disable();
            AccountInfoGameObject.Disable();
            
            // Id of the account last continued with, which Continue saves; the matching toggle
            // below is preselected. This local hides the field of the same name.
            var currentAccountId = PlayerPrefs.GetString(AccountPrefsKey);

            foreach (var id in AccountInfo.GetIds())
            {
                AccountInfo info;
                // Empty ids and accounts that fail to load are skipped and get no toggle.
                if (!string.IsNullOrEmpty(id) && AccountInfo.TryLoad(id, out info))
                {
                    object serverAddress;
                    // Accounts with no saved address count as local ones.
                    if (info.Properties == null || info.CustomState == null || !info.CustomState.TryGetValue("ServerAdress", out serverAddress))
                    {
                        serverAddress = ServerAddressLocal;
                    }


                    var toggle = togglePool.GetNextElement();

                    toggle.SetInfo(info);
                    toggle.OnValueChanged = OnValueChanged;
                    // Any address other than the local one is labelled MadDogsServer.
                    toggle.Text.text = string.Format("{0}\n{1}", info.Id, serverAddress.ToString() == ServerAddressLocal
                        ? "LocalServer"
                        : "MadDogsServer");
                    if (info.Id == currentAccountId)
                    {
                        toggle.IsSelected = true;
                        toggle.Toggle.isOn = true;
                        // Calling the handler directly fills the info panel for the preselected
                        // account.
                        OnValueChanged(toggle, true);   
                    }
                }
            }
        }

        private IEnumerable FetchServerVersion()
        {
            var prodServer = new ServerApi(gameSettings);
            var getProdStatusAsync = prodServer.GetServerStatus();
            ServerStatusResponse localStatus = null;

            var localServerSettings = new GameSettings()
            {
                ServerAddress = ServerAddressLocal,
                ServerWebSocketAddress = ServerWebSocketAddressLocal
            };

            var localServer = new ServerApi(localServerSettings);
            var getLocalStatusAsync = localServer.GetServerStatus();

            // The check waits for both status calls or for five seconds, whichever ends first.
            // IgnoreFault lets the iterator go on when a call fails, and any call that is still
            // running or has failed then counts as an unavailable server.
            var timeout = Assets.Plugins.Async.Promise.Delayed(System.TimeSpan.FromSeconds(5));
            yield return Promise.WhenAny(Promise.WhenAll(getLocalStatusAsync, getProdStatusAsync), timeout).IgnoreFault();

            localStatus = getLocalStatusAsync.IsCompleted && !getLocalStatusAsync.HasErrors
                ? getLocalStatusAsync.GetResult()
                : null;
            serverVersion[localServer.BaseAddress.OriginalString] = localStatus == null
                ? null
                : localStatus.CodeHash;

            var devStatus = getProdStatusAsync.IsCompleted && !getProdStatusAsync.HasErrors
                ? getProdStatusAsync.GetResult()
                : null;

            // A server is usable only when both its code hash and its code origin equal this
            // build's; otherwise its button shows the reason as its label and stays disabled.
            if (localStatus == null)
            {
                localServerButtontext.text = "<Unavailable>";
            }
            else if (localStatus.CodeHash != BuildParameters.CodeHash || localStatus.CodeOrigin != BuildParameters.CodeOrigin)
            {
                localServerButtontext.text = "<Wrong Version>";
            }
            else
            {
                LocalServerButton.enabled = true;
            }

            if (devStatus == null)
            {
                maddogsServerButtonText.text = "<Unavailable>";
            }
            else if (devStatus.CodeHash != BuildParameters.CodeHash || devStatus.CodeOrigin != BuildParameters.CodeOrigin)
            {
                maddogsServerButtonText.text = "<Wrong Version>";
            }
            else
            {
                MadDogsServer.enabled = true;
            }

            Debug.Log("Client: " + BuildParameters.CodeHash + " (" + BuildParameters.CodeOrigin + ")");
            Debug.Log("Local (" + ServerAddressLocal + "): " + localStatus);
            Debug.Log("Development (" + gameSettings.ServerAddress + "): " + devStatus);

            serverVersion[prodServer.BaseAddress.OriginalString] = devStatus == null ? null : devStatus.CodeHash;

            // The account list is filled only now, so UpdateAccountInfo can compare against the
            // hashes just stored.
            FillAccounts();

            NewAccountToggle.gameObject.Enable();
            loadingText.gameObject.Disable();

            // Clearing the coroutine stops the dot animation in Update.
            coroutine = null;
        }

        public void SetLoading(GameStarter loadingScreen)
        {
        }

        private void OnValueChanged(UiTabToggle toggle, bool selected)
        {
            // A deselection is ignored, because the newly selected toggle's own event does the
            // work.
            if (selected)
            {
                NewAccountGameObject.Disable();
                AccountInfoGameObject.Disable();
                UpdateAccountInfo(toggle.AccountInfo);
            }
        }

        private void UpdateAccountInfo(AccountInfo accountInfo)
        {
            // A toggle with no account data, such as NewAccountToggle, or an account without
            // custom state opens the new-account panel instead.
            if (accountInfo == null || accountInfo.CustomState == null)
            {
                InitNew();
                return;
            }

            AccountInfoGameObject.Enable();
            object serverAddress;
            if (!accountInfo.CustomState.TryGetValue("ServerAdress", out serverAddress))
            {
                serverAddress = ServerAddressLocal;
            }

            // The cast throws if the stored address is not a string.
            this.serverAddress = (string)serverAddress;
            currentAccountId = accountInfo.Id;

            AccountInfoText.text = accountInfo.Id;
            ServerAdressText.text = this.serverAddress == ServerAddressLocal
                    ? "LocalServer"
                    : "MadDogsServer";
            // Only the code hash is compared here, not the code origin that the server buttons
            // check, and a server missing from serverVersion counts as not matching. In that case
            // the label copies that server's button text, such as <Unavailable> or <Wrong
            // Version>.
            if (serverVersion.ContainsKey(this.serverAddress) && serverVersion[this.serverAddress] == BuildParameters.CodeHash)
            {
                continueButtonText.text = "Continue";
            }
            else
            {
                continueButtonText.text = this.serverAddress == ServerAddressLocal
                    ? localServerButtontext.text
                    : maddogsServerButtonText.text;
            }
            ContinueButton.interactable = serverVersion.ContainsKey(this.serverAddress) && serverVersion[this.serverAddress] == BuildParameters.CodeHash;
        }

        private void InitNew()
        {
            NewAccountGameObject.Enable();
        }

        private void CreateNewAccount(bool prodServer)
        {
            // Removing the saved selection means no earlier account id stays under
            // AccountPrefsKey.
            PlayerPrefs.DeleteKey(AccountPrefsKey);
            serverAddress = prodServer ? gameSettings.ServerAddress : ServerAddressLocal;
            UpdateGamesettingsAdresses(this.serverAddress);

            // FindObjectOfType returns null when the scene holds no GameStarter, and this call
            // would then throw.
            GameObject.FindObjectOfType<GameStarter>().OnContinue();
            Destroy();
        }

        private void Continue()
        {
            // Continue can be clicked only after UpdateAccountInfo has set currentAccountId and
            // serverAddress for an account whose server runs this build.
            PlayerPrefs.SetString(AccountPrefsKey, currentAccountId);
            UpdateGamesettingsAdresses(this.serverAddress);

            GameObject.FindObjectOfType<GameStarter>().OnContinue();
            Destroy();
        }

        private void UpdateGamesettingsAdresses(string uri)
        {
            // Only the local address rewrites gameSettings. Any other uri leaves the settings as
            // they are, and the remote choice is taken from gameSettings.ServerAddress in the
            // first place.
            if (ServerAddressLocal == uri)
            {
                gameSettings.ServerAddress = ServerAddressLocal;
                gameSettings.ServerWebSocketAddress = ServerWebSocketAddressLocal;
            }
        }

        private void OnDeleteAllButton()
        {
            foreach (var id in AccountInfo.GetIds())
            {
                AccountInfo info;
                // Ids that cannot be loaded still have their prefs entry removed directly.
                if (AccountInfo.TryLoad(id, out info))
                {
                    info.Delete();
                }
                else
                {
                    PlayerPrefs.DeleteKey("AccountInfo_" + id);
                }
            }

            // The id list itself is emptied once every account has been handled.
            PlayerPrefs.SetString("AccountInfo_LIST", string.Empty);

            togglePool.Reset();
            NewAccountToggle.Toggle.isOn = true;

            // Selecting the new-account toggle opens the new-account panel through OnValueChanged.
            OnValueChanged(NewAccountToggle, true);
        }

        public void Update()
        {
            // Redraws only while the server check runs, and only when timeElapser reports that
            // 0.03 has elapsed.
            if (coroutine == null || !timeElapser.TimeIsElapsed(0.03f))
                return;

            string s = "CHECKING SERVERS AVAILABILITY \n";
            for (int i = 0; i < dotCounter; i++)
            {
                s += ".";
            }

            loadingText.text = s;

            // With the post-increment test the count reaches 31 dots, and on the next redraw it
            // restarts at 1, so after a first pass that starts at 0 the dots cycle from 1 to 31.
            if (dotCounter++ > 30)
            {
                dotCounter = 1;
            }
        }
    }
}
