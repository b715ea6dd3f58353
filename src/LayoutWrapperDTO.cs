/*
 * Gathers one layout's settings into a single record for export. Connection, shift and warning
 * lights, unit choices, sensor sweep and rotation come from one preferences store, and voice,
 * ghost, needle and logger settings come from a second, app-wide store. The layout's
 * GUIItemLayoutDTO entries and voice commands are copied in alongside. The empty constructor is
 * used by Json.NET when reading the record back, and ToRawContentsDictionary turns a chosen subset
 * into string pairs.
 */
using Android.Content;
using TalreRo.VoiceCommands.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

class LayoutWrapperDTO
{
    public string LayoutName;
    public string LastMAC;

    public bool AutoConnect;
    public bool EnableShiftLight;
    public int ShiftLightBeforeRPMlimit;
    public bool WarningLightEnable;

    /// <summary>
    /// Each unit flag is true for the non-metric choice, read from preference keys such as
    /// "SpeedImperial"; SpeedKnopUnit and PressureBarUnit hold the knot and bar choices.
    /// </summary>
    public bool FuelConsumptionUnit;
    public bool DistanceUnit;
    public bool VolumeUnit;
    public bool SpeedUnit;
    public bool SpeedKnopUnit;
    public bool PressureUnit;
    public bool PressureBarUnit;
    public bool TemperatureUnit;
    public bool TimeUnit;
    public bool EnableVoiceCommands;
    public bool DisableVoiceIfWatchConnected;

    public string ActivationHotword;

    public int GhostLifeTime;
    public int GhostColor;
    public int RotationConfig;
    public string DashColorSettings;
    public string NeedleType;

    public string LoggerRealtimeDataIndexs;
    public string LoggerLandscapeSettings;
    public string LoggerPortraitSettings;

    public int LoggerDatapointSize;

    public bool OnConnectSweep;


    public List<GUIItemLayoutDTO> GUIItems { get; set;}
    public List<Command> VoiceCommands { get; set; }

    /// <summary>
    /// layoutName is stored as given, sharedPreferences supplies per-layout keys and
    /// appContextPreferences supplies app-wide keys; a null appContextPreferences throws when the
    /// first app-wide key is read.
    /// </summary>
    public LayoutWrapperDTO(string layoutName,ISharedPreferences sharedPreferences, ISharedPreferences appContextPreferences, List<GUIItemLayoutDTO> guiItems, List<Command> voiceCommands)
    {
        if (sharedPreferences == null)
        {
            throw new ArgumentNullException("sharePreferences must be provided");
        }

        this.LayoutName                     = layoutName;
        // New lists are made and filled from the arguments, so adding to or removing from the
        // caller's lists later does not change this record, though the items themselves are
        // shared.
        this.GUIItems                       = new List<GUIItemLayoutDTO>();
        this.VoiceCommands                  = new List<Command>();
        // Missing keys fall back to empty strings, false or 0, so a store with no saved values
        // still yields a record of defaults rather than failing.
        this.LastMAC                        = sharedPreferences.GetString("LastMAC", "");
        this.AutoConnect                    = sharedPreferences.GetBoolean("AutoConnect", false);
        this.EnableShiftLight               = sharedPreferences.GetBoolean("enableShiftLight", false);
        this.ShiftLightBeforeRPMlimit       = sharedPreferences.GetInt("shiftLightBeforeRPMlimit", 0);
        this.WarningLightEnable             = sharedPreferences.GetBoolean("warningLightEnable", false);
        this.FuelConsumptionUnit            = sharedPreferences.GetBoolean("FuelConsumptionImperial", false);
        this.DistanceUnit                   = sharedPreferences.GetBoolean("DistanceImperial", false);
        this.VolumeUnit                     = sharedPreferences.GetBoolean("VolumeImperial", false);
        this.SpeedUnit                      = sharedPreferences.GetBoolean("SpeedImperial", false);
        this.SpeedKnopUnit                  = sharedPreferences.GetBoolean("SpeedKnop", false);
        this.PressureUnit                   = sharedPreferences.GetBoolean("PressureImperial", false);
        this.PressureBarUnit                = sharedPreferences.GetBoolean("PressureBar", false);
        this.TemperatureUnit                = sharedPreferences.GetBoolean("TemperatureImperial", false);
        this.TimeUnit                       = sharedPreferences.GetBoolean("TimeImperial", false);

        this.OnConnectSweep                  = sharedPreferences.GetBoolean("OnConnectSweep", false);

        this.EnableVoiceCommands            = appContextPreferences.GetBoolean("enable_voice_commands", false);
        // Unlike the other flags, this one defaults to true when the key is missing.
        this.DisableVoiceIfWatchConnected   = appContextPreferences.GetBoolean("disable_voice_commands_if_watch_connected", true);
        this.ActivationHotword              = appContextPreferences.GetString("hotword", "");
        this.GhostLifeTime                  = appContextPreferences.GetInt("ghost_life_time", 3);
        // With no saved value, the colour is kept as Android's packed int form of Color.Red.
        this.GhostColor                     = appContextPreferences.GetInt("ghost_color", (int)Android.Graphics.Color.Red);
        this.RotationConfig                 = sharedPreferences.GetInt("rotation_config", 0);
        // The needle default is the name of NeedleType.Default, so the stored value is an enum
        // name string.
        this.NeedleType                     = appContextPreferences.GetString("needleType", TalreRo.NeedleType.Default.ToString());
        this.LoggerLandscapeSettings        = appContextPreferences.GetString("LoggerLandscapeSettings", "");
        this.LoggerPortraitSettings         = appContextPreferences.GetString("LoggerPortraitSettings", "");
        this.LoggerRealtimeDataIndexs       = appContextPreferences.GetString("LoggerRealtimeDataIndexs", "");

        // A null guiItems or voiceCommands throws here, after all preferences have already been
        // read.
        guiItems.ForEach(g => { GUIItems.Add(g); });
        voiceCommands.ForEach(v => { VoiceCommands.Add(v); });
    }

    /// <summary>
    /// Leaves every field at its default so Json.NET can fill them from the JSON.
    /// </summary>
    [JsonConstructor]
    public LayoutWrapperDTO()
    {

    }

    public Dictionary<string, string> ToRawContentsDictionary()
    {
        // Only these eleven entries are included; bool and int fields become strings through
        // ToString, so true turns into "True" and a GhostLifeTime of 3 into "3".
        return new Dictionary<string, string>() {
            { "Layout Name" ,                   LayoutName },
            { "AutoConnect",                    AutoConnect.ToString() },
            { "EnableShiftLight",               EnableShiftLight.ToString() },
            { "ShiftLightBeforeRPMlimit",       ShiftLightBeforeRPMlimit.ToString() },
            { "WarningLightEnable",             WarningLightEnable.ToString() },
            { "EnableVoiceCommands",            EnableVoiceCommands.ToString() },
            { "DisableVoiceIfWatchConnected",   DisableVoiceIfWatchConnected.ToString() },
            { "ActivationHotword",              ActivationHotword },
            { "GhostLifeTime",                  GhostLifeTime.ToString() } ,
            { "GhostColor",                     GhostColor.ToString() },
            { "RotationConfig",                 RotationConfig.ToString() }
        };
    }
}
