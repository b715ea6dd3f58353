/*
 * Maps numeric CEL codes to readable texts and decodes raw data packages into a list of active
 * codes. The constructor fills a private lookup table once, and GetDescTextForCELCode reads it to
 * build "code: text" strings. Either loader fills CelList from the front and sets CelCodeCount.
 * The first loader takes one code per byte and skips two particular byte values; the second reads
 * two bytes per code. ResetCelCodes zeroes the count and rewrites the shared
 * GlobalWarnings.WarningLevel texts. Only the first CelCodeCount entries of CelList are current,
 * because no method clears the rest of the array.
 */
using System;
using System.Collections.Generic;

namespace TalreRo
{
    public class CELHandler
    {
        /// <summary>
        /// Number of valid entries at the front of CelList. Each loader sets it, a null package
        /// resets it to 0, and ResetCelCodes resets it to 0.
        /// </summary>
        public int CelCodeCount = 0;
        /// <summary>
        /// Fixed capacity of 32. Both loaders cap their input at 32 codes, so their writes stay
        /// inside the array. Entries beyond CelCodeCount keep whatever an earlier load left there.
        /// </summary>
        public int[] CelList = new int[32];

        /// <summary>
        /// Code-to-text table filled in the constructor. Any code missing here gets the generic
        /// fallback text in GetDescTextForCELCode.
        /// </summary>
        private Dictionary<int, string> errDescText = new Dictionary<int, string>();

