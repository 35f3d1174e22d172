/*
 * Holds two process-wide settings in static fields: a settings path, null until assigned, and an
 * OAuth file name that defaults to OAuth.cfg.
 */
namespace QuariBex.Common
{
    public static class Settings
    {
        private static string _settingsPath;
        private static string _defaultOAuthFileName = "OAuth.cfg";

        public static string SettingsPath
        {
            get => _settingsPath;
            set => _settingsPath = value;
        }

        public static string DefaultOAuthFileName
        {
            get => _defaultOAuthFileName;
            set => _defaultOAuthFileName = value;
        }
    }
}
