/*
 * Decides whether a connected device, reached through IConverter, may use a named plug-in.
 * CheckLicence is the entry point: plug-ins other than NVH with no stored licence expression need
 * no check, and devices on the DeniedDevices list are refused with a message. The rest go to
 * GetDeviceIsLicenced, which evaluates the plug-in's stored expression with Flee. For NVH without
 * an expression it runs a fixed chain of allowed-device, variant, allowed-serial and device-flag
 * checks. As a last resort NvhPasswordRequester asks for a key, checks it with LicenceCode, and on
 * success sets the device flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using MelnoZa.Common.Controls;
using Flee.PublicTypes;
using Velbebex.Common;
using Velbebex.Devices;
using MelnoZa.Common.Security;
using MelnoZa.Common.Licence;
using System.Windows.Forms;
using MelnoZa.Common.Properties;

namespace MelnoZa.Common.Licence
{
    public class Licensing
    {
        private readonly IConverter m_converter;
        /// <summary>
        /// Lines of the text returned by getAllowedSerials, read once at construction and matched
        /// against batch/serial.
        /// </summary>
        private readonly List<string> m_allowedSerialsList;
        private readonly FeaturesLookup m_featuresLookup;

        public Licensing(IConverter converter, Func<string> getAllowedSerials, FeaturesLookup featuresLookup, bool unitTesting = false )
        {
            m_converter = converter;
            m_allowedSerialsList = GetAllowedSerialsList( getAllowedSerials() );
            m_featuresLookup = featuresLookup;
        }

        //////////////////////////////////////////////
        //
        // I'm not sure why these are static but in interests of
        // minimal modifications to original code leaving them like 
        // this for now.
        //
        public static bool CheckValidPassword( string password, string batchAndSerialKey )
        {
            // Outer whitespace is removed before the 19-character mask check, which would
            // otherwise fail on it.
            password = password.Trim();

            return LicenceCode.CheckMask( password ) &&
                   LicenceCode.CheckCode( LicenceCode.RemoveDashesFromPassword( password ), batchAndSerialKey );
        }


        public static string DiscardLeadingZerosInVariantNumber( string deviceName )
        {
            string result = deviceName;
            // Normalises the variant after a slash or backslash. "ABC\007" becomes "ABC/7" and
            // "ABC/000" becomes "ABC/0"; names with no separator or with more than one stay
            // unchanged.
            string[] parts = deviceName.Split(new char[] { '/', '\\' });

            if ( parts.Length == 2 )
            {
                if ( parts[ 1 ].Length > 0 )
                {
                    string modelSuffix = parts[ 1 ].TrimStart( new char[] { '0' } );
                    if ( modelSuffix.Length == 0 )
                        modelSuffix = "0";
                    result = parts[ 0 ] + "/" + modelSuffix;
                }
            }
            return result;
        }
        public static bool CompareDeviceNamesLoosely( string a, string b )
        {
            // Trims after normalising, then compares ordinally ignoring case, so " abc/07" equals
            // "ABC/7".
            a = DiscardLeadingZerosInVariantNumber(a).Trim();
            b = DiscardLeadingZerosInVariantNumber(b).Trim();
            
            return StringComparer.OrdinalIgnoreCase.Compare(a, b) == 0;
        }
        //
        //////////////////////////////////////////////

        //
        // Serial number of the device in the standard
        // VELBEBEX-XNNN pattern  eg. VELBEBEX-H0123
        //
        private string Serial
        {
            get
            {
                string sNum = m_converter.Information.Serial;
                // Pads the serial to at least three digits: batch "h" and serial "12" give the
                // fixed prefix followed by "-H012", the form LicenceCode splits at the dash.
                while (sNum.Length < 3)
                    sNum = "0" + sNum;
                return $"VELBEBEX-{m_converter.Information.Batch.ToUpper()}{sNum}";
            }
        }



        public bool IncompatibleDevice
        {
            get
            {
                string s = m_featuresLookup.GetFeature("DeniedDevices");
                if(!string.IsNullOrEmpty(s))
                {
                    // Denied names are trimmed but must match FullModelNumber exactly and
                    // case-sensitively, unlike the loose matching used for AllowedDevices.
                    List<string> items = new List<string>(s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()));
                    if(items.Contains(m_converter.Information.FullModelNumber) )
                        return true;
                }
                return false;
            }
        }
        //
        // Check if licence condition in taken from the licence store for this device 
        // evaluates to true 
        //
        public bool GetDeviceIsLicenced( string plugInName, NvhPasswordRequester nvhPasswordRequester = null )
        {
            // The default requester has no Licensing, so its prompt returns false without asking.
            if ( nvhPasswordRequester == null )
                nvhPasswordRequester = new NvhPasswordRequester();

            string s = m_featuresLookup.GetPlugInLicenseExpression( plugInName );

            // A stored expression takes precedence. Without one, NVH uses the built-in chain and
            // every other plug-in is accepted.
            bool licensed = false;
            if ( s != null )
            {
                licensed = CheckLicenceExpressionFromStore(s, nvhPasswordRequester);
            }
            else if ( plugInName == "NVH" )
            {
                licensed = CheckNvhLicence(nvhPasswordRequester);
            }
            else
            {
                //by default == accept the device as licenced
                licensed = true;
            }
            Tracer.WriteLine(TraceLevel.Info, plugInName + " plug-in license checked: " + (licensed ? "licensed" : "unlicensed"), true);
            return licensed;
        }


        private bool InAllowedDevices
        {
            get
            {
                string allowedDevice = m_featuresLookup.GetFeature("AllowedDevices");
                if ( !string.IsNullOrEmpty( allowedDevice ) )
                {

                    string[] items = allowedDevice.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    // Entries are not trimmed here, but CompareDeviceNamesLoosely trims both sides
                    // and ignores leading zeros in the variant.
                    if ( items.Any(  p => CompareDeviceNamesLoosely( p, m_converter.Information.FullModelNumber ) ) )
                    {
                        Tracer.WriteLine( TraceLevel.Info, "Device is listed in allowed devices", true );
                        return true;
                    }
                }
                Tracer.WriteLine( TraceLevel.Info, "Device is not listed in allowed devices", true );
                return false;
            }
        }
        private bool LowVariantNumber
        {
            get
            {
                // Applies only when no AllowedDevices list is configured, so a configured list
                // replaces this rule.
                if ( !string.IsNullOrEmpty( m_featuresLookup.GetFeature("AllowedDevices")) )
                    return false;

                if ( m_converter.Information.ProductVariant == string.Empty )
                    return false;

                // Variants 1 to 89 pass: "07" parses to 7 and passes, while "0" and "90" do not. A
                // non-numeric variant makes int.Parse throw out of this getter.
                int variant = int.Parse(m_converter.Information.ProductVariant);

                return (variant > 0) && (variant < 90);
            }
        }

        private bool InAllowedSerials
        {
            get
            {
                try
                {
                    // Matches the raw batch and serial joined by a slash, without the padding or
                    // upper-casing that Serial applies. Any failure reading the device counts as
                    // not allowed.
                    if (m_allowedSerialsList.Contains(m_converter.Information.Batch + "/" + m_converter.Information.Serial))
                    {
                        Tracer.WriteLine(TraceLevel.Info, "Device is in allowed serials", true);
                        return true;
                    }

                }
                catch (Exception) {

                }
                Tracer.WriteLine(TraceLevel.Info, "Device is not in allowed serials", true);
                return false;
            }
        }

        private bool CheckLicenceExpressionFromStore(string expression, NvhPasswordRequester nvhPasswordRequester)
        {
            // The requester is the expression owner, so an expression can call its public
            // RequestNvhPassword as well as read the three variables.
            ExpressionContext c = new ExpressionContext(nvhPasswordRequester);
            c.Variables["NvhEnabled"] = m_converter.NvhEnabled;
            // Both list checks run and are traced before compiling, whether or not the expression
            // uses them.
            c.Variables["InAllowedDevices"] = InAllowedDevices;
            c.Variables["InAllowedSerials"] = InAllowedSerials;
            IGenericExpression<bool> compiled;
            try
            {
                compiled = c.CompileGeneric<bool>(expression);
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(TraceLevel.Error, "License expression failed to compile.", true);
                Tracer.WriteException(ex);
                // Compile and evaluation errors are traced and rethrown. CheckLicence does not
                // catch them, so they reach its caller.
                throw;
            }

            try
            {
                return compiled.Evaluate();
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(TraceLevel.Error, "License expression failed to evaluate.", true);
                Tracer.WriteException(ex);
                throw;
            }
        }

        private bool CheckNvhLicence(NvhPasswordRequester nvhPasswordRequester)
        {
            // Any allowed list or a low variant grants NVH before the device flag is read.
            if (InAllowedDevices || LowVariantNumber || InAllowedSerials)
            {
                return true;
            }

            try
            {
                if (m_converter.NvhEnabled)
                {
                    Tracer.WriteLine(TraceLevel.Info, "Device has been enabled to use NVH", true);
                    return true;
                }
            } catch (Exception ex ) {
                Tracer.WriteException( "LicenceLoadSave.Load Failed", ex, true );
            }
            Tracer.WriteLine(TraceLevel.Info, "Device is not licensed to use NVH", true);
            return nvhPasswordRequester.RequestNvhPassword();
        }
        public void SetDeviceIsLicenced()
        {
            try
            {
                // Stores the grant on the device, so the NvhEnabled step passes on later checks. A
                // failure is only traced, and RequestNvhPassword still reports success.
                m_converter.NvhEnabled = true;
            }
            catch (Exception ex)
            {
                Tracer.WriteException("LicenceLoadSave.Save Failed", ex, true);
            }
        }

        public bool ValidPassword(string password)
        {
            // Handed to PasswordInputBox as the validator.
            return CheckValidPassword(password, Serial);
        }

        private static List<string> GetAllowedSerialsList(string serials)
        {
            if (!string.IsNullOrEmpty(serials))
            {
                // Splitting on both CR and LF with empty entries removed handles CRLF and LF line
                // endings alike; lines are not trimmed.
                return new List<string>(serials.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
            return new List<string>();
        }

        private static bool CheckPlugInLicensed(string plugInName, FeaturesLookup featuresLookup)
        {
            // True means a licence check applies: always for NVH, and otherwise only when an
            // expression is stored.
            if (plugInName != "NVH")
            {
                if (string.IsNullOrEmpty(featuresLookup.GetPlugInLicenseExpression(plugInName)))
                {
                    return false;
                }
            }
            return true;
        }

        public static bool CheckLicence( IWin32Window parent,  IConverter converter, string plugInName, FeaturesLookup featuresLookup)
        {
            // A plug-in that needs no check counts as licensed.
            if ( !CheckPlugInLicensed( plugInName, featuresLookup ) )
                return true;

            Licensing licence = new Licensing( converter, () => AppResources.GetString( "allowSerial", true, false ), featuresLookup );
            // Denied devices are refused before any expression or prompt runs.
            if (licence.IncompatibleDevice)
            {
                MessageBox.Show(Resources.Message_Connected_Device_Not_Supported);
                return false;
            }
            NvhPasswordRequester nvhPasswordRequester = new NvhPasswordRequester(parent, licence);
            
            if ( licence.GetDeviceIsLicenced( plugInName, nvhPasswordRequester ) )
                return true;

            return false;
        }
    }
    public class NvhPasswordRequester
    {

        private readonly IWin32Window parent;
        private readonly Licensing licensing;
        internal NvhPasswordRequester()
        {
        }

        internal NvhPasswordRequester(IWin32Window parent, Licensing licensing)
        {
            this.parent = parent;
            this.licensing = licensing;
        }

        public bool RequestNvhPassword()
        {
            // Without a Licensing there is nothing to validate against, so no dialog is shown.
            if (licensing == null)
                return false;

            // OK from the dialog marks the device licensed through SetDeviceIsLicenced.
            if (PasswordInputBox.Show(this.parent, Resources.Message_Please_Enter_Licence_Key, Resources.Message_Licence_Key_Required, licensing.ValidPassword).ReturnCode == DialogResult.OK)
            {
                licensing.SetDeviceIsLicenced();
                return true;
            }
            return false;
        }
    }
}