        /// <summary>
        /// Fills the table with Dictionary.Add, which throws ArgumentException on a repeated key,
        /// so each code may appear only once. Entries are grouped roughly by their leading digits;
        /// for example, 32 to 39 are trigger errors and 41 to 46 are protection cuts.
        /// </summary>
        public CELHandler()
        {
            // Codes 11 to 19 cover sensor, throttle, VVT and supply faults. No code ending in 0 is
            // defined in this range.
            errDescText.Add(11,  "IAT sensor error");
            errDescText.Add(12,  "CLT sensor error");
            errDescText.Add(13,  "TPS sensor error");
            errDescText.Add(14,  "E-Throttle overtemperature/short circuit");
            errDescText.Add(15,  "VVT sensor position error");
            errDescText.Add(16,  "VVT control error");
            errDescText.Add(17,  "5V output overload/short circuit");
            errDescText.Add(18,  "12V2 voltage missing");
            errDescText.Add(19,  "Electromagnetic interference detected");

            // 21 and 22 are configuration conflicts, 23 to 27 are first-O2-sensor faults, 28 is
            // flex fuel and 29 is MAP.
            errDescText.Add(21,  "Configuration error: Invalid fuel/ignition-mode with current trigger system");
            errDescText.Add(22,  "Configuration error: Invalid cylinder count with current fuel/ignition-mode");
            errDescText.Add(23,  "O2 sensor: Invalid reference voltage");
            errDescText.Add(24,  "O2 sensor: Invalid pump signal");
            errDescText.Add(25,  "O2 sensor: Heating error");
            errDescText.Add(26,  "O2 sensor: Sensor too cold");
            errDescText.Add(27,  "O2 sensor: Sensor too hot");
            errDescText.Add(28,  "Flex fuel sensor error");
            errDescText.Add(29,  "MAP-sensor error");

            // Trigger faults run from 32 to 39. Code 31 has no entry, so it gets the fallback
            // text.
            errDescText.Add(32,  "Triggererror: Timeout");
            errDescText.Add(33,  "Triggererror: Too few trigger-teeth before sync signal");
            errDescText.Add(34,  "Triggererror: Too many trigger-teeth before sync signal");
            errDescText.Add(35,  "Triggererror: Triggersignal too early");
            errDescText.Add(36,  "Triggererror: Triggersignal too late");
            errDescText.Add(37,  "Triggererror: Trigger/Cam Pattern Error");
            errDescText.Add(38,  "Triggererror: Trigger/Cam Pattern expected Error");
            errDescText.Add(39,  "Triggererror: No cam signal/Incorrect pattern");

            errDescText.Add(41,  "Protection: Boost limit activated");
            errDescText.Add(42,  "Protection: Lean power cut");
            errDescText.Add(43,  "Protection: EGT power cut");
            errDescText.Add(44,  "Protection: Warning system: Level 1 reached");
            errDescText.Add(45,  "Protection: Warning system: Level 2 reached");
            errDescText.Add(46,  "Protection: Low Oil Pressure Cut activated");
            errDescText.Add(47,  "External lambda sensor error");
            errDescText.Add(48,  "Overvoltage protection cut");

            // 54 to 57 repeat the O2 texts of 24 to 27 for a second sensor. Code 51 is the only
            // other entry in this block.
            errDescText.Add(51,  "High load on injector output");
            errDescText.Add(54,  "O2 sensor: Invalid pump signal (sensor 2)");
            errDescText.Add(55,  "O2 sensor: Heating error (sensor 2)");
            errDescText.Add(56,  "O2 sensor: Sensor too cold (sensor 2)");
            errDescText.Add(57,  "O2 sensor: Sensor too hot (sensor 2)");

            errDescText.Add(61,  "E-Throttle: TPS 1 Error");
            errDescText.Add(62,  "E-Throttle: Pedal Error");
            errDescText.Add(63,  "E-Throttle: Position control error throttle 1");
            errDescText.Add(64,  "E-Throttle: TPS 2 Error");
            errDescText.Add(65,  "E-Throttle: Position control error throttle 2");
            errDescText.Add(66,  "EGT-sensor: Error detected on EGT-sensor 9");
            errDescText.Add(67,  "EGT-sensor: Error detected on EGT-sensor 10");
            errDescText.Add(68,  "EGT-sensor: Error detected on EGT-sensor 11");
            errDescText.Add(69,  "EGT-sensor: Error detected on EGT-sensor 12");
            // EGT sensors 1 to 8 use codes 71 to 78, while sensors 9 to 12 sit at 66 to 69 in the
            // block above.
            errDescText.Add(71,  "EGT-sensor: Error detected on EGT-sensor 1");
            errDescText.Add(72,  "EGT-sensor: Error detected on EGT-sensor 2");
            errDescText.Add(73,  "EGT-sensor: Error detected on EGT-sensor 3");
            errDescText.Add(74,  "EGT-sensor: Error detected on EGT-sensor 4");
            errDescText.Add(75,  "EGT-sensor: Error detected on EGT-sensor 5");
            errDescText.Add(76,  "EGT-sensor: Error detected on EGT-sensor 6");
            errDescText.Add(77,  "EGT-sensor: Error detected on EGT-sensor 7");
            errDescText.Add(78,  "EGT-sensor: Error detected on EGT-sensor 8");
            errDescText.Add(79,  "EGT-sensor: Sensor shortcircuit to ground");

            errDescText.Add(81,  "Water/Methanol Injection, Low level");
            errDescText.Add(82,  "CAN-bus: No connection with Input module");
            errDescText.Add(83,  "CAN-bus: No connection with PWM module");
            errDescText.Add(84,  "CAN-bus: PWM-module, overtemperature or overcurrent");
            errDescText.Add(85,  "CAN-bus: No connection with DBW module");
            errDescText.Add(86,  "CAN-bus: No connection with Trac module");
            errDescText.Add(87,  "CAN-bus: No connection with PDM module");

            errDescText.Add(91,  "FenleLin internal error: I2C-error");
            errDescText.Add(92,  "FenleLin internal error: High internal temperature. Contact Support!");
            errDescText.Add(93,  "FenleLin internal error: Debugerror. Contact Support!");
            errDescText.Add(94,  "FenleLin internal error: Slave CPU. Contact Support!");
            errDescText.Add(95,  "Table CRC Error");
            errDescText.Add(96,  "Firmware restored to the default version");
            errDescText.Add(97,  "FenleLin internal error: Hard fault/Memory protection. Contact Support");
            errDescText.Add(98,  "FenleLin internal error: Watchdog reset. Contact Support");
            errDescText.Add(99,  "FenleLin internal error: Bootloader error. Contact Support!");
            // Codes above 99 start here. Codes up to 255 can still arrive through
            // LoadValuesFromDataPackage, which stores one code per byte.
            errDescText.Add(111, "FenleLin internal error: Too many PWM channels");
            errDescText.Add(112, "Lambda sensor malfunction. The signal is too lean. Disabling WBO Control");
            errDescText.Add(113, "User Stepper 1, too far from target value");

            // AIN numbering skips codes that end in 0. For example, Can Mod AIN 1 is 129 and Can
            // Mod AIN 2 is 131.
            errDescText.Add(121, "AIN 1 Sensor Error");
            errDescText.Add(122, "AIN 2 Sensor Error");
            errDescText.Add(123, "AIN 3 Sensor Error");
            errDescText.Add(124, "AIN 4 Sensor Error");
            errDescText.Add(125, "Can Mod Temp 1 Sensor Error");
            errDescText.Add(126, "Can Mod Temp 2 Sensor Error");
            errDescText.Add(127, "Can Mod Temp 3 Sensor Error");
            errDescText.Add(128, "Can Mod Temp 4 Sensor Error");
            errDescText.Add(129, "Can Mod AIN 1 Sensor Error");
            errDescText.Add(131, "Can Mod AIN 2 Sensor Error");
            errDescText.Add(132, "Can Mod AIN 3 Sensor Error");
            errDescText.Add(133, "Can Mod AIN 4 Sensor Error");
            errDescText.Add(134, "Can Mod AIN 5 Sensor Error");
            errDescText.Add(135, "Trac Mod AIN 1 Sensor Error");
            errDescText.Add(136, "Trac Mod AIN 2 Sensor Error");
            errDescText.Add(137, "Trac Mod AIN 3 Sensor Error");
            errDescText.Add(138, "Trac Mod AIN 4 Sensor Error");
            errDescText.Add(139, "Trac Mod AIN 5 Sensor Error");
            errDescText.Add(141, "Trac Mod AIN 6 Sensor Error");
            errDescText.Add(142, "Trac Mod AIN 7 Sensor Error");
            errDescText.Add(143, "Trac Mod AIN 8 Sensor Error");
            errDescText.Add(144, "Trac Mod AIN 9 Sensor Error");
            errDescText.Add(145, "Trac Mod AIN 10 Sensor Error");
            errDescText.Add(146, "Trac Mod AIN 11 Sensor Error");
            errDescText.Add(147, "Trac Mod AIN 12 Sensor Error");
            errDescText.Add(148, "AIN 5 Sensor Error");
            errDescText.Add(149, "AIN 6 Sensor Error");
            errDescText.Add(151, "AIN 7 Sensor Error");
            errDescText.Add(152, "AIN 8 Sensor Error");
            errDescText.Add(153, "AIN 9 Sensor Error");
            errDescText.Add(154, "AIN 10 Sensor Error");
            errDescText.Add(155, "AIN 11 Sensor Error");
            errDescText.Add(156, "AIN 12 Sensor Error");
            errDescText.Add(157, "AIN 13 Sensor Error");
            errDescText.Add(158, "AIN 14 Sensor Error");
            errDescText.Add(159, "AIN 15 Sensor Error");
            errDescText.Add(161, "AIN 16 Sensor Error");
            errDescText.Add(162, "AIN 17 Sensor Error");
            errDescText.Add(163, "AIN 18 Sensor Error");
            errDescText.Add(164, "AIN 19 Sensor Error");
            errDescText.Add(165, "AIN 20 Sensor Error");
            errDescText.Add(166, "AIN 21 Sensor Error");
            errDescText.Add(167, "AIN 22 Sensor Error");
            errDescText.Add(168, "TPS AIN Sensor Error");
            errDescText.Add(169, "E-Throttle Module AIN 1 Sensor Error");
            errDescText.Add(171, "E-Throttle Module AIN 2 Sensor Error");
            errDescText.Add(172, "E-Throttle Module AIN 3 Sensor Error");
            errDescText.Add(173, "E-Throttle Module AIN 4 Sensor Error");

            errDescText.Add(181, "Wideband Lambda Module 1 Error");
            errDescText.Add(182, "Wideband Lambda Module 2 Error");
            errDescText.Add(183, "Wideband Lambda Module 3 Error");
            errDescText.Add(184, "Wideband Lambda Module 4 Error");
            errDescText.Add(185, "Wideband Lambda Module 5 Error");
            errDescText.Add(186, "Wideband Lambda Module 6 Error");
            errDescText.Add(187, "Wideband Lambda Module 7 Error");
            errDescText.Add(188, "Wideband Lambda Module 8 Error");
            errDescText.Add(189, "SENT Protocol Error");

            errDescText.Add(191, "Lambda Module: Invalid reference voltage");
            errDescText.Add(192, "Lambda Module: Invalid pump signal");
            errDescText.Add(193, "Lambda Module: Heating error");
            errDescText.Add(194, "Lambda Module: Sensor too cold");
            errDescText.Add(195, "Lambda Module: Sensor too hot");
            errDescText.Add(196, "Lambda Module: Communication error");

            errDescText.Add(211, "DCT: Clutch slip engine cut");
            errDescText.Add(212, "DCT: Upshifting took too long to complete");
            errDescText.Add(213, "DCT: Downshifting took too long to complete");
            errDescText.Add(214, "No response from external TCU. Restart ECU");
            errDescText.Add(215, "DCT: No response from shifter. Restart ECU");

            // Channels 1 to 16 use 221 to 237 and skip 230. GetDescTextForCELCode returns these
            // texts exactly as stored, braces included.
            errDescText.Add(221, "Warning system CH 1, {}");
            errDescText.Add(222, "Warning system CH 2, {}");
            errDescText.Add(223, "Warning system CH 3, {}");
            errDescText.Add(224, "Warning system CH 4, {}");
            errDescText.Add(225, "Warning system CH 5, {}");
            errDescText.Add(226, "Warning system CH 6, {}");
            errDescText.Add(227, "Warning system CH 7, {}");
            errDescText.Add(228, "Warning system CH 8, {}");
            errDescText.Add(229, "Warning system CH 9, {}");
            errDescText.Add(231, "Warning system CH 10, {}");
            errDescText.Add(232, "Warning system CH 11, {}");
            errDescText.Add(233, "Warning system CH 12, {}");
            errDescText.Add(234, "Warning system CH 13, {}");
            errDescText.Add(235, "Warning system CH 14, {}");
            errDescText.Add(236, "Warning system CH 15, {}");
            errDescText.Add(237, "Warning system CH 16, {}");
            errDescText.Add(238, "DCT: Clutches needs to be cooled down");
            errDescText.Add(239, "DCT: There are stored TCU errors");
            errDescText.Add(240, "External TCU code checksum mismatch");
            errDescText.Add(241, "External TCU calibration checksum mismatch");

            // PDM overload codes follow 10010 + output number, so output 7 is 10017. These values
            // do not fit in a byte, so only LoadValuesFromDataPackage2, which reads 16-bit codes,
            // can deliver them.
            errDescText.Add(10011, "PDM Output 1 Overload/Short circuit");
            errDescText.Add(10012, "PDM Output 2 Overload/Short circuit");
            errDescText.Add(10013, "PDM Output 3 Overload/Short circuit");
            errDescText.Add(10014, "PDM Output 4 Overload/Short circuit");
            errDescText.Add(10015, "PDM Output 5 Overload/Short circuit");
            errDescText.Add(10016, "PDM Output 6 Overload/Short circuit");
            errDescText.Add(10017, "PDM Output 7 Overload/Short circuit");
            errDescText.Add(10018, "PDM Output 8 Overload/Short circuit");
            errDescText.Add(10019, "PDM Output 9 Overload/Short circuit");
            errDescText.Add(10020, "PDM Output 10 Overload/Short circuit");
            errDescText.Add(10021, "PDM Output 11 Overload/Short circuit");
            errDescText.Add(10022, "PDM Output 12 Overload/Short circuit");
            errDescText.Add(10023, "PDM Output 13 Overload/Short circuit");
            errDescText.Add(10024, "PDM Output 14 Overload/Short circuit");
            errDescText.Add(10025, "PDM Output 15 Overload/Short circuit");
            errDescText.Add(10026, "PDM Output 16 Overload/Short circuit");
            errDescText.Add(10027, "PDM Output 17 Overload/Short circuit");
            errDescText.Add(10028, "PDM Output 18 Overload/Short circuit");
            errDescText.Add(10029, "PDM Output 19 Overload/Short circuit");
            errDescText.Add(10030, "PDM Output 20 Overload/Short circuit");

            // Low-current codes follow 10030 + output number, so output 20 is 10050.
            errDescText.Add(10031, "PDM Output 1 Current too low");
            errDescText.Add(10032, "PDM Output 2 Current too low");
            errDescText.Add(10033, "PDM Output 3 Current too low");
            errDescText.Add(10034, "PDM Output 4 Current too low");
            errDescText.Add(10035, "PDM Output 5 Current too low");
            errDescText.Add(10036, "PDM Output 6 Current too low");
            errDescText.Add(10037, "PDM Output 7 Current too low");
            errDescText.Add(10038, "PDM Output 8 Current too low");
            errDescText.Add(10039, "PDM Output 9 Current too low");
            errDescText.Add(10040, "PDM Output 10 Current too low");
            errDescText.Add(10041, "PDM Output 11 Current too low");
            errDescText.Add(10042, "PDM Output 12 Current too low");
            errDescText.Add(10043, "PDM Output 13 Current too low");
            errDescText.Add(10044, "PDM Output 14 Current too low");
            errDescText.Add(10045, "PDM Output 15 Current too low");
            errDescText.Add(10046, "PDM Output 16 Current too low");
            errDescText.Add(10047, "PDM Output 17 Current too low");
            errDescText.Add(10048, "PDM Output 18 Current too low");
            errDescText.Add(10049, "PDM Output 19 Current too low");
            errDescText.Add(10050, "PDM Output 20 Current too low");
            errDescText.Add(10091, "System shutdown from shutdown input");
        }

