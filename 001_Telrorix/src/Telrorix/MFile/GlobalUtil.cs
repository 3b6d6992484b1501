namespace Telrorix.MFile
{
    public static class GlobalUtil
    {
        internal static bool IsAuthorized = false;

        /// <summary>
        /// If hooks were not yet registered, they are registered and any authorization is cleared.
        /// IsAuthorized is reset either way.
        /// </summary>
        static GlobalUtil()
        {
            if (!IsInitialized())
            {
                RegisterHooks();
                ClearAuthorization();
            }
            IsAuthorized = false;
        }

        public static void SetAuthorizedUser(string userID, string password)
        {
        }

        internal static bool IsInitialized()
        {
            // Always true, so RegisterHooks and ClearAuthorization are never reached.
            return true;
        }

        internal static void RegisterHooks()
        {
        }

        internal static void ClearAuthorization()
        {
        }
    }
}
