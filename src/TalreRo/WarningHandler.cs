/*
 * Decodes packed 16-bit warning words from a data package and turns them into text, using names
 * and values looked up in the realtime data handler. LoadValuesFromDataPackage2 fills the per-slot
 * channel numbers. LoadValuesFromDataPackage then decodes the warning words into WarningList and
 * writes text and level strings into GlobalWarnings for each slot whose channel is above zero.
 * Slot channels start at zero, so no text is stored until a channel package has been loaded. Both
 * loaders overwrite the shared WarningsCount.
 */
using System;
using System.Collections.Generic;

namespace TalreRo
{
    public class WarningHandler
    {
        RealtimeDataHandler rtHandler;

        // enough for 16 warnings with 16bit index
        int[] WarningList = new int[32];
        int[] WarningChannelsToLoad = new int[32]; // store the first 16 indexes of warning values here

        public WarningHandler(RealtimeDataHandler rtHandler_)
        {
            rtHandler = rtHandler_;
            WarningsCount = 0;
        }

        public int WarningsCount
        {
            get; set;
        }

        public String GetWarningTextForOnScreenWarning(int warningIndex)
        {
            String warningString;

            warningString = "Warning: ";

            try
            {
                // For example, word 0x8005 gives channel index 5 reported as too high.
                int indexOfWarning = WarningList[warningIndex] & 0x7FF;

                warningString += rtHandler[indexOfWarning].ShortName;
                if ((WarningList[warningIndex] & 0x8000) != 0)
                {
                    warningString += " too high (";
                }
                else
                {
                    warningString += " too low (";
                }
                warningString += rtHandler[indexOfWarning].ToString() + ")";
                return warningString;
            }
            catch(Exception ex)
            {
                // Any exception, such as a warningIndex outside 0..31, ends up here, and the
                // method returns whatever text was built before the failure, at least "Warning: ".
                Dictionary<string, string> attributes = new Dictionary<string, string>();
                attributes.Add("Error", string.Format("WarningHandler errored while retrieving warning index: {0}", warningIndex));
            }
            
            return warningString;
        }

        public String GetWarningTextOnly(int warningIndex)
        {
            // There is no try here, so an out-of-range warningIndex throws to the caller.
            int indexOfWarning = WarningList[warningIndex] & 0x7FF;
            string warningString = "";
            warningString += rtHandler[indexOfWarning].ShortName;
            if ((WarningList[warningIndex] & 0x8000) != 0)
            {
                warningString += " too high";
            }
            else
            {
                warningString += " too low";
            }

            return warningString;
        }

        public void LoadValuesFromDataPackage(byte[] inputData)
        {
            if(inputData == null)
            {
                WarningsCount = 0;
                return;
            }

            // Two bytes per warning, so an odd trailing byte is ignored; 7 bytes give 3 warnings.
            int warningCount = inputData.Length / 2;

            if (warningCount > 16)
                warningCount = 16; // we only support up to 16 at the moment

            String levelstr = " (level 1 reached)";
            String levelstr2 = " (level 2 reached)";

            for (int i = 0; i < warningCount; i++)
            {
                // BitConverter reads the two bytes in the machine's byte order.
                WarningList[i] = BitConverter.ToUInt16(inputData, i * 2);
                int channel = WarningChannelsToLoad[i];
                if (channel > 0)
                {
                    GlobalWarnings.WarningString[channel] = GetWarningTextOnly(i);
                    Console.WriteLine("\n\nWARNING: ch: " + channel + ", text: " + GetWarningTextOnly(i));
                    // Once a channel holds the level 2 string, a later word without bit 0x4000
                    // keeps it at level 2 instead of dropping it to level 1.
                    if((WarningList[i] & 0x4000) != 0)
                    {
                        GlobalWarnings.WarningLevel[channel] = levelstr2;
                    }
                    else if(String.Equals(GlobalWarnings.WarningLevel[channel], levelstr2))
                    {
                        GlobalWarnings.WarningLevel[channel] = levelstr2; // don't overwrite warning level 2 with 1
                    }
                    else
                    {
                        GlobalWarnings.WarningLevel[channel] = levelstr;
                    }
                }
            }

            WarningsCount = warningCount;
        }

        public void LoadValuesFromDataPackage2(byte[] inputData)
        {
            if(inputData == null)
            {
                WarningsCount = 0;
                return;
            }

            // One byte per slot, so channel numbers range from 0 to 255.
            int warningCount = inputData.Length;

            if (warningCount > 16)
                warningCount = 16;  // we only support up to 16 at the moment

            for(int i = 0; i < warningCount; i++)
            {
                WarningChannelsToLoad[i] = inputData[i];
                Console.WriteLine($"DataPackage2() - Channels received: inputData[{i}] = {inputData[i]}");
            }

            // The count is set by whichever loader ran last.
            WarningsCount = warningCount;
        }
    }
}
