using System.Collections.Generic;
using System.Web;
using TELRANOR.Web.Common;
using TELRANOR.Web.Models;

namespace TELRANOR.Web
{
    /// <summary>Typed access to what the sign-in keeps in the Session.</summary>
    public static class SessionHelper
    {
        /// <summary>
        /// Null means no employee is signed in; SessionAttribute redirects on it.
        /// </summary>
        public static EmployeeGlobal Information
        {
            get { return Get<EmployeeGlobal>("Information"); }
            set { Set("Information", value); }
        }

        public static List<MenuViewModel> MenuGlobal
        {
            get { return Get<List<MenuViewModel>>("MenuGlobal"); }
            set { Set("MenuGlobal", value); }
        }

        public static List<MenuGroupViewModel> MenuGroupGlobal
        {
            get { return Get<List<MenuGroupViewModel>>("MenuGroupGlobal"); }
            set { Set("MenuGroupGlobal", value); }
        }

        public static List<ScoreViewModel> ScoreGlobal
        {
            get { return Get<List<ScoreViewModel>>("ScoreGlobal"); }
            set { Set("ScoreGlobal", value); }
        }

        public static TitleScore TitleScore
        {
            get { return Get<TitleScore>("TitleScore"); }
            set { Set("TitleScore", value); }
        }

        private static T Get<T>(string key) where T : class
        {
            // Gives null when there is no HttpContext or Session, or when the value is missing or
            // of another type.
            return HttpContext.Current?.Session?[key] as T;
        }

        private static void Set(string key, object value)
        {
            // Unlike Get, this throws when called outside a request or without Session state.
            HttpContext.Current.Session[key] = value;
        }
    }
}