        /// <summary>
        /// Prefixes the number to its text. For example, 13 gives "13: TPS sensor error", and 20,
        /// which is absent from the table, gives "20: Error code not defined." Negative or any
        /// other unmapped value takes the same fallback.
        /// </summary>
        public string GetDescTextForCELCode(int celCode)
        {
            string errCodeText;

            // Try to get the error code description, if it fails use default string
            if (!errDescText.TryGetValue(celCode, out errCodeText))
            {
                errCodeText = "Error code not defined.";
            }

            // Return the error code with the description
            return celCode.ToString() + ": " + errCodeText;
        }

        // Resets all WarningLevel messages to default values.
        public void ResetCelCodes()
        {
            // Reset amount of CEL codes
            CelCodeCount = 0;

            // Set default CEL warning level text
            string defaultCelWarningText = " (level 1 reached)";

            // Set the default CEL warning level text
            for (int i = 1; i <= 16; i++)
            {
                // Indices 1 through 16 are written, so GlobalWarnings.WarningLevel needs at least
                // 17 slots; index 0 is left unchanged. CelList is not cleared here, only its
                // count.
                GlobalWarnings.WarningLevel[i] = defaultCelWarningText;
            }
        }

        // Decodes an array of bytes into CEL codes
        public void LoadValuesFromDataPackage(byte[] inputData)
        {
            // If no data, return
            if (inputData == null)
            {
                // Clears the count so callers see no active codes; old values stay in CelList.
                CelCodeCount = 0;
                return;
            }

            // Retrieve the length of the data
            var inputLength = inputData.Length;
            // Advances only for bytes that are kept, so it never exceeds inputLength.
            int codeCount = 0;

            // Limit to 32
            if (inputLength > 32)
            {
                // The cap applies before filtering. At most 32 bytes are examined, so bytes past
                // the 32nd are ignored even when some earlier bytes were skipped.
                inputLength = 32;
            }

            // Decode CEL codes
            for (int i = 0; i < inputLength; i++)
            {
                // Bytes 0x2C and 0x2D never become codes. Every other byte, including 0, is stored
                // as its unsigned value 0 to 255. Example: {0x0B, 0x2C, 0x0D, 0x2D} yields CelList
                // {11, 13} and CelCodeCount 2.
                if (inputData[i] != 0x2C && inputData[i] != 0x2D)
                {
                    CelList[codeCount++] = inputData[i];
                }
            }

            // Set amount of CEL codes loaded
            CelCodeCount = codeCount;
        }

        // Decodes an array of bytes into CEL codes
        public void LoadValuesFromDataPackage2(byte[] inputData)
        {
            // If no data, return
            if (inputData == null)
            {
                // Same as the byte loader: the count drops to 0 and CelList keeps its old
                // contents.
                CelCodeCount = 0;
                return;
            }

            // Retrieve the length of the data
            var inputLength = inputData.Length / 2;
            // Integer division drops a trailing odd byte. A 5-byte package yields 2 codes, and a
            // 1-byte or empty package yields 0.
            int codeCount = 0;

            // Limit to 32
            if (inputLength > 32)
            {
                // 32 codes use the first 64 bytes; anything after that is ignored.
                inputLength = 32;
            }

            // Decode CEL codes
            for (int i = 0; i < inputLength; i++)
            {
                // ToUInt16 reads each pair in the machine's byte order
                // (BitConverter.IsLittleEndian). On a little-endian device, {0x1B, 0x27} becomes
                // 0x271B = 10011. No values are filtered here, so every pair, including zero,
                // becomes a code.
                CelList[codeCount++] = BitConverter.ToUInt16(inputData, i * 2);
            }

            // Set amount of CEL codes loaded
            CelCodeCount = codeCount;
        }
    }
}
