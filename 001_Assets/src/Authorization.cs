/*
 * Gets a signed-in PlayerApi for this device by reusing the stored account's RSA key when one
 * exists, or else by registering a new account with a freshly generated key pair. Authorize is an
 * iterator: it yields each server call's async object so the caller can wait on it, reads the
 * result right after each yield, and finally yields the PlayerApi. The account id is kept in
 * PlayerPrefs and the credentials are kept through AccountInfo.Save. Attach can later send the
 * newly generated public key to another account.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Plugins.Async;
using Assets.Plugins.Logs;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Account;
using Assets.Scripts.Game.Net;
using Evrino.MadDogs;
using Evrino.MadDogs.Server;
using Evrino.MadDogs.Server.Api.Rest;
using UnityEngine;

public class Authorization
{
    private const string AccountIdPrefsKey = "AccountId";
    private static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(Authorization));

    public PlayerApi PlayerApi { get; private set; }
    /// <summary>
    /// Set only when Authorize registers a new account; it stays null after a successful
    /// re-authentication, which makes Attach return null.
    /// </summary>
    public SecurityCredentials NewRsaCreds { get; private set; }

    public IEnumerable Authorize(GameSettings gameSettings)
    {
        if (gameSettings == null) throw new ArgumentNullException("gameSettings");

        var serverApi = new ServerApi(gameSettings);
        var accountId = PlayerPrefs.GetString(AccountIdPrefsKey);
        AccountInfo accountInfo;
        // Only an RSA credential that carries a private key can sign in again; with no stored
        // account or no such credential, the flow goes straight to registration.
        var rsaCredentials = AccountInfo.TryLoad(accountId, out accountInfo)
            ? accountInfo.Credentials.FirstOrDefault(SecurityCredentials.IsRsaWithPrivateKey)
            : null;

        if (rsaCredentials != null)
        {
            Log.Info(string.Format("Trying to re-authenticate account '{0}' with '{1}' RSA credentials.", accountId, rsaCredentials.Identifier));

            var privateKey = (string)rsaCredentials.Properties[SecurityCredentials.RSAPrivateKey];
            var authenticateAsync = serverApi.RsaAuthenticate(rsaCredentials.Identifier, privateKey);
            yield return authenticateAsync;

            if (!authenticateAsync.HasErrors)
            {
                this.PlayerApi = authenticateAsync.GetResult();
            }
            else if (IsAccountNotFound(authenticateAsync.Error))
            {
                // An unknown account clears the stored id and falls through to registration,
                // because PlayerApi is still null.
                Log.Warn(string.Format("Account '{0}' is not found on server, a new account will be registered.", accountId));
                PlayerPrefs.DeleteKey(AccountIdPrefsKey);
                PlayerPrefs.Save();
            }
            else
            {
                // Any other failure ends the iterator with the unwrapped server error as the inner
                // exception, and no account is registered.
                throw new InvalidOperationException(string.Format("Failed to authenticate account '{0}'. More detailed information in inner exception.", accountId), authenticateAsync.Error.Unwrap());
            }
        }

        if (this.PlayerApi == null)
        {
            // The key id is the machine name plus a GUID with its dashes removed, so repeated
            // registrations from one machine get distinct ids.
            var keyId = Environment.MachineName + "_" + Guid.NewGuid().ToString().Replace("-", string.Empty);
            this.NewRsaCreds = SecurityCredentials.GenerateRSACredentials(keyId);
            var publicKey = (string)this.NewRsaCreds.Properties[SecurityCredentials.RSAPublicKey];

            Log.Info(string.Format("Registering new account at '{0}'.", serverApi.BaseAddress));

            var registerAsync = serverApi.Register(publicKey, keyId, DeviceInformation.GatherDeviceInformation());
            yield return registerAsync;

            this.PlayerApi = registerAsync.GetResult();

            // Saved so that a later Authorize can load it by the id written to PlayerPrefs below.
            var newAccountInfo = new AccountInfo
            {
                Id = this.PlayerApi.AccountId,
                Credentials = new HashSet<SecurityCredentials> { this.NewRsaCreds }
            };
            newAccountInfo.Save();

            Log.Info(string.Format("A new account with id '{0}' is registered.", this.PlayerApi.AccountId));
        }

        // Runs on both paths, so the stored id always matches the PlayerApi in use.
        PlayerPrefs.SetString(AccountIdPrefsKey, this.PlayerApi.AccountId);
        PlayerPrefs.Save();

        // The last yielded item is the PlayerApi, so the caller can take the final item as the
        // result.
        yield return this.PlayerApi;
    }

    public Promise<CredentialsResponse> Attach(AccountInfo accountInfo, PlayerApi playerApi)
    {
        // Returns null instead of a promise whenever there is nothing to attach: no key was
        // generated in this session, an argument is missing, the account ids differ, or the
        // account already holds this key together with its private part.
        if (this.NewRsaCreds == null || accountInfo == null || playerApi == null) return null;
        if (accountInfo.Id != playerApi.AccountId) return null;
        if (accountInfo.Credentials != null && accountInfo.Credentials.Any(c => c.Equals(this.NewRsaCreds) && SecurityCredentials.IsRsaWithPrivateKey(c))) return null;

        var publicKey = (string)this.NewRsaCreds.Properties[SecurityCredentials.RSAPublicKey];
        return playerApi.AttachRsaCredentials(publicKey, this.NewRsaCreds.Identifier, DeviceInformation.GatherDeviceInformation());
    }

    private static bool IsAccountNotFound(Exception error)
    {
        var serverException = error.Unwrap() as ServerException;
        // Detection depends on the server message containing "is not found"; any other wording is
        // handled as a hard failure.
        return serverException != null && serverException.Message.Contains("is not found");
    }
}
