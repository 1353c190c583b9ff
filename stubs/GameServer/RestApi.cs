// Stand-in for the game's server: the REST paths ServerApi calls (status, register, RSA sign-in, token check, game
// data, ratings, issue reports). Answers are ApiResponse<T> in MessagePack without type information, or JSON when only
// JSON is accepted; a refusal is an answer with a Message, which is what the client reads.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Net;
using Evrino.MadDogs.Server.Api;
using Evrino.MadDogs.Server.Api.Rest;
using GameDevWare.Serialization;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class RestApi
    {
        private readonly Server server;
        private readonly ConcurrentDictionary<string, byte[]> issueReports = new ConcurrentDictionary<string, byte[]>();
        private readonly string firstBackgroundTemplateId;

        public RestApi(Server server)
        {
            this.server = server;
            this.firstBackgroundTemplateId = (string)JToken.ReadFrom(new JsonTextReader(new StreamReader(new MemoryStream(server.GameDataFile))))["Backgrounds"][0]["Id"];
        }

        public Task GetStatus(HttpContext context)
        {
            return Wire.WriteApiResponse(context, new ServerStatusResponse
            {
                Mode = this.server.Mode,
                CodeHash = BuildParameters.CodeHash,
                CodeOrigin = BuildParameters.CodeOrigin,
                CodeCommitHash = BuildParameters.CommitHash
            }, null);
        }

        public Task ValidateAuthToken(HttpContext context)
        {
            var account = this.server.Accounts.Authenticate(context.Request.Query["authToken"].ToString());
            return account == null
                ? Wire.WriteApiResponse<AuthTokenValidationResponse>(context, null, "Auth token is not valid.")
                : Wire.WriteApiResponse(context, new AuthTokenValidationResponse(), null);
        }

        public async Task Register(HttpContext context)
        {
            var body = new MemoryStream();
            await context.Request.Body.CopyToAsync(body);
            Dictionary<string, object> device = null;
            if (context.Request.ContentType == Wire.MsgPackMediaType && body.Length > 1)
            {
                body.Position = 0;
                device = MsgPack.Deserialize(typeof(Dictionary<string, object>), body) as Dictionary<string, object>;
            }

            Account account;
            try
            {
                account = this.server.Accounts.Register(context.Request.Query["rsaPublicKey"].ToString(), context.Request.Query["keyId"].ToString(), device);
            }
            catch (ArgumentException error)
            {
                await Wire.WriteApiResponse<AuthenticateResponse>(context, null, error.Message);
                return;
            }
            Console.WriteLine("Account '{0}' is registered.", account.Id);
            var token = this.server.Accounts.IssueToken(account);
            context.Response.Cookies.Append(ServerApi.AUTHENTICATION_TOKEN_HEADER_NAME, token);
            await Wire.WriteApiResponse(context, new AuthenticateResponse
            {
                AccountId = account.Id,
                AuthToken = token,
                ExpirationTime = AccountStore.TokenLifetime
            }, null);
        }

        public Task RsaAuthenticate(HttpContext context)
        {
            Account account;
            string encryptedToken;
            string token;
            try
            {
                encryptedToken = this.server.Accounts.IssueEncryptedToken(context.Request.Query["keyId"].ToString(), out account, out token);
            }
            catch (ArgumentException error)
            {
                return Wire.WriteApiResponse<EncryptedAuthenticateResponse>(context, null, error.Message);
            }
            context.Response.Cookies.Append(ServerApi.AUTHENTICATION_TOKEN_HEADER_NAME, token);
            return Wire.WriteApiResponse(context, new EncryptedAuthenticateResponse { AccountId = account.Id, EncryptedAuthToken = encryptedToken }, null);
        }

        public Task GetGameData(HttpContext context)
        {
            var body = this.server.GameDataFile;
            context.Response.ContentType = Wire.JsonMediaType;
            if (context.Request.Headers["Accept-Encoding"].ToString().Contains("gzip"))
            {
                var compressed = new MemoryStream();
                using (var gzip = new GZipStream(compressed, CompressionMode.Compress, true))
                    gzip.Write(body, 0, body.Length);
                body = compressed.ToArray();
                context.Response.Headers["Content-Encoding"] = "gzip";
            }
            context.Response.ContentLength = body.Length;
            return context.Response.Body.WriteAsync(body, 0, body.Length);
        }

        public Task GetRatings(HttpContext context)
        {
            var ratings = this.server.Accounts.All
                .Select(a => new { Account = a, Stats = this.server.PlayerRooms.GetStats(a) })
                .OrderByDescending(r => r.Stats.Score)
                .Select((r, index) =>
                {
                    var clan = this.server.Clans.Find(r.Account.ClanId);
                    return new ProfileRatingInfo
                    {
                        AccountId = r.Account.Id,
                        Name = r.Account.Name,
                        ClanName = clan == null ? null : clan.Name,
                        ClanPicture = clan == null ? null : clan.Picture,
                        Level = r.Stats.Level,
                        Rank = index + 1,
                        Value = r.Stats.Score,
                        Wins = r.Account.Victories,
                        Defeats = r.Account.Defeats
                    };
                })
                .ToList();
            var ladder = ratings.GroupBy(r => r.Value).OrderBy(g => g.Key).Select(g => new ScoreLadderStep { Score = g.Key, Level = g.Max(r => r.Level) }).ToList();
            var caller = this.server.Accounts.Authenticate(context.Request.Headers[ServerApi.AUTHENTICATION_TOKEN_HEADER_NAME].ToString())
                ?? this.server.Accounts.Authenticate(context.Request.Cookies[ServerApi.AUTHENTICATION_TOKEN_HEADER_NAME]);
            var user = caller == null ? null : ratings.Find(r => r.AccountId == caller.Id);
            if (user != null)
                user.UserBackgroundTemplateId = caller.BackgroundTemplateId ?? (caller.BackgroundTemplateId = this.firstBackgroundTemplateId);
            return Wire.WriteApiResponse(context, new RatingsResponse { Ratings = ratings, User = user, UserScoreLadder = ladder }, null);
        }

        public async Task ReportIssue(HttpContext context)
        {
            var body = new MemoryStream();
            await context.Request.Body.CopyToAsync(body);
            var issueId = (this.issueReports.Count + 1) + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            this.issueReports[issueId] = body.ToArray();
            Console.WriteLine("Issue '{0}' ({1}) from '{2}' is reported, {3} bytes.", issueId, context.Request.Query["type"], context.Request.Query["reporter"], body.Length);
            // A support e-mail is answered with whether it was sent, which the client finds in the address it builds.
            var answer = context.Request.Query["type"] == "SupportEmail" ? true.ToString() : issueId;
            await Wire.WriteApiResponse(context, new ReportIssueResponse { IssueId = answer }, null);
        }
    }
}
