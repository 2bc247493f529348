/*
 * Checks map projections, datum shifts and a plane transformation through Rech. Proj builds one
 * configured position per projection name, and each test converts geographic coordinates with
 * Punkt on numeric input, then converts back from formatted strings. The round trip must land
 * within tolerance of the start, and named cases also hit given eastings and northings. Errors
 * come back as text, so the tests check it for the words "Rechen", "Parse", "Bereichcheck" or
 * "Initialisierung".
 */
using System;
using Xunit;

namespace KooLibWin.Tests
{
    /// <summary>
    /// Convert a coordinate through Rech: numbers forward, the printed strings back. Published
    /// examples where one exists on a shipped ellipsoid, otherwise forward and back.
    /// </summary>
    public class ProjektionTests
    {
        const double G = Hilfe.G;
        /// <summary>
        /// Adds minutes and seconds as fractions of a degree, then scales by G like every angle
        /// here; Dms(30, 17, 17.30311) is 30 + 0.283333 + 0.004806 = 30.288140 degrees before
        /// scaling.
        /// </summary>
        static double Dms(double g, double m, double s) { return (g + m / 60 + s / 3600) * G; }

        static position Proj(string art)
        {
            switch (art)
            {
                case "GK": return Hilfe.Sys(7, 1);
                case "Cassini": return Hilfe.Pos(PosTyp.Projiziert | PosTyp.Cassini_Soldner, 0, 1, 51 * G, 7 * G, 40000, 60000);
                // EPSG Krovak example (Bessel): centre 49°30'N 24°50'E, azimuth 30°17'17.30311", pseudo parallel 78°30'N, k 0.9999
                case "Krovak": return Hilfe.Pos(PosTyp.Projiziert | PosTyp.Krovak_occ, 1, 1, 49.5 * G, Dms(24, 50, 0), 78.5 * G, Dms(30, 17, 17.30311), 0, 0, 0.9999);
                case "LCC1": return Hilfe.Pos(PosTyp.Projiziert | PosTyp.Lamb_Conf_Coni, 0, 1, 1, 46.8 * G, 2.337229 * G, 600000, 2200000, 0.99987742);
                case "LCC2": return Hilfe.Pos(PosTyp.Projiziert | PosTyp.Lamb_Conf_Coni, 0, 1, 2, 46.5 * G, 3 * G, 49 * G, 44 * G, 700000, 6600000);
                // ETRS89-LAEA: origin 52°N 10°E, 4321000 / 3210000
                case "LAEA": return Hilfe.Pos(PosTyp.Projiziert | PosTyp.Lamb_Az_Equ_Area, 0, 1, 52 * G, 10 * G, 4321000, 3210000);
                // Amersfoort / RD New (Bessel)
                case "OStereo": return Hilfe.Pos(PosTyp.Projiziert | PosTyp.Obliqu_Stereogra, 1, 1, Dms(52, 9, 22.178), Dms(5, 23, 15.5), 155000, 463000, 0.9999079);
                // EPSG polar stereographic variant B example: 71°S, 70°E, 6000000 / 6000000
                case "PolarSued": return Hilfe.Pos(PosTyp.Projiziert | PosTyp.Polar_Stereogra | PosTyp.Südhalbkugel, 0, 1, 71 * G, 70 * G, 6e6, 6e6);
                // UPS north as standard parallel 81°06'52.3"
                case "PolarNord": return Hilfe.Pos(PosTyp.Projiziert | PosTyp.Polar_Stereogra, 0, 1, Dms(81, 6, 52.3), 0, 2e6, 2e6);
                // LV03: Bern 46°57'08.66"N 7°26'22.50"E, 600000 / 200000
                case "Swissgrid": return Hilfe.Pos(PosTyp.Projiziert | PosTyp.Swissgrid, 1, 1, Dms(46, 57, 8.66), Dms(7, 26, 22.5), 600000, 200000);
            }
            // Only reached when no case matches, so a misspelt name in InlineData fails with the
            // name as message.
            throw new ArgumentException(art);
        }

