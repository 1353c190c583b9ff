// Stand-in for the game's server: accounts, their RSA keys and auth tokens, kept in memory. RSA sign-in works as the
// client expects: a fresh token is encrypted with the account's stored public key, so only the holder of the private
// key can read it and use it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Assets.Scripts.Game.Account;
using Evrino.MadDogs.Server.Api.Rest;

namespace GameServer
{
    public sealed class AccountStore
    {
        public static readonly TimeSpan TokenLifetime = TimeSpan.FromDays(1);

        private readonly ConcurrentDictionary<string, Account> accounts = new ConcurrentDictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<string, Account> keys = new ConcurrentDictionary<string, Account>(StringComparer.Ordinal);
        private readonly ConcurrentDictionary<string, KeyValuePair<Account, DateTime>> tokens = new ConcurrentDictionary<string, KeyValuePair<Account, DateTime>>(StringComparer.Ordinal);

        public IEnumerable<Account> All
        {
            get { return this.accounts.Values; }
        }

        public Account Find(string accountId)
        {
            Account account;
            return accountId != null && this.accounts.TryGetValue(accountId, out account) ? account : null;
        }

        public Account Register(string rsaPublicKey, string keyId, Dictionary<string, object> deviceParams)
        {
            var account = new Account(Guid.NewGuid().ToString("N"), deviceParams);
            this.AttachRsaKey(account, rsaPublicKey, keyId);
            this.accounts[account.Id] = account;
            return account;
        }

        public void AttachRsaKey(Account account, string rsaPublicKey, string keyId)
        {
            if (string.IsNullOrEmpty(keyId)) throw new ArgumentException("Key id is empty.");
            using (Rsa(rsaPublicKey)) { }
            if (!this.keys.TryAdd(keyId, account))
                throw new ArgumentException(string.Format("Key '{0}' is already registered.", keyId));

            lock (account.Sync)
            {
                account.Credentials.Add(new CredentialsInfo
                {
                    Type = CredentialsType.Api,
                    Identifier = keyId,
                    Properties = new Dictionary<string, object> { { SecurityCredentials.RSAPublicKey, rsaPublicKey } }
                });
            }
        }

        public bool DetachKey(Account account, string keyId)
        {
            lock (account.Sync)
            {
                if (account.Credentials.RemoveAll(c => c.Identifier == keyId) == 0) return false;
            }
            Account removed;
            return this.keys.TryRemove(keyId, out removed);
        }

        public string IssueToken(Account account)
        {
            return this.IssueToken(account, RandomNumberGenerator.GetBytes(32));
        }

        public string IssueEncryptedToken(string keyId, out Account account, out string token)
        {
            if (keyId == null || !this.keys.TryGetValue(keyId, out account))
                throw new ArgumentException(string.Format("Credentials with key '{0}' is not found.", keyId));

            string publicKey;
            lock (account.Sync)
                publicKey = (string)account.Credentials.First(c => c.Identifier == keyId).Properties[SecurityCredentials.RSAPublicKey];

            var secret = RandomNumberGenerator.GetBytes(32);
            using (var rsa = Rsa(publicKey))
            {
                var encrypted = Convert.ToBase64String(rsa.Encrypt(secret, false));
                token = this.IssueToken(account, secret);
                return encrypted;
            }
        }

        public Account Authenticate(string token)
        {
            KeyValuePair<Account, DateTime> entry;
            if (token == null || !this.tokens.TryGetValue(token, out entry)) return null;
            return entry.Value > DateTime.UtcNow ? entry.Key : null;
        }

        private string IssueToken(Account account, byte[] secret)
        {
            var token = Convert.ToBase64String(secret);
            this.tokens[token] = new KeyValuePair<Account, DateTime>(account, DateTime.UtcNow + TokenLifetime);
            return token;
        }

        private static RSACryptoServiceProvider Rsa(string publicKeyBase64)
        {
            var rsa = new RSACryptoServiceProvider();
            try
            {
                rsa.ImportCspBlob(Convert.FromBase64String(publicKeyBase64 ?? string.Empty));
                return rsa;
            }
            catch (Exception error)
            {
                rsa.Dispose();
                throw new ArgumentException("Invalid RSA public key: " + error.Message);
            }
        }
    }
}
