/*
 * Keeps the login flag, the token and an exception flag as static properties backed by FileUtil
 * settings pairs, so they survive app restarts; each setter updates the field and writes the pair
 * at once.
 */
using CylaLor;
using Windows.ApplicationModel;
using GarbeRex.ViewModel;

namespace GarbeRex.Utils
{
    class SessionManager
    {
        #region Login
        private static bool _isLogin;
        public static bool IsLogin
        {
            get
            {
                // Every read reloads the stored pair when it exists, so the stored value wins over
                // the field; without a stored pair the field's last value, false by default, is
                // returned.
                if (FileUtil.IsPairExist("_isLogin"))
                    _isLogin = (bool)FileUtil.GetSettingsValue("_isLogin");
                return _isLogin;
            }
            set
            {
                _isLogin = value;
                FileUtil.SetSettingsPair("_isLogin", _isLogin);
            }
        }

        private static string _token;
        public static string Token
        {
            get
            {
                // Unlike the flags, the token is read from settings only while the cached field is
                // null or empty; the interpolation turns the stored object into a string.
                if (string.IsNullOrEmpty(_token) && FileUtil.IsPairExist("_token"))
                    _token = $"{FileUtil.GetSettingsValue("_token")}";
                return _token;
            }
            set
            {
                _token = value;
                FileUtil.SetSettingsPair("_token", _token);
            }
        }
        #endregion Login


        #region Exception happened Count
        private static bool _isExceptionHappened;
        public static bool IsExceptionHappened
        {
            get
            {
                if (FileUtil.IsPairExist("_isExceptionHappened"))
                    _isExceptionHappened = (bool)FileUtil.GetSettingsValue("_isExceptionHappened");
                return _isExceptionHappened;
            }
            set
            {
                _isExceptionHappened = value;
                FileUtil.SetSettingsPair("_isExceptionHappened", _isExceptionHappened);
            }
        }
        #endregion Exception happened Count
    }
}