        /// <summary>
        /// A NaN easting means the case has no published value and only the round trip is checked;
        /// tolerance then goes unused.
        /// </summary>
        [Theory]
        [InlineData("GK", 10.5, 51.2, double.NaN, double.NaN, 0)]
        [InlineData("Cassini", 7.6, 51.5, double.NaN, double.NaN, 0)]
        [InlineData("Krovak", 16.84977194, 50.20901167, 568991.00, 1050538.63, 0.05)]
        [InlineData("LCC1", 4.1, 47.3, double.NaN, double.NaN, 0)]
        [InlineData("LCC2", -1.2, 45.1, double.NaN, double.NaN, 0)]
        [InlineData("LAEA", 5, 50, 3962799.45, 2999718.85, 0.01)]
        [InlineData("LAEA", 120, 70, double.NaN, double.NaN, 0)]
        [InlineData("OStereo", 6, 53, 196105.283, 557057.739, 0.01)]
        [InlineData("PolarSued", 120, -75, 7255380.79, 7053389.56, 0.01)]
        [InlineData("PolarNord", 44, 73, 3320416.75, 632668.43, 0.5)]
        [InlineData("PolarNord", 0, 90, 2e6, 2e6, 0)]
        [InlineData("Swissgrid", 7.43958333, 46.95240556, 600000, 200000, 0.01)]
        [InlineData("Swissgrid", 8.5, 47.3, double.NaN, double.NaN, 0)]
        public void Vorwaerts_und_zurueck(string art, double lon, double lat, double ost, double nord, double toleranz)
        {
            position p = Proj(art);
            position geo = Hilfe.Geo(p.Datum);
            double[] en;
            // Krovak, RD and Swissgrid use Bessel through DHDN, whose area is Germany only
            Assert.DoesNotContain("Rechen", new Rech(geo, p).Punkt(new[] { lon * G, lat * G }, out en, false));
            // PolarNord at the pole expects exactly 2e6 / 2e6, the false origin, with zero
            // tolerance.
            if (!double.IsNaN(ost))
            {
                Assert.InRange(en[0], ost - toleranz, ost + toleranz);
                Assert.InRange(en[1], nord - toleranz, nord + toleranz);
            }
            double[] z;
            // The result is printed with Global.ToString, and the inverse parses those strings, so
            // the parse path is covered too, with a trailing "0" in the last slot.
            string f = new Rech(p, geo).Punkt(new[] { "", Global.ToString(en[0], 4, 1, true), Global.ToString(en[1], 4, 1, true), "0" }, out z);
            Assert.DoesNotContain("Rechen", f);
            PosToStringTests.Gleich(lon, lat, z, 0.001);
        }

        [Theory]
        [InlineData("Cassini", 2, 51)]
        [InlineData("LCC1", 3, 46.8)]
        [InlineData("OStereo", 2, 52)]
        [InlineData("Krovak", 2, 49.5)]
        [InlineData("Swissgrid", 2, 47)]
        public void Mittelmeridian_an_der_Datumsgrenze(string art, int index, double lat)
        {
            // moved to 179.5°E, the point 1° east of it at 179.5°W lands where 1° east of the own
            // meridian does
            position p = Proj(art), q = Proj(art);
            // index names the Parameter slot the test overwrites with 179.5°E; q stays unchanged
            // as the reference.
            p.Parameter[index] = 179.5 * G;
            double[] en, soll;
            // Reference: 1° east of the original value on the unmoved projection.
            new Rech(Hilfe.Geo(q.Datum), q).Punkt(new[] { q.Parameter[index] + G, lat * G }, out soll, false);
            // 179.5 + 1 = 180.5°, written as -179.5°, so the moved projection must handle the wrap
            // across the date line.
            new Rech(Hilfe.Geo(p.Datum), p).Punkt(new[] { -179.5 * G, lat * G }, out en, false);
            Assert.Equal(soll[0], en[0], 3);
            Assert.Equal(soll[1], en[1], 3);
        }

        [Fact]
        public void DHDN_nach_WGS84()
        {
            // 50°N 10°E on DHDN (Bessel) with the published DHDN → WGS84 parameters (598.1, 73.7,
            // 418.2 m, 0.202", 0.045", -2.455", 6.7 ppm) gives 49.99885726°N 9.99881393°E.
            double[] z;
            // An empty string means no error was reported.
            Assert.Equal("", new Rech(Hilfe.Geo(1), Hilfe.Geo(0)).Punkt(new[] { 10 * G, 50 * G }, out z, false));
            PosToStringTests.Gleich(9.998813925, 49.998857264, z, 3);
            // and back: the inverse shift is first order only
            Assert.Equal("", new Rech(Hilfe.Geo(0), Hilfe.Geo(1)).Punkt(z, out z, false));
            // Looser tolerance than the forward check.
            PosToStringTests.Gleich(10, 50, z, 0.01);
        }

