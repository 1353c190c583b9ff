/*
 * Holds one set of login credentials as a type, an identifier and a free-form property dictionary,
 * serialized under short data-contract names. Ordering and equality go by Type and Identifier
 * only, so the properties never affect comparison. The static helpers create a 1024-bit RSA key
 * pair stored as Base64 CSP blobs in Properties, decrypt with such a private-key blob, and test
 * whether a credential carries one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using Evrino.MadDogs;
using Evrino.MadDogs.Server.Api.Rest;
using Assets.Plugins.Logs;

namespace Assets.Scripts.Game.Account
{
	[DataContract]
	public sealed class SecurityCredentials : IComparable, IComparable<SecurityCredentials>, IEquatable<SecurityCredentials>
	{
		#region Constants declarations

		/// <summary>
		/// Key names for the Properties dictionary; GenerateRSACredentials fills the two RSA
		/// entries and IsRsaWithPrivateKey looks for RSAPrivateKey.
		/// </summary>
		public const string RSAPublicKey                 = "RSAPublicKey";
		public const string RSAPrivateKey                = "RSAPrivateKey";
		public const string FacebookAccessTokenProperty  = "FacebookAccessToken";
		public const string TwitterOAuthTokenProperty    = "TwitterOAuthToken";
		public const string TwitterOAuthSecretProperty   = "TwitterOAuthSecret";
		public const string EmailProperty                = "Email";
		public const string PasswordHashProperty         = "PasswordHash";
		public const string PasswordSaltProperty         = "PasswordSalt";
		public const string PasswordHashAlgProperty      = "PasswordHashAlg";

		#endregion

		private readonly static ILog Log = UnityLogManager.Default.GetLogger(typeof(SecurityCredentials));

		public SecurityCredentials() { }

		/// <summary>
		/// Copies the incoming properties into a new dictionary, so adding or removing entries in
		/// either dictionary later does not reach the other; a null source yields an empty
		/// dictionary.
		/// </summary>
		public SecurityCredentials(CredentialsInfo creds)
		{
			Type = creds.Type;
			Identifier = creds.Identifier;
			Properties = new Dictionary<String, Object>(creds.Properties ?? new Dictionary<String, Object>());
		}

		#region Public properties

		/// <summary>
		/// These short names are what the serializer writes, so changing them stops earlier
		/// serialized data from mapping onto these members.
		/// </summary>
		[DataMember(Name = "t")]
		public CredentialsType Type { get; set; }

		[DataMember(Name = "id")]
		public String Identifier { get; set; }

		[DataMember(Name = "props")]
		public Dictionary<String, Object> Properties { get; set; }

		#endregion

		#region Comparable members

		public int CompareTo(Object obj) { return CompareTo(obj as SecurityCredentials); }

		/// <summary>
		/// Orders by Type first, then by Identifier with null treated as an empty string; any
		/// instance sorts after null.
		/// </summary>
		public int CompareTo(SecurityCredentials other)
		{
			if (ReferenceEquals(this, other)) return 0;
			if (other == null) return 1;
			var typeComparsion = Type.CompareTo(other.Type);
			if (typeComparsion != 0) return typeComparsion;
			return (Identifier ?? String.Empty).CompareTo(other.Identifier ?? String.Empty);
		}
		#endregion

		#region Equitable members

		public bool Equals(SecurityCredentials other)
		{
			if (ReferenceEquals(this, other)) return true;
			if (other == null) return false;
			return Type == other.Type
				&& Identifier == other.Identifier;
		}

		public override bool Equals(Object obj) { return Equals(obj as SecurityCredentials); }

		/// <summary>
		/// Hashes only Identifier, which stays consistent with Equals because equal instances share
		/// the same Identifier.
		/// </summary>
		public override int GetHashCode() { return (Identifier ?? String.Empty).GetHashCode(); }

		[SuppressMessage("ReSharper", "ConditionIsAlwaysTrueOrFalse")]
		public static SecurityCredentials GenerateRSACredentials(string keyId)
		{
			if (keyId == null) throw new ArgumentNullException("keyId");

			// Both values start null, so the key generation block below runs on every call.
			var hexBlob = (string)null;
			var signature = (string)null;
			var timer = Stopwatch.StartNew();
			if (string.IsNullOrEmpty(signature) || string.IsNullOrEmpty(hexBlob))
			{
				Log.DebugFormat("Generating {0}-bit RSA key with .NET CryptoAPI.", 1024);
				timer.Reset();
				timer.Start();
				using (var cspRsa = new RSACryptoServiceProvider(1024))
				{
					// Keeps the generated key from being persisted in the CSP key container once
					// the provider is disposed; ExportCspBlob(false) gives the public-only blob
					// and ExportCspBlob(true) the blob that includes the private key.
					cspRsa.PersistKeyInCsp = false;
					signature = Convert.ToBase64String(cspRsa.ExportCspBlob(false));
					hexBlob = Convert.ToBase64String(cspRsa.ExportCspBlob(true));
				}
				timer.Stop();
				Log.DebugFormat("Successfully generated {0}-bit RSA key with .NET CryptoAPI in {1:F2} seconds.", 1024, timer.Elapsed.TotalSeconds);
			}
			return new SecurityCredentials()
			{
				Identifier = keyId,
				Type = CredentialsType.Api,
				Properties = new Dictionary<String, Object>()
				{
					{ RSAPublicKey, signature },
					{ RSAPrivateKey, hexBlob },
				}
			};
		}

		/// <summary>
		/// Imports a Base64 CSP private-key blob, decrypts the Base64 ciphertext with PKCS#1 v1.5
		/// padding (the false argument), and returns the plaintext bytes Base64-encoded rather than
		/// as text; malformed Base64 or a wrong key makes the Convert or Decrypt calls throw.
		/// </summary>
		public static String RsaDecrypt(string privateKeyBase64String, string encryptedBase64String)
		{
			if (privateKeyBase64String == null) throw new ArgumentNullException("privateKeyBase64String");
			if (encryptedBase64String == null) throw new ArgumentNullException("encryptedBase64String");

			using (var csp = new RSACryptoServiceProvider())
			{
				var blob = Convert.FromBase64String(privateKeyBase64String);

				csp.PersistKeyInCsp = false;
				csp.ImportCspBlob(blob);

				var encryptedBytes = Convert.FromBase64String(encryptedBase64String);
				var decryptedBytes = csp.Decrypt(encryptedBytes, false);
				return Convert.ToBase64String(decryptedBytes);
			}
		}

		public static bool IsRsaWithPrivateKey(SecurityCredentials securityCredentials)
		{
			return securityCredentials != null && securityCredentials.Type == CredentialsType.Api && securityCredentials.Properties.ContainsKey(RSAPrivateKey);
		}

		#endregion

		public override string ToString() { return string.Format("{0}, id: {1}", Type, Identifier); }
	}

}
