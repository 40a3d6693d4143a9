/*
 * Queries the tracking server synchronously over one shared HttpClient: settings by email through
 * a GET, and assets by email and password through a form POST, each returning the raw response
 * text.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace DorviVel.AuthApi
{
    /// <summary>
    /// Calls the tracking server and returns its JSON body as text. The server's address comes from
    /// the DORVIVEL_SERVER_URL setting.
    /// </summary>
    public static class MonitorServices
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// Read on every call; trailing slashes are trimmed so the appended "/api/..." paths never
        /// double them.
        /// </summary>
        public static string ServerUrl =>
            (Environment.GetEnvironmentVariable("DORVIVEL_SERVER_URL") ?? "http://203.0.113.10:8080").TrimEnd('/');

        public static string GetMobileSettings(string vEmail)
        {
            return Client.GetStringAsync(ServerUrl + "/api/mobilesettings?email=" + Uri.EscapeDataString(vEmail)).Result;
        }

        public static string GetAssetDetails(string vEmail, string vPassword)
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "email", vEmail }, { "password", vPassword } });
            var response = Client.PostAsync(ServerUrl + "/api/assets", form).Result;
            // A non-success status throws HttpRequestException here rather than returning the
            // body.
            return response.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
        }
    }
}
