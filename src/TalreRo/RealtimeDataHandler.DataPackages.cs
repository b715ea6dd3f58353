/*
 * Holds the realtime data items and puts the values the ECU sends onto them.
 * CheckDataRequestListForChanges builds the ordered list of item indices to request from each
 * item's request counter, GetDataRequestSetupBytes encodes that list, and
 * LoadValuesFromDataPackage expects a reply with one 16-bit value per listed index in the same
 * order. LoadNameFromDataPackage applies user names, units, value converters and scales to items
 * by their custom name index. The remaining members look items up by index or name and build group
 * lists for pickers.
 */
using Android.App;
using System;
using System.Collections.Generic;
using System.Linq;
using static TalreRo.RealtimeDataHandler;
using static TalreRo.RealtimeDataItem;
using Newtonsoft.Json;
using System.Text;
using Dasho.Common.GroupList;
using static TalreRo.BTComHandlerTask;

namespace TalreRo
{
    public partial class RealtimeDataHandler
    {

        List<RealtimeDataItem> rtItems = new List<RealtimeDataItem>();
        /// <summary>
        /// Maps an item's Index to its position in rtItems; filled only by AddItem.
        /// </summary>
        Dictionary<int, int> _ECUIndexToIndex_Lookup = new Dictionary<int, int>();

        /// <summary>
        /// Keys are lowercased names, which makes the string indexer case-insensitive.
        /// </summary>
        Dictionary<string, int> _NameToIndex_Lookup = new Dictionary<string, int>();

        List<RTGroupItem> groupList = new List<RTGroupItem>();

        /// <summary>
        /// Timestamped values per item index. New values are only appended for indices that already
        /// have a key here; this method never adds keys.
        /// </summary>
        public Dictionary<int, List<(DateTime TimeStamp, double Value)>> bufferList = new Dictionary<int, List<(DateTime TimeStamp, double Value)>>();

        /// <summary>
        /// The order matters: it fixes the byte layout of both the request setup and the value
        /// reply.
        /// </summary>
        List<int> currentActiveRtDataItems = new List<int>();
        List<int> previus = new List<int>();

        /// <summary>
        /// Divides by 1024 twice, e.g. 1048576 bytes gives 1.
        /// </summary>
        static double ConvertBytesToMegabytes(long bytes)
        {
            return (bytes / 1024f) / 1024f;
        }

        /// <summary>
        /// A duplicate Index, or a name equal ignoring case, makes Dictionary.Add throw.
        /// </summary>
        void AddItem(RealtimeDataItem newItem)
        {
            rtItems.Add(newItem);
            _ECUIndexToIndex_Lookup.Add(newItem.Index, rtItems.Count - 1);
            _NameToIndex_Lookup.Add(newItem.Name.ToLowerInvariant(), rtItems.Count - 1);
        }

        /// <summary>
        /// Returns the field itself. CheckDataRequestListForChanges replaces the list rather than
        /// changing it, so a list fetched earlier keeps the old indices.
        /// </summary>
        public List<int> GetActive()
        {
            return currentActiveRtDataItems;
        }
        /// <summary>
        /// Each call takes every item whose RequstCounter is nonzero and counts it down by one. An
        /// item set to 3 is therefore requested in the next three calls and then dropped.
        /// </summary>
        public bool CheckDataRequestListForChanges()
        {
            List<int> newRtRequestItems = new List<int>();
            bool differenceFound = false;

            Console.WriteLine();
            foreach (RealtimeDataItem rt in rtItems)
            {
                if (rt.RequstCounter != 0)
                {
                    newRtRequestItems.Add(rt.Index);
                    rt.RequstCounter--;
                }
            }   
            // When nothing is requested, or switch states have not been received yet, the request
            // becomes the single index 487.
            if (newRtRequestItems.Count == 0 || !SwitchHandler.switchStatesRecieved)
            {
                newRtRequestItems.Clear();
                newRtRequestItems.Add(487);
                Console.WriteLine("battery");

            }
            // The comparison depends on order, so the same indices in a new order count as a
            // change, because the reply layout changes with it.
            if (newRtRequestItems.Count != currentActiveRtDataItems.Count)
                differenceFound = true;
            else
                for (int i = 0; i < newRtRequestItems.Count; i++)
                    if (newRtRequestItems[i] != currentActiveRtDataItems[i])
                    {
                        differenceFound = true;
                        break;
                    }
            // Returns true only when the list changed, so the caller knows a new setup must be
            // sent.
            if (differenceFound)
            {
                currentActiveRtDataItems = newRtRequestItems;
                Activity1.act.AddLog($"Active RealTime data values:  {currentActiveRtDataItems.Count}");

                return true;
            }
            return false;
        }

