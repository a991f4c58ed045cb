/*
 * Tests the weight-scale manager with scales found by WeightScaleHelper and with two scale classes
 * defined here. TestScale raises readings on demand through OnDataReaded and records its disposal.
 * OtherTestScale differs only in its ComponentUniqueIUD, which gives the manager two scales to
 * switch between. The tests check discovery, delivery of a file-based reading to a registered
 * handler, moving handlers on a switch, and the exceptions for unknown scales and for duplicate or
 * absent handlers.
 */
using Cylalia.WeightScale;
using CylaLia.ProcessForce.WeightScaleBase;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class WeightScaleTests
    {
        [WeightScaleInfo(ComponentUniqueIUD = "Test")]
        public class TestScale : WeightScale
        {
            public bool Disposed;

            /// <summary>
            /// Lets a test push a reading through the base class's event, as a device would.
            /// </summary>
            public void Raise(decimal weight) => OnDataReaded(weight);

            public override CustomWeightScaleSettings GetDefaultSettings() => new CustomWeightScaleSettings();

            public override void ChangeSettings(CustomWeightScaleSettings settings) { }

            public override void Dispose() => Disposed = true;
        }

        [WeightScaleInfo(ComponentUniqueIUD = "Other")]
        public class OtherTestScale : TestScale
        {
        }

        /// <summary>
        /// Builds a manager over only the given scale types, each turned into an entry by
        /// WeightScaleHelper.Initialize.
        /// </summary>
        static WeightScaleManager Manager(params Type[] scales)
            => new WeightScaleManager { WeightScales = scales.Select(WeightScaleHelper.Initialize).ToList() };

        [Fact]
        public void TheStandInScaleIsLoadedFromWeightScaleLib()
        {
            // Expects discovery to find exactly one scale, the file-based one.
            var scale = Assert.Single(WeightScaleHelper.GetAllControlers());

            Assert.Equal("FileWeightScale", scale.WeightScaleInfoAttribute.ComponentUniqueIUD);
            Assert.NotNull(scale.WeightScaleInfo);
        }

        [Fact]
        public void AReadingReachesAHandlerRegisteredThroughTheManager()
        {
            var manager = new WeightScaleManager { WeightScales = WeightScaleHelper.GetAllControlers() };
            var file = Path.GetTempFileName();
            var settings = manager.GetWeightScale("FileWeightScale").GetDefaultSettings();
            // The default settings hold a single parameter, here set to the temp file that the
            // scale is expected to read.
            settings.Parameters.Single().Value = file;
            var weights = new List<decimal>();
            // The lock guards the list because the reading arrives while the test thread is
            // polling it.
            manager.AddEvent(w => { lock (weights) weights.Add(w); });

            // The mixed-case name expects the scale lookup to ignore case.
            manager.ChangeWeightScale("filewEIGHTscale", settings);
            File.AppendAllText(file, "12.5\n");

            Orders.WaitFor(() => { lock (weights) return weights.Contains(12.5m); });
            manager.SelectedWeightScale.Dispose();
        }

        [Fact]
        public void SwitchingToAnotherScaleMovesTheHandlersToIt()
        {
            var manager = Manager(typeof(TestScale), typeof(OtherTestScale));
            var first = (TestScale)manager.GetWeightScale("Test");
            var other = (TestScale)manager.GetWeightScale("Other");
            var weights = new List<decimal>();
            manager.ChangeWeightScale("Test", null);
            manager.AddEvent(weights.Add);

            // After the switch, the first scale must be disposed and its reading of 1 must not
            // arrive; only the 2 from Other reaches the handler that was added earlier.
            manager.ChangeWeightScale("Other", null);
            first.Raise(1);
            other.Raise(2);

            Assert.True(first.Disposed);
            Assert.Equal(new[] { 2m }, weights);
        }

        [Fact]
        public void TheManagerRefusesAnUnknownScaleAHandlerAddedTwiceAndRemovingOneNeverAdded()
        {
            var manager = Manager(typeof(TestScale));
            WeightReaded handler = w => { };

            // Assert.Throws requires exactly Exception, not a subclass; an unknown name is refused
            // both before and after a scale is selected.
            Assert.Throws<Exception>(() => manager.ChangeWeightScale("Unknown", null));
            manager.ChangeWeightScale("Test", null);
            Assert.Throws<Exception>(() => manager.ChangeWeightScale("Unknown", null));
            manager.AddEvent(handler);
            // Adding the same delegate instance twice is refused, as is removing it again once it
            // is gone.
            Assert.Throws<Exception>(() => manager.AddEvent(handler));
            manager.RemoveEvent(handler);
            Assert.Throws<Exception>(() => manager.RemoveEvent(handler));
        }
    }
}
