/*
 * Fetches an asset list with a login and keeps the last login and the client list in static fields
 * shared across the app. GetAssets stores the credentials it used in vPassUser, with the password
 * at index 0 and the email at index 1. A later constructor call copies them into vPass and vUser,
 * which GetAssets then falls back to when called with two empty strings. Until GetAssets has run
 * once, the constructor copies nulls.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DorviVel.AuthApi;
using DorviVel.Model;

namespace DorviVel.CommonServices
{
    public class AssetServices
    {
        public static string vPass;


        public static string vUser;
        public static List<Client> VclientList;
        public static string[] vPassUser = new string[2];

        public AssetServices()
        {
            string[] vCredential = GetUserPassword();
            vPass = vCredential[0];
            vUser = vCredential[1];
        }

        public static List<Client> GetClientList()
        {
            return VclientList;
        }

        public static List<Asset> GetAssets(string vEmail, string vPassword)
        {
            // The fallback applies only when both arguments are empty; one empty argument is
            // passed through as is.
            if (vEmail == "" && vPassword == "")
            {
                vEmail = vUser;
                vPassword = vPass;
            }

            var result = MonitorServices.GetAssetDetails(vEmail, vPassword);
            var source = JsonConvert.DeserializeObject<RootObject>(result);
            var list = source.assets;
            // Replaces the cached client list on every call, and GetClientList reads this cache.
            VclientList = source.clients;

            vPassUser[0] = vPassword;
            vPassUser[1] = vEmail;
            return list;
        }

        /// <summary>
        /// Returns the shared array itself, so callers see later updates made by GetAssets.
        /// </summary>
        public static string[] GetUserPassword()
        {
            return vPassUser;
        }
    }
}
