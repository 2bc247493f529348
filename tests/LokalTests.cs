/*
 * Checks Lokal.Def, which builds a local system around a geographic origin. Points are converted
 * into that system through Rech.Punkt, and the system is turned by an azimuth. The tests also
 * cover polar output with a round trip, and saving the definition as a named position. Distances
 * are built from MB and ML, so each expected offset is a plain number of metres.
 */
using System;
using Xunit;

namespace KooLibWin.Tests
{
    /// <summary>Define a local system with Lokal.Def and convert into and out of it.</summary>
    public class LokalTests
    {
        /// <summary>
        /// Degrees times G give radians as the library takes them, and a result divided by G gives
        /// degrees.
        /// </summary>
        const double G = Hilfe.G;
        // one metre of latitude and of longitude at 50°N on WGS84, in degrees
        const double MB = 1 / 111229.0, ML = 1 / 71695.0;

        static double[] Lokal(position lok, double lon, double lat, double h)
        {
            double[] xyz;
            // The input strings hold latitude in slot 1, longitude in 2 and height in 3. Punkt
            // returns "" when the conversion succeeds.
            Assert.Equal("", new Rech(Hilfe.Geo(), lok).Punkt(new[] { "", Global.ToString(lat, 9, 1, true), Global.ToString(lon, 9, 1, true), Global.ToString(h, 3, 1, true) }, out xyz));
            return xyz;
        }

        [Fact]
        public void Definieren_Azimut_und_umrechnen()
        {
            Lokal.Def def = new Lokal.Def(10 * G, 50 * G, 100, 0, 1000, 1, 0, GeodEinheit.Grad, "WGS84");
            // The test expects the bounds to enclose the origin: slots 0 and 2 above and below
            // 50°N, slots 1 and 3 east and west of 10°E.
            Assert.True(def.lokal.bereich[0] > 50 * G && def.lokal.bereich[2] < 50 * G);
            Assert.True(def.lokal.bereich[1] > 10 * G && def.lokal.bereich[3] < 10 * G);
            // the origin, then 500 m north: x points north, y east, z up
            double[] o = Lokal(def.lokal, 10, 50, 100);
            // Rounding to millimetres stands in for a zero that floating point will not hit
            // exactly.
            Assert.Equal(new double[] { 0, 0, 0 }, new[] { Math.Round(o[0], 3), Math.Round(o[1], 3), Math.Round(o[2], 3) });
            double[] n = Lokal(def.lokal, 10, 50 + 500 * MB, 100);
            Assert.InRange(n[0], 499.9, 500.1);
            Assert.InRange(n[1], -0.1, 0.1);
            // azimuth toward a point in the east: x now points east
            def.SetAzi(10 * G + 300 * ML * G, 50 * G, 100);
            Assert.Equal(Math.PI / 2, def.lokal.Parameter[7], 3);
            double[] e = Lokal(def.lokal, 10 + 300 * ML, 50, 100);
            Assert.InRange(e[0], 299.9, 300.1);
            // With azimuth π, x points south, so a point 500 m north shows x ≈ -500.
            def.SetAzi(Math.PI);
            Assert.InRange(Lokal(def.lokal, 10, 50 + 500 * MB, 100)[0], -500.1, -499.9);
            // and out again, on another datum: the local system's datum is WGS84
            double[] geo;
            // x = -500 under azimuth π is 500 m north of the origin. On the other datum its
            // latitude is expected 0.0009–0.0014° above the WGS84 value.
            new Rech(def.lokal, Hilfe.Geo(1)).Punkt(new[] { "", "-500", "0", "0" }, out geo);
            Assert.InRange(geo[1] / G, 50 + 500 * MB + 0.0009, 50 + 500 * MB + 0.0014);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void Polar_hin_und_zurueck(byte polar)
        {
            Lokal.Def def = new Lokal.Def(10 * G, 50 * G, 0, 0, 1000, 1, polar, GeodEinheit.Gon, "WGS84");
            double[] z;
            string f;
            // The point is 200 m east and 100 m north, at a distance of √(200² + 100²) = 223.607.
            // Mode 3 is checked to three decimals, modes 1 and 2 to one.
            string[] s = Hilfe.Hin(def.lokal, 10 + 200 * ML, 50 + 100 * MB, out z, out f, 3);
            Assert.Equal("", s[0]);
            Assert.Equal(polar == 3 ? 223.607 : 223.6, Global.Parse(s[1]), polar == 3 ? 3 : 1);
            // The angle is atan2(200, 100), about 70.48 gon, measured from north toward east.
            Assert.Equal(Math.Atan2(200, 100) / Global.gonrad, Global.WinkelParse(s[2], GeodEinheit.Gon) / Global.gonrad, 2);
            PosToStringTests.Gleich(10 + 200 * ML, 50 + 100 * MB, z, 0.01);
        }

        [Fact]
        public void Speichern()
        {
            Dateien.Gesichert(() =>
            {
                Lokal.Def def = new Lokal.Def(10 * G, 50 * G, 0, 0.5, 1000, 1, 2, GeodEinheit.Grad, "DHDN");
                // The first save under a name succeeds. A second save under the same name is
                // refused.
                Assert.True(def.Save("Baustelle"));
                Assert.False(def.Save("Baustelle"));
                position p = Position.Get("Baustelle");
                // The test expects polar mode 2 to yield these flags and the labels SD/Hz/h, and
                // "DHDN" to be stored as datum 1.
                Assert.Equal(PosTyp.Projiziert | PosTyp.LokalKart | PosTyp.SdHzh, p.Typ);
                Assert.Equal(1, p.Datum);
                Assert.Equal(def.lokal.Parameter, p.Parameter);
                Assert.Equal(new[] { "", "SD", "Hz", "h" }, p.Bezeichnungen);
            });
        }
    }
}
