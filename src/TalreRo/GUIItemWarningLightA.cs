/*
 * Holds the settings of one warning-light item as plain auto-properties with no logic or
 * validation: three numbered sets of item index, relation, value and low-state-colour flag, plus a
 * relation code, three state colours, on and off delays, warning and low-state texts, a flash
 * option, shading, border radius and its grid position and size.
 */
namespace TalreRo
{
    public class GUIItemWarningLightA
    {
        /// <summary>
        /// Each numbered set (1, 2 and 3) repeats the same four properties; nothing in this class
        /// links the sets or checks their values.
        /// </summary>
        public int ItemIndex1 { get; set; }
        public int Relation1 { get; set; }
        public float Value1 { get; set; }
        public bool UseLowStateColor1 { get; set; }
        public int ItemIndex2 { get; set; }
        public int Relation2 { get; set; }
        public float Value2 { get; set; }
        public bool UseLowStateColor2 { get; set; }
        public int ItemIndex3 { get; set; }
        public int Relation3 { get; set; }
        public float Value3 { get; set; }
        public bool UseLowStateColor3 { get; set; }
        public int ABCRelation { get; set; }
        public int LowStateColor { get; set; }
        public int NormalStateColor { get; set; }
        public int WarningStateColor { get; set; }
        public int TurnOnDelay { get; set; }
        public int TurnOffDelay { get; set; }
        public string WarningText { get; set; }
        public string LowStateText { get; set; }
        public int SelectedFlashOption { get; set; }
        public bool Shade { get; set; }
        public int ItemIndex { get; set; }
        public float BorderRadius { get; set; }
        public GridPos GridPos { get; set; }
        public GridSize GridSize { get; set; }
    }
}
