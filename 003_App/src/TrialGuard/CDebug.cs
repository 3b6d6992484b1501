/*
 * Keeps trial state in static fields and checks it against the local clock, and separately records
 * a first-use date in the current user's registry. TrialChecker's static constructor first calls
 * the assembly loader and Bootstrapper.NoOp, then fills ExpectedKey, ExpectedHash and ExpiryDate
 * from CryptoHelper.DecryptString at fixed indexes, clears IsLocked and records StartTime.
 * Register sets IsLocked only when both the key and the MD5 of the password match. EnforceExpiry
 * and HasSessionExpired act only while IsActivationCurrent returns true. RegistryTrialChecker
 * writes today's short date on its first call and afterwards compares the days elapsed with
 * trialDays.
 */
using System;
using System.Linq;
using TrialGuard;


namespace TrialGuard
{
    static class TrialChecker
    {
        /// <summary>
        /// Register requires the supplied key to equal this string exactly; string equality is
        /// ordinal and case-sensitive.
        /// </summary>
        internal static object ExpectedKey;

        /// <summary>
        /// Compared with the MD5 text of the password, so it holds a hash string rather than the
        /// password itself.
        /// </summary>
        internal static object ExpectedHash;

        /// <summary>
        /// EnforceExpiry throws once the local time is later than this value.
        /// </summary>
        internal static DateTime ExpiryDate;

        /// <summary>
        /// Starts false; only a Register call that passes both checks sets it to true.
        /// </summary>
        internal static bool IsLocked;

