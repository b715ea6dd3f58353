/*
 * Checks settings export and import, the save-file picker, the Dictionary Append extension, the
 * unit converters and table interpolation. The UI tests open settings through OpenSettings and
 * pick files through Pick, and the picker answer is read from what the phone prints. The converter
 * tests switch on static bool fields of Units by reflection. Dispose turns every such field off
 * again, closes the device and deletes the folder, so no flag carries into the next test. This
 * reset relies on tests never running in parallel, which the assembly attribute in TestDevice.cs
 * disables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FenleLin.Helpers;
using MDash.Device;
using TalreRo;
using TalreRo.Helpers;
using Xunit;

namespace FenleLin.MDash.Tests
{
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, made unique by a Guid; Dispose deletes it
        /// recursively.
        /// </summary>
        readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "mdash-settings-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// With freshInstall false the previous data folder is reused, so settings saved earlier
        /// are loaded again.
        /// </summary>
        static Phone OpenSettings(bool freshInstall = true)
        {
            var (phone, _) = TestDevice.Launch(freshInstall);
            phone.Run("long 100 100");
            phone.Run("tap 1095 40");
            return phone;
        }

        /// <summary>
        /// Returns the picker output together with what is printed during a 300 ms wait, so
        /// messages shown after the file is handled, such as the import result, are caught.
        /// </summary>
        static string Pick(Phone phone, string button, string file)
        {
            phone.Run("click " + button);
            string printed = phone.Run("pick " + file);
            return printed + phone.Run("wait 300");
        }

        public void Dispose()
        {
            TestDevice.Close();
            // Only public fields are listed, and only the bool ones are reset, which covers each
            // flag the converter theories switch on.
            foreach (var flag in typeof(Units).GetFields())
            {
                if (flag.FieldType == typeof(bool))
                {
                    flag.SetValue(null, false);
                }
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ExportThenImport_RestoresLayoutsAndSettingsAfterChanges()
        {
            var phone = OpenSettings();
            var grid = Activity1.act.mainView.gridCtrlr;
            phone.Run("tap 470 40");
            phone.Run("long 300 300");
            phone.Run("click Clock");
            phone.Run("click Add item");
            // Index 1 must hold exactly the clock just added; the test deletes it later and
            // expects the import to bring it back.
            Assert.Single(grid.guiLayoutList[1]);
            phone.Run("tap 1095 40");
            phone.Run("select Unit for temperature 1");
            phone.Run("select Needle type 2");
            phone.Run("select Select preferred rotation 1");
            phone.Run("click Save");
            // After Save, entry 18 already shows °F, so the unit choice took effect before the
            // export.
            Assert.EndsWith("°F", Activity1.act.rtDataHandler[18].ToString());

            string file = Path.Combine(folder, "export.mecu");
            phone.Run("tap 1095 40");
            Pick(phone, "Export", file);
            // The export finishes on the UI queue, so the test waits until the file exists and is
            // not empty.
            Assert.True(TestDevice.WaitFor(() => File.Exists(file) && new FileInfo(file).Length > 0));

            phone.Run("select Unit for temperature 0");
            phone.Run("select Needle type 0");
            phone.Run("select Select preferred rotation 0");
            phone.Run("click Save");
            phone.Run("tap 470 40");
            phone.Run("long 300 325");
            phone.Run("click Delete");
            Assert.Empty(grid.guiLayoutList[1]);
            // Every change is undone before the import, so each check after it shows what the file
            // restored.
            Assert.False(Units.TemperatureImperial);

            phone.Run("tap 1095 40");
            Assert.Contains("File imported successfully", Pick(phone, "Import", file));
            Assert.True(Units.TemperatureImperial);
            Assert.Equal(6, grid.guiLayoutList.Count);
            Assert.IsType<GUIItemClock>(Assert.Single(grid.guiLayoutList[1]));

            // Relaunching on the same data folder checks that the imported settings were also
            // saved, not only applied in memory.
            phone = OpenSettings(freshInstall: false);
            string dump = phone.Run("dump");
            Assert.True(Units.TemperatureImperial);
            Assert.Contains("selected=2 \"Big\"", dump);
            Assert.Contains("selected=1 \"Landscape\"", dump);
            Assert.Single(Activity1.act.mainView.gridCtrlr.guiLayoutList[1]);
        }

        [Fact]
        public void Import_TakesNeverSavedLayoutsAndTheOldFormat_PromptsForOtherFiles()
        {
            var phone = OpenSettings();
            var grid = Activity1.act.mainView.gridCtrlr;

            // Layouts never saved are exported as "[]": they come back as the default layouts.
            string empty = Path.Combine(folder, "empty.mecu");
            Pick(phone, "Export", empty);
            Assert.Contains("\"[]\"", File.ReadAllText(empty));
            Assert.Contains("File imported successfully", Pick(phone, "Import", empty));
            Assert.Equal(6, grid.guiLayoutList.Count);
            Assert.NotEmpty(grid.guiLayoutList[0]);
            Assert.DoesNotContain("Import File Error", phone.Run("dump"));

            // Old format: 34 fields; rotation (field 28) belongs with the layout settings.
            var fields = new string[34];
            // Every field starts as an empty string. Only fields 0 to 6, 22 to 28 and 33 are
            // filled; the second split fills 22 to 28, so field 28 gets "1".
            Array.Fill(fields, "");
            "00:11:22:33:44:55 false true 300 true false".Split(' ').CopyTo(fields, 0);
            // Field 6 holds a layout with one item, so layout 0 has a single item after the
            // import.
            fields[6] = "{\"Shade\":false,\"ItemIndex\":17,\"GridPos\":{\"X\":0,\"Y\":0},\"GridSize\":{\"X\":4,\"Y\":2}}";
            "false true mdash 5 -16711936 [] 1".Split(' ').CopyTo(fields, 22);
            fields[33] = "false";
            string old = Path.Combine(folder, "old.mecu");
            File.WriteAllText(old, string.Join("::::<<<::::", fields));
            Assert.Contains("File imported successfully", Pick(phone, "Import", old));
            Assert.Single(grid.guiLayoutList[0]);
            // Rotation 1 comes from field 28, the last value of the second split.
            Assert.Equal(1, GlobalVars.RotationConfig);
            Assert.True(GlobalVars.shiftLightEnable);

            string other = Path.Combine(folder, "notes.txt");
            File.WriteAllText(other, "not a settings file");
            Pick(phone, "Import", other);
            // A file that is not in a settings format produces the error dialog rather than a
            // success message.
            Assert.Contains("Import File Error", phone.Run("dump"));
        }

        [Fact]
        public void SaveFile_HandsBackTheChosenLocation()
        {
            var (phone, _) = TestDevice.Launch();
            Android.Net.Uri chosen = null;
            // The handler is attached before SaveFile so that the picker result cannot arrive
            // unseen; data?.Data keeps it from throwing when no intent is returned.
            Activity1.act.OnActResult += (code, result, data) => chosen = data?.Data;
            Activity1.act.SaveFile("drive.log");
            phone.Run("pick " + Path.Combine(folder, "drive.log"));
            Assert.True(TestDevice.WaitFor(() => chosen != null, 1000));
            // The returned Uri ends in the picked file name.
            Assert.Equal("drive.log", chosen.LastPathSegment);
        }

        [Fact]
        public void Append_KeepsNullValues_UnlessAskedToExcludeThem()
        {
            var all = new Dictionary<string, string> { { "Error", "x" } };
            all.Append(new Dictionary<string, string> { { "Name", "a" }, { "Empty", null } });
            // The keys keep insertion order, and "Empty" is kept although its value is null.
            Assert.Equal(new[] { "Error", "Name", "Empty" }, all.Keys);

            var filled = new Dictionary<string, string> { { "Error", "x" } };
            // Passing true excludes entries whose value is null.
            filled.Append(new Dictionary<string, string> { { "Name", "a" }, { "Empty", null } }, true);
            Assert.Equal(new[] { "Error", "Name" }, filled.Keys);
        }

        /// <summary>
        /// In each row the ECU value shows unchanged while the flag is off and as the shown value
        /// when it is on; for example, 100 km/h shows as 62.1 mph. The row with fuel consumption 0
        /// checks that 0 stays 0 in MPG.
        /// </summary>
        [Theory]
        [InlineData("speed", "SpeedImperial", 100, 62.1, "km/h", "mph")]
        [InlineData("speed", "SpeedKnop", 100, 54.0, "km/h", "Knot")]
        [InlineData("kmhper1000rpm", "SpeedImperial", 30, 18.6, "km/h", "mph")]
        [InlineData("distanceKM", "DistanceImperial", 100, 62.1, "km", "mi")]
        [InlineData("distanceM", "DistanceImperial", 100, 328.1, "m", "ft")]
        [InlineData("pulseperKM", "SpeedImperial", 1000, 1609.3, "pulses/km", "pulses/mile")]
        [InlineData("volumeL", "VolumeImperial", 100, 26.4, "L", "gal")]
        [InlineData("fuelCons", "FuelConsumptionImperial", 10, 23.5, "L/100km", "MPG")]
        [InlineData("fuelCons", "FuelConsumptionImperial", 0, 0, "L/100km", "MPG")]
        [InlineData("abspressure", "PressureBar", 250, 1.5, "kPa", "Bar")]
        [InlineData("relpressure", "PressureBar", 150, 1.5, "kPa", "Bar")]
        public void UnitConverters_ShowEcuValuesInTheChosenUnit_AndTakeThemBack(string unitClass, string flag, double ecu, double shown, string metric, string other)
        {
            var converter = ValueConverters.CreateValueConverter(unitClass);
            Assert.Equal(ecu, converter.ECUValueToDisplayValue(ecu, 0.1));
            Assert.Equal(metric, converter.GetUnit());

            // The flag is set by name through reflection. Dispose turns it off again.
            typeof(Units).GetField(flag).SetValue(null, true);
            Assert.Equal(shown, converter.ECUValueToDisplayValue(ecu, 0.1));
            // Shown values carry one decimal, so converting back gives close to the ECU value but
            // not exactly it; for example, 62.1 mph gives about 99.94 km/h. The tolerance of 0.15
            // allows this.
            Assert.Equal(ecu, converter.DisplayValueToECUValue(shown, 0.1), 0.15);
            Assert.Equal(other, converter.GetUnit());
        }

        [Theory]
        [InlineData("abspressure", 250)]
        [InlineData("relpressure", 150)]
        public void UnitConverters_ShowAnExplicitBarUnitInBar_WithTheBarFlagOff(string unitClass, double ecu)
        {
            var converter = ValueConverters.CreateValueConverter(unitClass);
            // An explicit "Bar" argument selects bar even with PressureBar off, and absolute 250
            // and relative 150 both give 1.5.
            Assert.Equal(1.5, converter.ECUValueToDisplayValue(ecu, 0.1, "Bar"));
            Assert.Equal("Bar", converter.GetUnit("Bar"));
        }

        [Fact]
        public void InterpTable_KeepsFractionalStepsBetweenTablePoints()
        {
            // 5 lies halfway between the points 0 and 10, so the result is half of 0.5, which is
            // 0.25, a fraction kept to three decimals. The second line reverses both tables and
            // must give the same value.
            Assert.Equal(0.25, FenleLin.Misc.MiscStatic.interpTable_1Ds16(5, new double[] { 0, 10 }, new double[] { 0, 0.5 }), 3);
            Assert.Equal(0.25, FenleLin.Misc.MiscStatic.interpTable_1Ds16(5, new double[] { 10, 0 }, new double[] { 0.5, 0 }), 3);
        }
    }
}