        public void LoadValuesFromDataPackage(byte[] inputData, Guid id)
        {
            // The reply must have exactly two bytes per active index. Otherwise it is dropped, and
            // the mismatch is printed only once until a matching package resets isDiff.
            if (currentActiveRtDataItems.Count * 2 != inputData.Length)
            {
                if (!isDiff)
                {
                    Console.WriteLine($"Requested length = {currentActiveRtDataItems.Count * 2}, actual length = {inputData.Length} ");
                    isDiff = true;
                }
                return;
            }
            isDiff = false;
            List<RealtimeDataItem> onECUDataRecMsg = new List<RealtimeDataItem>();
                for (int i = 0; i < currentActiveRtDataItems.Count; i++)
                {
                    // Value i is read from bytes 2i and 2i+1 as a signed Int16. With active [10,
                    // 20], bytes 0–1 go to item 10 and bytes 2–3 to item 20.
                    this[currentActiveRtDataItems[i]].SetValueFromData(BitConverter.ToInt16(inputData, i * 2), id);
                    onECUDataRecMsg.Add(this[currentActiveRtDataItems[i]]);
                    if (this[currentActiveRtDataItems[i]].displayedMissed > 0 && this[currentActiveRtDataItems[i]].displayedMissed != this[currentActiveRtDataItems[i]].previusdisplayedMissed
                        && !this[currentActiveRtDataItems[i]].AndroidValue)
                    {
                        this[currentActiveRtDataItems[i]].previusdisplayedMissed = this[currentActiveRtDataItems[i]].displayedMissed;
                    }
                    if (collectBuffer)
                    {
                        DateTime date = DateTime.Now;
                        if (bufferList.ContainsKey(currentActiveRtDataItems[i]))
                        {
                            bufferList[currentActiveRtDataItems[i]].Add((date, this[currentActiveRtDataItems[i]].Value));

                            // Dropping the oldest entry keeps each buffer at no more than 2000
                            // values.
                            if (bufferList[currentActiveRtDataItems[i]].Count > 2000)
                            {
                                bufferList[currentActiveRtDataItems[i]].RemoveAt(0);

                            }
                        }
                    }

                }
                // Subscribers get the items in request order, only after every value in the
                // package has been set.
                OnECUDataRecieved?.Invoke(onECUDataRecMsg);
            
            previus = currentActiveRtDataItems;
        }
        public void LoadNameFromDataPackage(byte[] inputData)
        {
            // Takes packages of 37, 38 or 39 bytes: an index byte, a 25-byte name, an 11-byte
            // unit, then an optional converter type (byte 37) and an optional scale code (byte
            // 38).
            if (inputData.Length == (25 + 11 + 1) || inputData.Length == (25 + 11 + 2) || inputData.Length == (25 + 11 + 3))
            {
                // Only the low 8 bits of the first four bytes, read as a UInt32, are kept.
                int chIndex = ((int)BitConverter.ToUInt32(inputData, 0)) & 0xff;
                string chName = Encoding.ASCII.GetString(inputData, 1, 25).Replace("\0", "");
                string chUnit = Encoding.ASCII.GetString(inputData, 26, 11).Replace("\0", "");

                int chValueCalcType = 0;
                int chScale = 0;
                if (inputData.Length >= (25 + 11 + 2))
                    chValueCalcType = inputData[37];
                if (inputData.Length >= (25 + 11 + 3))
                    chScale = inputData[38];

                // Every item with a matching CustomNameIndex is updated, not only the first one.
                foreach (var item in rtItems)
                {
                    if (item.CustomNameIndex == chIndex)
                    {
                        item.UserName = chName;
                        item.UserUnit = chUnit;
                       

                        if (inputData.Length >= (25 + 11 + 2))
                        {
                            item.ValueConverter = FenleLin.Helpers.ValueConverters.CreateValueConverter(chValueCalcType);
                        }

                        if (inputData.Length >= (25 + 11 + 3))
                        {
                            // Scale codes map to factors, e.g. 102 gives 0.01. An unknown code
                            // falls back to 0.1, the same as 100.
                            switch (chScale)
                            {
                                case 100: item.Scale = 0.1; break;
                                case 101: item.Scale = 1; break;
                                case 102: item.Scale = 0.01; break;
                                case 103: item.Scale = 0.001; break;
                                case 104: item.Scale = 10; break;
                                default: item.Scale = 0.1; break;
                            }
                        }

                        Console.WriteLine("\nchIndex: " + chIndex + ", index: " + item.Index + ", name: " + item.UserName + ", unit: " + item.UserUnit + ", Value: " + item.ValueConverter);
                    }
                }
            }
        }