        [Fact]
        public void Trans_System_auf_Gauss_Krueger()
        {
            // shift 1000/2000, rotation and scale, height 5, on the shipped Gauß-Krüger (ID 7)
            double c = 1.0001 * Math.Cos(0.01), s = 1.0001 * Math.Sin(0.01);
            // The trailing 7 selects the shipped Gauß-Krüger system (as the comment above says),
            // and the values 1000 and 2000 before it are the shift.
            position t = Hilfe.Pos(PosTyp.Trans, 1, 0, 1000, 2000, c, s, c, s, 5, 7);
            double[] en, z;
            Assert.Equal("", new Rech(Hilfe.Geo(1), t).Punkt(new[] { 10.5 * G, 51.2 * G }, out en, false));
            double[] gk;
            new Rech(Hilfe.Geo(1), Hilfe.Sys(7, 1)).Punkt(new[] { 10.5 * G, 51.2 * G }, out gk, false);
            // Expected: rotate and scale the plain Gauß-Krüger result, then shift; with c ≈
            // 1.00005 and s ≈ 0.0100010 a point (gk0, gk1) moves by about 1% of the other axis.
            Assert.Equal(1000 + c * gk[0] - s * gk[1], en[0], 3);
            Assert.Equal(2000 + c * gk[1] + s * gk[0], en[1], 3);
            // The inverse takes strings and must also return the start point.
            Assert.Equal("", new Rech(t, Hilfe.Geo(1)).Punkt(new[] { "", Global.ToString(en[0], 4, 1, true), Global.ToString(en[1], 4, 1, true), "0" }, out z));
            PosToStringTests.Gleich(10.5, 51.2, z, 0.001);
        }

        [Fact]
        public void Trans_rueckwaerts_ist_die_genaue_Umkehrung()
        {
            double[] para = { 0, 150, -80, 0.98, 0.2, 1.03, -0.1, 7 };
            double x = 1234.5, y = -678.9, h = 10;
            System.Text.StringBuilder f = new System.Text.StringBuilder(), zone = new System.Text.StringBuilder();
            Steuerung st = Steuerung.None;
            // f, zone and st are shared by reference, so errors from both calls build up in f.
            new Trans(para, false).Rech(ref x, ref y, ref h, ref f, ref zone, ref st);
            // The same parameters with the flag set must undo the forward step to nine decimals.
            new Trans(para, true).Rech(ref x, ref y, ref h, ref f, ref zone, ref st);
            Assert.Equal(1234.5, x, 9);
            Assert.Equal(-678.9, y, 9);
            Assert.Equal(10, h, 9);
            // too few parameters: NaN and the initialisation error
            new Trans(new double[3], false).Rech(ref x, ref y, ref h, ref f, ref zone, ref st);
            Assert.True(double.IsNaN(x));
            Assert.Contains("Initialisierung", f.ToString());
        }

        [Fact]
        public void Fehler_unlesbar_und_ausserhalb()
        {
            double[] z;
            // "32UXX" cannot be parsed, so both outputs are NaN and the message stacks "Parse"
            // over "Rechenfehler in Punkt", separated by CRLF.
            string f = new Rech(Hilfe.Sys(5), Hilfe.Geo()).Punkt(new[] { "32UXX", "", "", "0" }, out z);
            Assert.True(double.IsNaN(z[0]) && double.IsNaN(z[1]));
            Assert.StartsWith("Parse\r\nRechenfehler in Punkt", f);
            // Gauß-Krüger is defined for Germany only, WGS84 for the whole earth
            string[] s;
            // 2.35°E 48.85°N lies outside Germany, which gives a range error; this overload writes
            // string output.
            f = new Rech(Hilfe.Geo(0), Hilfe.Sys(7, 0)).Punkt(new[] { 2.35 * G, 48.85 * G }, out s, false, 1);
            Assert.Contains("Bereichcheck\r\nPunkt außerhalb System", f);
            // The source datum covers the point, so only the target system complains.
            Assert.DoesNotContain("Datum", f);
        }
    }
}
