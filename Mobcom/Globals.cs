/*
 * Keeps one SessionObject per ASP.NET session under the key "so". GetSessionObject creates it on
 * first access and sets a 90-minute session timeout. SetSessionObject replaces it only if one is
 * already stored.
 */
using Kcms.Database;
using Kcms.Solus.Entity.Entities.DBSOLUS;
using Kcms.Solus.Param;
using Mobcom.Services;
using System.Web;
using System.Web.SessionState;

namespace Mobcom
{
    static class Globals
    {
        public const string valueSeparator = "<;>";
        public const string objectSeperator = "<#>";

        public static SessionObject GetSessionObject(HttpSessionState ss)
        {
            if (!(ss["so"] is SessionObject))
            {
                SessionObject so = new SessionObject(ss);
                ss.Timeout = 90;
                ss.Add("so", so);
            }

            return ss["so"] as SessionObject;
        }

        /// <summary>
        /// If no SessionObject is stored yet, this call does nothing.
        /// </summary>
        public static void SetSessionObject(HttpSessionState ss,SessionObject so)
        {
            if (ss["so"] is SessionObject)
            {
                ss["so"] = so;
            }
        }
    }
}