        /// <summary>
        /// Each active index becomes two UInt16 bytes in list order, e.g. [10, 20] gives four
        /// bytes.
        /// </summary>
        public byte[] GetDataRequestSetupBytes()
        {
            byte[] outBytes = new byte[currentActiveRtDataItems.Count * 2];
            for (int i = 0; i < currentActiveRtDataItems.Count; i++)
                BitConverter.GetBytes((UInt16)currentActiveRtDataItems[i]).CopyTo(outBytes, i * 2);

            return outBytes;
        }

        /// <summary>
        /// Scans rtItems by Index, the first match wins, and returns null when no item has that
        /// index.
        /// </summary>
        public RealtimeDataItem this[int index]
        {
            get
            {
                for (int i = 0; i < rtItems.Count; i++)
                    if (rtItems[i].Index == index)
                        return rtItems[i];

                return null;
            }
        }

        /// <summary>
        /// Lowercasing the name matches the lookup keys. Returns null for an unknown name.
        /// </summary>
        public RealtimeDataItem this[string parameterName]
        {
            get
            {
                parameterName = parameterName.ToLowerInvariant();
                if (_NameToIndex_Lookup.ContainsKey(parameterName))
                    return rtItems[_NameToIndex_Lookup[parameterName]];
                else
                    return null;
            }
        }

        public class RTGroupItem
        {
            public string GroupName { get; set; }

            public int GroupID { get; set; }

            public GroupClassEnum GroupClass { get; set; }

            public enum GroupClassEnum
            {
                Default,
                Advanced,
                Any,
            }
        }

        public class RTNameIndexPair : ItemsGroupItem
        {
            public RTNameIndexPair(string _Name, int _Index)
              : base(_Name, _Index) { }
        }

        public List<RTNameIndexPair> GetRTNameIndexPairList(RTGroupItem.GroupClassEnum type)
        {
            List<RTNameIndexPair> rtNameIndexPairList = new List<RTNameIndexPair>();

            foreach (var rtItem in rtItems)
            {
                // An item whose group is not in groupList gets the fallback group, whose
                // GroupClass is the enum default, Default. It is therefore listed under Default
                // and Any, with an empty group name in the label "GroupName - Name".
                if (type == RTGroupItem.GroupClassEnum.Any || type == GetRtGroupForGroupID(rtItem.Group).GroupClass)
                {
                    string newListItemText = GetGroupName(rtItem.Group) + " - " + rtItem.Name;
                    rtNameIndexPairList.Add(new RTNameIndexPair(newListItemText, rtItem.Index));
                }
            }

            return rtNameIndexPairList;
        }

        public List<ItemsGroup> GetRTGroupWithChildsList(RTGroupItem.GroupClassEnum type = RTGroupItem.GroupClassEnum.Any)
        {
            // Parents come from groupList, filtered by class unless Any is asked for. Items whose
            // Group matches no listed group ID appear under no parent.
            var lstParent = groupList.Where(q => type == RTGroupItem.GroupClassEnum.Any || q.GroupClass == type).Select(q => new ItemsGroup { HeaderText = q.GroupName, ID = q.GroupID, Advanced = q.GroupClass == RTGroupItem.GroupClassEnum.Advanced }).ToList();
            foreach (var item in lstParent)
            {
                item.LstSecondLevel = rtItems.Where(q => q.Group == item.ID).Select(q => new RTNameIndexPair(q.Name, q.Index)).Cast<ItemsGroupItem>().ToList();
            }
            return lstParent;
        }

        public string GetGroupName(int grpID)
        {
            foreach (var grpItem in groupList)
            {
                if (grpItem.GroupID == grpID)
                    return grpItem.GroupName;
            }

            return "";
        }

        public RTGroupItem GetRtGroupForGroupID(int grpID)
        {
            foreach (var grpItem in groupList)
            {
                if (grpItem.GroupID == grpID)
                    return grpItem;
            }

            // Returns an empty group rather than null, so callers can read GroupClass directly.
            // Its GroupID is 0 and its class is Default.
            return new RTGroupItem() { };
        }

        internal void CollectBuffer()
        {
            // While set, LoadValuesFromDataPackage appends each received value to its bufferList
            // entry.
            collectBuffer = true;
        }
        internal void StopCollectBuffer()
        {
            collectBuffer = false;
        }
        internal void ResetActive()
        {
            // Clears only the items' IsActive flags. The active request list is left unchanged.
            rtItems.ForEach(x => x.IsActive = false);
        }
    }
}
