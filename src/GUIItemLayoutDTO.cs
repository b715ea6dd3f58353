/*
 * Captures one saved dashboard layout as raw strings read from a preferences store, one string per
 * kind of on-screen item, and turns them back into a key/value map for export. The preferences
 * constructor copies each entry under its stored key, while the empty constructor lets Json.NET
 * rebuild the object field by field.
 */
using Android.Content;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

public class GUIItemLayoutDTO
{
	public string LayoutName;
	public string ItemSingle;
	public string ItemSwitch;
	public string ItemGauge;
	public string ItemLinearGauge;
	public string ItemClock;
	public string WarningLight;
	public string ShiftLightRow;
	public string ItemIcon;
	public string ItemValueMapper;

	public GUIItemLayoutDTO(ISharedPreferences sharedPreferences, string preferenceName)
	{
		if (sharedPreferences == null && preferenceName == null)
		{
			throw new ArgumentNullException("sharePreferences and preferenceName must be provided");
		}

		this.LayoutName     = preferenceName;
		// Each item kind defaults to "[]" when its key is absent, so a layout with no items of
		// that kind still holds an empty list string.
		this.ItemSingle     = sharedPreferences.GetString("GUIItemSingleValue", "[]");
		this.ItemSwitch     = sharedPreferences.GetString("GUIItemSwitch", "[]");
		this.ItemGauge      = sharedPreferences.GetString("GUIItemGauge", "[]");
		this.ItemLinearGauge= sharedPreferences.GetString("GUIItemLinearGauge", "[]");
		this.ItemClock      = sharedPreferences.GetString("GUIItemClock", "[]");
		this.WarningLight   = sharedPreferences.GetString("GUIItemWarningLight", "[]");
		this.ShiftLightRow  = sharedPreferences.GetString("GUIItemShiftlightrow", "[]");
		this.ItemIcon       = sharedPreferences.GetString("GUIItemIcon", "[]");
		this.ItemValueMapper= sharedPreferences.GetString("GUIItemValueMapper", "[]");
	}

	[JsonConstructor]
	public GUIItemLayoutDTO()
	{

	}

	public Dictionary<string, string> ToRawContentsDictionary()
	{
		// The keys match the preference keys read in the constructor, plus "Layout Name" for the
		// layout, so the map can be written back under the same names.
		return new Dictionary<string, string>() {
			{ "Layout Name" ,       LayoutName },
			{ "GUIItemSingleValue", ItemSingle },
			{ "GUIItemSwitch",      ItemSwitch },
			{ "GUIItemGauge",       ItemGauge },
			{ "GUIItemLinearGauge", ItemLinearGauge },
			{ "GUIItemClock",       ItemClock },
			{ "GUIItemWarningLight",WarningLight },
			{ "GUIItemShiftlightrow",ShiftLightRow },
			{ "GUIItemIcon",        ItemIcon },
			{ "GUIItemValueMapper", ItemValueMapper }
		};
	}
}
