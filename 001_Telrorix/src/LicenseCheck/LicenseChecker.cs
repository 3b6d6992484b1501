using System;
using System.Text;
using ModuleRegistry;
using XZ0ovn7c5JXDQNtkV8;

namespace LicenseCheck
{
    class LicenseChecker
    {
        internal static WorkState AuthState;

        static object licenseId;
        static object licenseData;

        internal static bool IsActivated;
        internal static DateTime LastCheckTime;
        internal static DateTime ExpiryTime;

        /// <summary>
        /// Runs once, when the type is first used. Bootstrapper must be initialized before any
        /// GetString call.
        /// </summary>
        static LicenseChecker()
        {
            Bootstrapper.Initialize();

            PromptActivation();
            SaveLicense();

            AuthState = WorkState.Idle;

            licenseId = Bootstrapper.GetString(40);
            licenseData = Bootstrapper.GetString(184);

            IsActivated = false;
            HasLicenseFile();
            // If the license is already valid, setup stops here and the times keep their defaults.
            if (IsLicenseValid())
            {
                return;
            }

            LastCheckTime = ParseDate(Bootstrapper.GetString(220));
            ExpiryTime = GetNetworkTime();

            // Time checks and reload attempts only go further while AuthState is Working. Earlier
            // it was set to Idle.
            bool b = AuthState == WorkState.Working;
            if (!b)
            {
                return;
            }

            // Each successful load clears a registry value, and the loop ends when a load fails or
            // the license turns invalid.
            while (TryLoadLicense(licenseData))
            {
                SetRegistryValue(Bootstrapper.GetString(262), "");
                if (!IsLicenseValid())
                {
                    break;
                }
            }
        }

        internal static void PromptActivation()
        {
        }

        internal static void SaveLicense()
        {
        }

        internal static DateTime ParseDate(object text)
        {
            return default(DateTime);
        }

        internal static DateTime GetNetworkTime()
        {
            return default(DateTime);
        }

        internal static bool TryLoadLicense(object data)
        {
            return true;
        }

        internal static void SetRegistryValue(object name, object value)
        {
        }

        internal static bool HasLicenseFile()
        {
            return true;
        }

        internal static bool IsLicenseValid()
        {
            return true;
        }
    }
}
