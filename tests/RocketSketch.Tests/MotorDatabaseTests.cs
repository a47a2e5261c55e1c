/*
 * Tests that MotorDatabase reads motor files in three formats (JSON, RASP .eng and RockSim .rse)
 * from a folder, skips files it cannot read, fails on a missing folder, and that Motor survives a
 * save and load. xUnit builds a new instance for each test, so each test gets its own temporary
 * folder, created by the constructor and removed by Dispose. LoadMotors writes the given files
 * into that folder, loads it and flattens every provider's motors into one array in provider
 * order.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Newtonsoft.Json.Linq;
using RocketSketch.Data;
using Xunit;

namespace RocketSketch.Tests
{
    public class MotorDatabaseTests : IDisposable
    {
        /// <summary>
        /// A random name under the temp path keeps tests from seeing each other's files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public MotorDatabaseTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // The recursive delete also removes the files that LoadMotors wrote.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Loads the folder as MotorsDatabaseViewModel does and lists the motors of every provider.
        /// </summary>
        private Motor[] LoadMotors(params string[] nameAndText)
        {
            // Arguments come in pairs: a file name, then that file's text.
            for (int i = 0; i < nameAndText.Length; i += 2)
                File.WriteAllText(Path.Combine(folder, nameAndText[i]), nameAndText[i + 1]);

            var database = new MotorDatabase();
            // Load must return true even when some files in the folder are unreadable, as
            // UnreadableFilesAreSkipped relies on.
            Assert.True(database.Load(folder));
            return database.Providers.SelectMany(p => p.Motors).ToArray();
        }

        [Fact]
        public void JsonFileGivesItsMotors()
        {
            var motors = LoadMotors("motors.json", @"[
                { ""name"": ""C6"", ""producer"": ""Estes"", ""weight_common"": 0.0241, ""weight_propellant"": 0.0108,
                  ""diameter"": 18, ""length"": 70, ""curve"": [[0.1, 14.1], [1.8, 0]], ""delays"": [3, 5] },
                { ""name"": ""A8"", ""producer"": ""Estes"", ""weight_common"": 0.0163, ""weight_propellant"": 0.0031,
                  ""diameter"": 18, ""length"": 70, ""curve"": [[0.3, 10]], ""delays"": [] } ]");

            Assert.Equal(new[] { "C6", "A8" }, motors.Select(m => m.Name));
            // BodyWeight is the total weight minus the propellant: 0.0241 - 0.0108 = 0.0133. Six
            // decimal places absorb floating-point error.
            Assert.Equal(0.0133, motors[0].BodyWeight, 6);
            Assert.Equal(0.0108, motors[0].PropellantWeight, 6);
            Assert.Equal(new[] { new Point(0.1, 14.1), new Point(1.8, 0) }, motors[0].ThrustCurve);
            Assert.Equal(new[] { 3.0, 5.0 }, motors[0].Delays);
            // An empty delays array loads as null, not as an empty array.
            Assert.Null(motors[1].Delays);
            // Each provider is named after the file it was read from.
            Assert.Equal("motors.json", motors[0].Provider.Name);
        }

        [Fact]
        public void RaspFileGivesEachMotorWithItsPositiveDelays()
        {
            // A RASP header holds the name, diameter, length, dash-separated delays ending in a
            // letter, propellant weight, total weight and producer. Lines starting with a
            // semicolon are comments.
            var motors = LoadMotors("motors.eng", @"; two motors
C6 18 70 3-5-P 0.0108 0.0241 Estes
0.1 14.1
1.8 0
;
D12 24 70 0-P 0.0211 0.0424 Estes
0.2 29.7
1.6 0
");

            Assert.Equal(new[] { "C6", "D12" }, motors.Select(m => m.Name));
            Assert.Equal("Estes", motors[1].Producer);
            Assert.Equal(24, motors[1].Diameter);
            Assert.Equal(0.0133, motors[0].BodyWeight, 6);
            Assert.Equal(0.0211, motors[1].PropellantWeight, 6);
            Assert.Equal(new[] { new Point(0.2, 29.7), new Point(1.6, 0) }, motors[1].ThrustCurve);
            Assert.Equal(new[] { 3.0, 5.0 }, motors[0].Delays);
            // The only delay in "0-P" is zero, which is dropped, so no delays remain and Delays is
            // null.
            Assert.Null(motors[1].Delays);
        }

        [Fact]
        public void RockSimFileGivesWeightsInKilograms()
        {
            // RockSim weights are in grams: (24.1 - 10.8) g = 13.3 g, which becomes 0.0133 kg.
            var motors = LoadMotors("motors.rse", @"<engine-database><engine-list>
                <engine code=""C6"" mfg=""Estes"" delays=""3,5"" dia=""18"" len=""70"" initWt=""24.1"" propWt=""10.8"">
                  <data><eng-data t=""0.1"" f=""14.1"" /><eng-data t=""1.8"" f=""0"" /></data></engine>
                <engine code=""A8"" mfg=""Estes"" delays=""0"" dia=""18"" len=""70"" initWt=""16.3"" propWt=""3.1"">
                  <data><eng-data t=""0.3"" f=""10"" /></data></engine>
                </engine-list></engine-database>");

            Assert.Equal(new[] { "C6", "A8" }, motors.Select(m => m.Name));
            Assert.Equal(0.0133, motors[0].BodyWeight, 6);
            Assert.Equal(0.0031, motors[1].PropellantWeight, 6);
            Assert.Equal(new[] { new Point(0.1, 14.1), new Point(1.8, 0) }, motors[0].ThrustCurve);
            Assert.Equal(new[] { 3.0, 5.0 }, motors[0].Delays);
            // A delays value of "0" again leaves Delays null.
            Assert.Null(motors[1].Delays);
        }

        [Fact]
        public void UnreadableFilesAreSkipped()
        {
            // The bad files are a line that is no header, truncated XML, JSON with no curve, and
            // an engine with no data element. Only good.eng yields a motor.
            var motors = LoadMotors(
                "broken.eng", "this is no motor file",
                "broken.rse", "<engine-database><engine-list>",
                "nocurve.json", @"[{ ""name"": ""C6"", ""producer"": ""Estes"", ""weight_common"": 0.0241,
                    ""weight_propellant"": 0.0108, ""diameter"": 18, ""length"": 70 }]",
                "nodata.rse", @"<engine-database><engine-list><engine code=""C6"" mfg=""Estes"" delays=""3""
                    dia=""18"" len=""70"" initWt=""24.1"" propWt=""10.8"" /></engine-list></engine-database>",
                "good.eng", "A8 18 70 3 0.0031 0.0163 Estes\n0.3 10\n");

            Assert.Equal("A8", motors.Single().Name);
        }

        [Fact]
        public void ShippedMotorFilesAreRead()
        {
            var database = new MotorDatabase();

            // Reads the Data folder that is copied beside the test assembly.
            Assert.True(database.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data")));
            Assert.Equal(new[] { "motors.eng", "motors.json", "motors.rse" }, database.Providers.Select(p => p.Name).OrderBy(n => n));
            foreach (MotorProvider provider in database.Providers)
            {
                Assert.True(provider.Motors.Length >= 2);
                // NumDelays > 0 requires every shipped motor to list at least one delay.
                Assert.All(provider.Motors, m => Assert.True(m.Impulse > 0 && m.NumDelays > 0 && m.PropellantWeight > 0 && m.BodyWeight > 0));
            }
        }

        [Fact]
        public void MissingFolderFailsToLoad()
        {
            var database = new MotorDatabase();

            Assert.False(database.Load(Path.Combine(folder, "missing")));
            // A failed load leaves Providers empty rather than null.
            Assert.Empty(database.Providers);
        }

        [Fact]
        public void SavedMotorLoadsTheSame()
        {
            var motor = new Motor
            {
                Name = "C6", Producer = "Estes", BodyWeight = 0.0133, PropellantWeight = 0.0108,
                Diameter = 18, Length = 70, Delays = new[] { 3.0, 5.0 },
                ThrustCurve = new[] { new Point(0.1, 14.1), new Point(1.8, 0) }
            };

            // Going through the saved text, rather than passing the JObject itself, checks what a
            // file would really contain.
            Motor loaded = Motor.Load(JObject.Parse(motor.Save().ToString()));

            // Comparing the saved text covers every field that Save writes.
            Assert.Equal(motor.Save().ToString(), loaded.Save().ToString());
            Assert.Equal(motor.ThrustCurve, loaded.ThrustCurve);
        }
    }
}
