/*
 * Checks small toolkit helpers: WeakEventHandler subscribing and raising, DisposableToken
 * chaining, XML save and load of string dictionaries, and the angle and spherical-direction
 * conversions of the geometry library.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Tekla.BIM.Toolkit;
using Tekla.Common.Geometry;
using Xunit;

namespace Tekla.Tests
{
    public class EventTests
    {
        private int calls;

        private void OnEvent(object sender, EventArgs e) => calls++;

        [Fact]
        public void WeakEventHandlerRaiseCallsLiveSubscribers()
        {
            WeakEventHandler handler = null;
            handler += OnEvent;

            // The handler is raised once while subscribed and once after unsubscribing, so a count
            // of 1 shows the removed handler is no longer called.
            handler.Raise(this, EventArgs.Empty);
            handler -= OnEvent;
            handler.Raise(this, EventArgs.Empty);

            Assert.Equal(1, calls);
        }

        [Fact]
        public void DisposableTokenRunsItsActionOnceAndChainsInOrder()
        {
            var order = "";
            // Combining tokens with + yields one token that runs both actions in order; the second
            // Dispose must add nothing.
            var token = new DisposableToken(() => order += "a") + new DisposableToken(() => order += "b");

            token.Dispose();
            token.Dispose();

            Assert.Equal("ab", order);
        }

        [Fact]
        public void SettingsSaveAndLoadKeepNullValues()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                // A null value and an ampersand must both come through the XML round trip
                // unchanged.
                Assert.True(new Dictionary<string, string> { ["a"] = null, ["b"] = "x & y" }.SaveXml(path));

                var loaded = new Dictionary<string, string>();
                Assert.True(loaded.LoadXml(path));
                Assert.Null(loaded["a"]);
                Assert.Equal("x & y", loaded["b"]);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AnglesConvertBetweenDegreesAndRadians()
        {
            Assert.Equal(Math.PI, 180.0.ToRadians(), 12);
            Assert.Equal(90.0, (Math.PI / 2).ToDegrees(), 12);
        }

        [Fact]
        public void ViewStraightDownKeepsItsUpVectorThroughSphericalAngles()
        {
            foreach (var up in new[] { new UnitVector3(-1, 2, 0), new UnitVector3(2, -1, 0) })
            {
                var spherical = new UnitVector3(0, 0, -1).DirectionToSpherical(up);
                // Looking straight down, the view direction alone fixes no azimuth, so the up
                // vector decides it; the first angle less π/2 must turn back into a direction with
                // up's X and Y.
                var back = new Vector2(spherical.X - Math.PI / 2, spherical.Y).SphericalToDirection();

                Assert.Equal(up.X, back.X, 9);
                Assert.Equal(up.Y, back.Y, 9);
            }
        }
    }
}
