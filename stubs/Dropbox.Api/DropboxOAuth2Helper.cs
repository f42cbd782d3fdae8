// Part of the stand-in for the Dropbox SDK (see DropboxClient.cs): the sign-in helpers. They build
// the address of the Dropbox sign-in page and read the token from the address that page sends the
// browser back to. The sign-in service itself is not replaced.
using System;

namespace Dropbox.Api
{
    public enum OAuthResponseType
    {
        Token
    }

    public class OAuth2Response
    {
        internal OAuth2Response(string accessToken)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; }
    }

    public static class DropboxOAuth2Helper
    {
        public static Uri GetAuthorizeUri(OAuthResponseType oauthResponseType, string clientId, string redirectUri = null, string state = null, bool forceReapprove = false)
        {
            string query = "response_type=" + oauthResponseType.ToString().ToLowerInvariant()
                + "&client_id=" + Uri.EscapeDataString(clientId);
            if (redirectUri != null) query += "&redirect_uri=" + Uri.EscapeDataString(redirectUri);
            if (state != null) query += "&state=" + Uri.EscapeDataString(state);
            if (forceReapprove) query += "&force_reapprove=true";
            return new Uri("https://www.dropbox.com/oauth2/authorize?" + query);
        }

        /// <summary>
        /// Reads the fragment "#access_token=...&amp;token_type=bearer&amp;..." of the redirect. A
        /// fragment with an error or without a token throws ArgumentException.
        /// </summary>
        public static OAuth2Response ParseTokenFragment(Uri redirectedUri)
        {
            string accessToken = null, error = null;
            foreach (string pair in redirectedUri.Fragment.TrimStart('#').Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq < 0) continue;
                string value = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                switch (pair.Substring(0, eq))
                {
                    case "access_token": accessToken = value; break;
                    case "error": error = value; break;
                }
            }
            if (error != null || string.IsNullOrEmpty(accessToken))
            {
                throw new ArgumentException(error ?? "no access_token", nameof(redirectedUri));
            }
            return new OAuth2Response(accessToken);
        }
    }
}
