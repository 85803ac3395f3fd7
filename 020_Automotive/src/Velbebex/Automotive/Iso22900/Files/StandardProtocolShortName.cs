/*
 * Standard protocol short names as implicitly numbered enum members, running from 0 to 25. Four
 * members are aliases that reuse an earlier member's value, so one number can have two names.
 */
namespace Velbebex.Automotive.Iso22900.Files
{
    public enum StandardProtocolShortName
    {
        ISO_14230_3_on_ISO_14230_2,
        ISO_14230_3_on_ISO_15765_2,
        ISO_15765_3_on_ISO_15765_2,
        /// <summary>
        /// Alias with value 2. Converting 2 back to a name may give either name, so compare values,
        /// not strings.
        /// </summary>
        ISO_14229_3_on_ISO_15765_2 = ISO_15765_3_on_ISO_15765_2,
        /// <summary>
        /// Numbering resumes from the alias, so this member is 3, not 4. An implicit value is
        /// always the previous member's value plus one.
        /// </summary>
        SAE_J2190_on_ISO_14230_2,
        SAE_J2190_on_ISO_9141_2,
        SAE_J2190_on_ISO_15765_2,
        SAE_J2190_on_SAE_J1850_VPW,
        SAE_J2190_on_SAE_J1850_PWM,
        ISO_15031_5_on_ISO_9141_2,
        ISO_15041_5_on_ISO_SAE_J1850_VPW,
        ISO_15031_5_on_ISO_15765_4,
        ISO_OBD_on_ISO_15765_4 = ISO_15031_5_on_ISO_15765_4,
        ISO_15031_5_on_SAE_J1850_PWM,
        ISO_15031_5_on_ISO_14230_4,
        ISO_15031_5_on_SAE_J1939_73,
        ISO_OBD_on_SAE_J1939_73 = ISO_15031_5_on_SAE_J1939_73,
        SAE_J1939_73_on_SAE_J1939_21,
        SAE_J1587_on_SAE_J1708,
        SAE_J2610_on_SAE_J2610_SCI,
        ISO_11898_RAW,
        ISO_11783_12_on_ISO_11783_5,
        ISO_14229_3_on_ISO_ISO_15765_2_with_ISO_11783_5,
        SAE_J2190_on_ISO_9141_2_and_ISO_14230_2,
        ISO_15031_5_on_ISO_9141_2_and_ISO_14230_4,
        ISO_OBD_on_K_Line = ISO_15031_5_on_ISO_9141_2_and_ISO_14230_4,
        SAE_J2190_on_SAE_J1850,
        ISO_15031_5_on_SAE_J1850,
        ISO_14229_5_on_ISO_13400_2,
        /// <summary>
        /// Final member, value 25, with no alias.
        /// </summary>
        ISO_OBD_on_SAE_J1850
    }
}
