/*
 * Loads an optional settings object once, on first use of the class. The static constructor opens
 * an embedded zip resource, checks that its entry passes an encryption check, decrypts it with a
 * generated password and parses the entry text as JSON into OemSettings. Any failure along that
 * path is logged and swallowed, leaving OemSettings null. The two Verify methods let callers
 * compare their own name or password functions against the ones used here.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Velbebex.Automotive.AdvancedConfiguration;
using Velbebex.Common;
using Velbebex.Common.ExtensionMethods;

namespace NoiseVibrationHarshness.Tach
{
    public static class AdvancedDiagnosticsToolOemSettings
    {
        /// <summary>
        /// Supplies the name used for the resource lookup. It evaluates the
        /// EncryptedResourcePassword formula on each call instead of caching the result.
        /// </summary>
        private static readonly Func<string> GetExpectedResourceName = () => EncryptedResourcePassword;
        /// <summary>
        /// Inputs to EncryptedResourcePassword. Each value yields exactly one character of the
        /// result, in reverse order.
        /// </summary>
        private static readonly float[] EncryptedResourceFormulaParameters = { 204.223f, 300220.8f, 8222.7f, 24198.113f, 90194.45f };

        private static AdvancedConfiguration oemSettings;

        static AdvancedDiagnosticsToolOemSettings()
        {
            // Exceptions from opening, decrypting or parsing are traced and not rethrown, so they
            // do not turn into a type initializer failure that would make the class unusable.
            try
            {
                readConfigFromEmbeddedResources();
            }
            catch (Exception ex)
            {
                Tracer.WriteException(TraceLevel.Error, "a3875fcc-abcf-4a24-98e9-8cb19c03d7da", ex, true);
            }

            if (OemSettings != null)
            {
                Tracer.WriteLine(TraceLevel.Info, "e3ebd800-7f4b-4f34-b9d8-b7f13e3cf65a", true);
            }
            else
            {
                Tracer.WriteLine(TraceLevel.Info, "0adfb712-b587-4585-87b5-0052cb2ccc84", true);
            }
        }

        public static AdvancedConfiguration OemSettings
        {
            get => oemSettings;
            set => oemSettings = value;
        }

        private static string EncryptedResourceName => GetExpectedResourceName();

        public static bool VerifyZipEntryPasswordGeneration(Func<string> getExpectedPasswordFunction)
        {
            // SequenceEqual compares the two strings as char sequences, so the result is true only
            // when length and content match exactly.
            return getExpectedPasswordFunction.Invoke().SequenceEqual(EncryptedResourcePasswordGenerator.Generate());
        }

        public static bool VerifyResourceNameGeneration(Func<string> getExpectedResourceName)
        {
            return getExpectedResourceName.Invoke().SequenceEqual(GetExpectedResourceName.Invoke());
        }

        /// <summary>
        /// Truncates each parameter to an int, shifts it right by one bit, keeps the remainder
        /// modulo 1000, reverses the order, casts each value to a char and joins them.
        /// </summary>
        private static string EncryptedResourcePassword => string.Join(string.Empty, EncryptedResourceFormulaParameters.Select(param => ((int) Math.Truncate(param) >> 1) % 1000).Reverse().Select(value => (char) value).ToArray());

        private static void readConfigFromEmbeddedResources()
        {
            using (var stream = AppResources.GetResourceStream(GetExpectedResourceName.Invoke(), true))
            {
                // A missing resource gives no stream; then nothing is read and OemSettings stays
                // null.
                if (stream != null) readConfigFromEncryptedStream(stream);
            }
        }

        private static void readConfigFromEncryptedStream(Stream encryptedResourceStream)
        {
            using (var zipFile = new ZipFile(encryptedResourceStream))
            {
                // The entry is looked up with the same formula string as the resource.
                var encryptedEntry = zipFile.GetEntry(EncryptedResourceName);

                // If the entry fails this check, no password is set and nothing is parsed.
                if (encryptedEntry.IsEncryptedToASufficientStandard())
                {
                    // SharpZipLib uses this password to decrypt the entry stream, so it has to be
                    // set before GetInputStream is called.
                    zipFile.Password = EncryptedResourcePasswordGenerator.Generate();

                    using (var zipEntryStream = zipFile.GetInputStream(encryptedEntry))
                    {
                        readJsonFromStream(zipEntryStream);
                    }
                }
            }
        }

        private static void readJsonFromStream(Stream zipEntryStream)
        {
            string jsonString;

            using (var reader = new StreamReader(zipEntryStream))
            {
                jsonString = reader.ReadToEnd();
            }

            OemSettings = AdvancedConfiguration.FromJson(jsonString);
        }
    }
}