        /// <summary>
        /// Local time at type initialization; HasSessionExpired measures its 2400-second window
        /// from here.
        /// </summary>
        internal static DateTime StartTime;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void Register(object key, object password) 
        {
            // Both arguments are cast to string, so a non-string key throws InvalidCastException
            // before any comparison takes place.
            if (StringsDiffer(key, ExpectedKey))
            {
                // Both failures use the same message index, so the exception does not show which
                // check failed.
                throw new Exception((string)LookupString(0));
            }

            if (StringsDiffer(ComputeMd5(password), ExpectedHash))
            {
                throw new Exception((string)LookupString(0));
            }

            // Reached only when both comparisons match; any mismatch throws and leaves IsLocked
            // unchanged.
            IsLocked = true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsEvaluationMode()
        {
            // True when ExpectedKey equals the string at index 24 or when no Register call has
            // succeeded yet.
            return StringsEqual(ExpectedKey, LookupString(24)) || !IsLocked;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void EnforceExpiry() 
        {
            // Both conditions must hold. The comparison is strict, so at exactly ExpiryDate
            // nothing is thrown.
            if (IsActivationCurrent() && IsAfter(GetNow(), ExpiryDate))
            {
                throw new Exception((string)LookupString(44));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool HasSessionExpired() 
        {
            if (!IsActivationCurrent())
            {
                // Outside the state reported by IsActivationCurrent, the session is never reported
                // as expired, whatever the elapsed time.
                return false;
            }

            TimeSpan elapsed = GetElapsed(GetNow(), StartTime);
            // 2400 seconds is 40 minutes. With StartTime at 10:00:00, a call at 10:40:00 gives
            // exactly 2400 and returns true because of the >=. The call uses local time, so
            // changes to the clock shift the result.
            return elapsed.TotalSeconds >= 2400d;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static TrialChecker() 
        {
            // These two calls run before any field is assigned, so they also come before every
            // DecryptString call below.
            TriggerShutdown();
            LaunchProcess();
            ExpectedKey = LookupString(24);
            ExpectedHash = LookupString(160);
            // DateTime.Parse uses the current culture. A parse failure throws inside the static
            // constructor, and any later use of TrialChecker then raises
            // TypeInitializationException.
            ExpiryDate = ParseDate(LookupString(222));
            IsLocked = false;
            StartTime = GetNow();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool StringsDiffer(object first, object second)
        {
            // String operators compare by value; two nulls count as equal here, and null differs
            // from any non-null string.
            return (string)first != (string)second;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object LookupString(int index)
        {
            return Archive.Lookup.CryptoHelper.DecryptString(index);

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ComputeMd5(object text)
        {
            return ESBasic.Security.SecurityHelper.MD5String((string)text);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool StringsEqual(object first, object second)
        {

          return (string)first == (string)second;


        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsActivationCurrent()
        {
            return IsEvaluationMode();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static DateTime GetNow()
        {
            // Local time, used by both the expiry check and the session check.
            return DateTime.Now;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsAfter(DateTime first, DateTime second)
        {
            return first > second;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static TimeSpan GetElapsed(DateTime end, DateTime start)
        {
            return end - start;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void TriggerShutdown()
        {
            App.Embedded.EmbeddedAssemblyLoader.EnsureInitialized();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void LaunchProcess()
        {
            App.Bootstrap.Bootstrapper.NoOp();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static DateTime ParseDate(object text)
        {
            return DateTime.Parse((string)text);
        }


    }
}
namespace RegistryTrial
{
    static class RegistryTrialChecker
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsTrialExpired(object valueName, int trialDays) 
        {
            // Closed in the finally block on every path, including the early returns.
            Microsoft.Win32.RegistryKey root = Microsoft.Win32.Registry.CurrentUser;
            try
            {
                // CreateSubKey opens the subkey if it exists and creates it otherwise; its path
                // comes from the string at index 264.
                Microsoft.Win32.RegistryKey trialKey = (Microsoft.Win32.RegistryKey)OpenOrCreateSubKey(root, LookupRegistryPath(264));
                object storedValue = ReadRegistryValue(trialKey, valueName);
                if (storedValue == null)
                {
                    // ToShortDateString drops the time and uses the current culture's short
                    // pattern; ParseStoredDate later reads it back with the same culture.
                    WriteRegistryValue(trialKey, valueName, GetCurrentTime().ToShortDateString());
                    // On the first call the date is written and the trial counts as not expired.
                    return false;
                }

                DateTime firstUse = ParseStoredDate(storedValue.ToString());
                TimeSpan elapsed = GetTimeDifference(GetCurrentTime(), firstUse);
                // The stored date parses as midnight of the first-use day. With trialDays 30, noon
                // on day 30 gives 30.5 > 30 and returns true, while midnight on day 30 gives
                // exactly 30 and returns false.
                return elapsed.TotalDays > trialDays;
            }
            catch (Exception)
            {
                // Any failure, such as a registry access error or an unparsable stored value,
                // reports the trial as not expired.
                return false;
            }
            finally
            {
                CloseRegistryKey(root);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static RegistryTrialChecker()
        {
            // Runs once before the class is first used, so the loader call comes before every
            // IsTrialExpired call.
            TriggerShutdownCheck();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object LookupRegistryPath(int index)
        {
            return Archive.Lookup.CryptoHelper.DecryptString(index);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object OpenOrCreateSubKey(object parentKey, object subKeyName) => ((Microsoft.Win32.RegistryKey)parentKey).CreateSubKey((string)subKeyName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ReadRegistryValue(object key, object valueName) => ((Microsoft.Win32.RegistryKey)key).GetValue((string)valueName);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static DateTime GetCurrentTime()
        {
            return DateTime.Now;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteRegistryValue(object key, object valueName, object value) => ((Microsoft.Win32.RegistryKey)key).SetValue((string)valueName, value);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static DateTime ParseStoredDate(object text)
        {
            return DateTime.Parse((string)text);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static TimeSpan GetTimeDifference(DateTime end, DateTime start)
        {
            return end - start;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CloseRegistryKey(object key) => ((Microsoft.Win32.RegistryKey)key).Close();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void TriggerShutdownCheck()
        {
            App.Embedded.EmbeddedAssemblyLoader.EnsureInitialized();
        }
    }
}
