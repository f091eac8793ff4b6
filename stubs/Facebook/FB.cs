// Stands in for the Facebook SDK for Unity (Facebook.Unity): nobody is signed in unless a test's own call names an account.
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>
    /// Only GET exists here, while the SDK's HttpMethod also has POST and DELETE.
    /// </summary>
    public enum HttpMethod
    {
        GET,
    }

    public static class FB
    {
        static string accountName;
        static AccessToken account;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        /// <summary>
        /// The stand-in's own: the account that accepts the next login, as if the player signed in
        /// with it. Without it every login answers cancelled.
        /// </summary>
        public static void SetTestAccount(string userId, string userName, string tokenString)
        {
            account = new AccessToken(tokenString, userId);
            accountName = userName;
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// The permissions are ignored here, while the SDK's login asks the player for them.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            AccessToken.CurrentAccessToken = account;
            callback?.Invoke(new Result(null, account == null,
                account == null ? null : JsonSerializer.Serialize(new Dictionary<string, object> { { "user_id", account.UserId }, { "access_token", account.TokenString } })));
        }

        /// <summary>
        /// Answers as the "me" node: the signed-in account's id and name.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            AccessToken token = AccessToken.CurrentAccessToken;
            callback?.Invoke(token == null
                ? new Result("Not logged in", false, null)
                : new Result(null, false, JsonSerializer.Serialize(new Dictionary<string, object> { { "id", token.UserId }, { "name", accountName } })));
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; }

        public string UserId { get; }

        internal AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }
    }

    public interface IResult
    {
        string Error { get; }

        bool Cancelled { get; }

        string RawResult { get; }
    }

    /// <summary>
    /// The SDK's ILoginResult also carries the AccessToken, but this one adds no members, so the
    /// token is read from AccessToken.CurrentAccessToken or RawResult.
    /// </summary>
    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; }

        public bool Cancelled { get; }

        public string RawResult { get; }

        public Result(string error, bool cancelled, string rawResult)
        {
            Error = error;
            Cancelled = cancelled;
            RawResult = rawResult;
        }
    }
}
