// Stand-in of the Box SDK (Box.V2), not the real one: the client configuration and the OAuth
// session GalvoDex hands to BoxClient.
using System;

namespace Box.V2.Config
{
    public interface IBoxConfig
    {
    }

    public class BoxConfigBuilder
    {
        private readonly string clientId, clientSecret;
        private readonly Uri redirectUri;

        public BoxConfigBuilder(string clientId, string clientSecret, Uri redirectUri)
        {
            this.clientId = clientId;
            this.clientSecret = clientSecret;
            this.redirectUri = redirectUri;
        }

        public IBoxConfig Build()
        {
            return new BoxConfig(clientId, clientSecret, redirectUri);
        }
    }

    internal class BoxConfig : IBoxConfig
    {
        internal readonly string ClientId, ClientSecret;
        internal readonly Uri RedirectUri;

        internal BoxConfig(string clientId, string clientSecret, Uri redirectUri)
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
            RedirectUri = redirectUri;
        }
    }
}

namespace Box.V2.Auth
{
    /// <summary>
    /// The tokens a call is made with. The stand-in has no token expiry, so expires_in and
    /// token_type are not kept.
    /// </summary>
    public class OAuthSession
    {
        public OAuthSession(string access_token, string refresh_token, int expires_in, string token_type)
        {
            AccessToken = access_token;
            RefreshToken = refresh_token;
        }

        public string AccessToken { get; }

        public string RefreshToken { get; }
    }
}
