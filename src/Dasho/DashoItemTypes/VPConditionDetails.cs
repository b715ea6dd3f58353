/*
 * Compares one live vehicle parameter with a fixed integer and raises ConditionResultUpdated when
 * the outcome changes. InitListener hooks the listener into the data thread and Clean unhooks it;
 * setting VPIndex retargets the listener and evaluates at once from rtDataHandler. ToString and
 * SetValue store the settings as one string joined by "**".
 */
using System;
using System.Linq;
using Dasho.Common;
using TalreRo;

namespace Dasho.DashoItemTypes
{
	class VPConditionDetails
	{
        public DashoVParamListener Listener { get; set; } = new DashoVParamListener();
        public int Relation { get; set; }
        public int Value { get; set; }
        /// <summary>
        /// -1 means no parameter, and is the starting value.
        /// </summary>
        int vpIndex = -1;
        public int VPIndex
        {
            get { return vpIndex; }
            set
            {
                vpIndex = value;
                listenerIndexUpdated();
            }
        }
        /// <summary>
        /// For -1 the result becomes false and the event fires even when it was already false; for
        /// any other index the condition is evaluated straight away with the current value.
        /// </summary>
        private void listenerIndexUpdated()
        {
            Listener.Index = vpIndex;
            if (vpIndex == -1)
            {
                ConditionResult = false;
                ConditionResultUpdated?.Invoke(ConditionResult);
                return;
            }

            onVehicleParameterECUValueChanged(Activity1.act.rtDataHandler[Listener.Index].Value);
        }
        public event Action<bool> ConditionResultUpdated;
        public bool ConditionResult { get; set; }

        public void InitListener()
        {
            Listener.OnValueChange += onVehicleParameterECUValueChanged;
            DashoActivity.act.thread.AddListener(Listener);
        }
        void onVehicleParameterECUValueChanged(double val)
        {
            bool oldResult = ConditionResult;

            // 0 is ==, 1 !=, 2 >, 3 <, 4 >=, 5 <=; any other Relation leaves the result unchanged.
            // Example: Relation 2, Value 100 and val 120 give true.
            switch (Relation)
            {
                case 0:
                    ConditionResult = val == (double)Value;
                    break;
                case 1:
                    ConditionResult = val != (double)Value;
                    break;
                case 2:
                    ConditionResult = val > (double)Value;
                    break;
                case 3:
                    ConditionResult = val < (double)Value;
                    break;
                case 4:
                    ConditionResult = val >= (double)Value;
                    break;
                case 5:
                    ConditionResult = val <= (double)Value;
                    break;
            }

            // The event fires only when the outcome flips.
            if(oldResult != ConditionResult)
                ConditionResultUpdated?.Invoke(ConditionResult);
        }

        public void Clean()
        {
            Listener.OnValueChange -= onVehicleParameterECUValueChanged;
            DashoActivity.act.thread.RemoveListener(Listener);
        }

        public void Clone(VPConditionDetails vPCondition)
        {
            if (vPCondition == null) return;

            Relation = vPCondition.Relation;
            Value = vPCondition.Value;
            VPIndex = vPCondition.VPIndex;
        }

        /// <summary>
        /// Reads the ToString form, so "3**2**100" gives VPIndex 3, Relation 2 and Value 100; input
        /// without exactly three parts is ignored, and a non-numeric part makes int.Parse throw.
        /// </summary>
        public void SetValue(string val)
        {
            var values = val.Split("**");
            if(values.Count() == 3)
            {
                // Relation and value first: setting the index evaluates the condition, as in Clone.
                Relation = int.Parse(values[1]);
                Value = int.Parse(values[2]);
                VPIndex = int.Parse(values[0]);
            }
        }

        public override string ToString()
        {
            return VPIndex.ToString() + "**" + Relation.ToString() + "**" + Value.ToString();
        }
    }
}
