/*
 * Checks the output strings of Rech.Punkt by a round trip. Hilfe.Hin converts a longitude and
 * latitude into a system's strings and reads them back. Gleich then compares the point returned
 * with the input in metres. The cases cover geocentric XYZ, each angle unit with sign letters, a
 * shifted prime meridian, GEOREF, UTM, MGRS, UPS, the zone field and NaN.
 */
using System;
using Xunit;

namespace KooLibWin.Tests
{
    /// <summary>
    /// The output side of every conversion: Rech.Punkt's strings read back through PosParse give
    /// the same point, for each branch that PosParse has.
    /// </summary>
    public class PosToStringTests
    {
        const double G = Hilfe.G;

        /// <summary>The point came back within toleranz metres.</summary>
        internal static void Gleich(double lon, double lat, double[] zurueck, double toleranz)
        {
            // Degrees are scaled to metres with 111320 m per degree, and longitude also by the
            // cosine of latitude. For example, 0.00001° of latitude is about 1.1 m. zurueck holds
            // radians, with longitude in slot 0 and latitude in slot 1.
            Assert.InRange((zurueck[1] / G - lat) * 111320, -toleranz, toleranz);
            Assert.InRange((zurueck[0] / G - lon) * 111320 * Math.Cos(lat * G), -toleranz, toleranz);
        }

        [Fact]
        public void Geozentrisch_XYZ_mit_Hoehe_zurueck()
        {
            double[] z;
            string f;
            // Sys(3) gives geocentric X, Y and Z in slots 1–3. The height read back must be within
            // 1 cm of 0.
            string[] s = Hilfe.Hin(Hilfe.Sys(3), 9, 50, out z, out f, 3);
            Assert.Equal("", f);
            Assert.Equal("", s[0]);
            Assert.Equal(4057289.468, Global.Parse(s[1]), 3);
            Assert.Equal(642611.522, Global.Parse(s[2]), 3);
            Assert.Equal(4862789.038, Global.Parse(s[3]), 3);
            Gleich(9, 50, z, 0.001);
            Assert.InRange(z[2], -0.01, 0.01);
        }

        [Theory]
        [InlineData(GeodEinheit.Grad, "-", "-")]
        [InlineData(GeodEinheit.GradMin | GeodEinheit.NESW, "W", "S")]
        [InlineData(GeodEinheit.GradMinSek | GeodEinheit.NOSW, "W", "S")]
        [InlineData(GeodEinheit.Gon, "-", "-")]
        [InlineData(GeodEinheit.Rad, "-", "-")]
        public void Geographisch_jede_Einheit_mit_Vorzeichen(GeodEinheit einheit, string west, string sued)
        {
            // The unit flags go in as the third argument of Hilfe.Pos, and the prime meridian as
            // the fourth.
            position p = Hilfe.Pos(PosTyp.Geodaet, 0, (int)einheit, 0);
            double[] z;
            string f;
            string[] s = Hilfe.Hin(p, -70.123456789, -33.987654321, out z, out f);
            // Slot 2 is longitude and slot 1 latitude. West and south show "-" in Grad, Gon and
            // Rad, and the letters W and S in the NESW and NOSW forms.
            Assert.StartsWith(west, s[2]);
            Assert.StartsWith(sued, s[1]);
            Gleich(-70.123456789, -33.987654321, z, 0.1);
            // north and east carry the other letter, or a blank in the default notation
            s = Hilfe.Hin(p, 70.5, 33.5, out z, out f);
            Assert.DoesNotContain("-", s[1] + s[2]);
            Gleich(70.5, 33.5, z, 0.1);
        }

        [Fact]
        public void Geographisch_Nullmeridian_wird_abgezogen()
        {
            // Ferro: prime meridian 17°40' west of Greenwich
            double ferro = -(17 + 40 / 60.0) * G;
            // The prime meridian is passed in radians, negative for west.
            position p = Hilfe.Pos(PosTyp.Geodaet, 0, (int)GeodEinheit.Grad, ferro);
            double[] z;
            string f;
            string[] s = Hilfe.Hin(p, 16.5, 48.2, out z, out f);
            // 16.5 − (−17.6667) = 34.1666667 degrees east of Ferro.
            Assert.Equal(34.1666667, Global.Parse(s[2]), 6);
            Gleich(16.5, 48.2, z, 0.1);
        }

        [Fact]
        public void Georef_als_ein_String_und_in_Feldern()
        {
            double[] z;
            string f;
            // Published example: 38°17'N 76°25'W (Patuxent River) is GJPJ 3517 in GEOREF
            string[] s = Hilfe.Hin(Hilfe.Sys(2), -(76 + 25 / 60.0), 38 + 17 / 60.0, out z, out f, -3);
            // The fourth argument's value -3 brings the whole GEOREF as one string in slot 0.
            Assert.Equal("GJPJ3517", s[0]);
            s = Hilfe.Hin(Hilfe.Sys(2), 151.2093, -33.8688, out z, out f);
            Gleich(151.2093, -33.8688, z, 0.3);
            // With the Zone flag, the four GEOREF letters stand in slot 0 and the digits in two
            // fields of equal length.
            position felder = Hilfe.Pos(PosTyp.Geodaet | PosTyp.Zone, 0, 0, 0);
            s = Hilfe.Hin(felder, 151.2093, -33.8688, out z, out f);
            Assert.Equal(4, s[0].Length);
            Assert.Equal(s[1].Length, s[2].Length);
            Gleich(151.2093, -33.8688, z, 0.3);
        }

        [Fact]
        public void UTM_und_MGRS_geben_den_veroeffentlichten_Wert()
        {
            // CN Tower, Toronto: 43°38'33.24"N 79°23'13.7"W = UTM 17T 630084 4833438
            double lon = -(79 + 23 / 60.0 + 13.7 / 3600), lat = 43 + 38 / 60.0 + 33.24 / 3600;
            double[] z;
            string f;
            // Sys(4) puts the zone and band in slot 0, and the easting and northing to the metre
            // in slots 1 and 2.
            string[] s = Hilfe.Hin(Hilfe.Sys(4), lon, lat, out z, out f);
            Assert.Equal("17T", s[0]);
            Assert.Equal(630084, Global.Parse(s[1]), 0);
            Assert.Equal(4833438, Global.Parse(s[2]), 0);
            Gleich(lon, lat, z, 0.1);
            s = Hilfe.Hin(Hilfe.Sys(5), lon, lat, out z, out f);
            // MGRS keeps the last five digits of each value: 630084 gives 30084 and 4833438 gives
            // 33438. That is 1 m precision, so the round trip allows 1.5 m.
            Assert.Equal("17TPJ3008433438", s[0]);
            Gleich(lon, lat, z, 1.5);
        }

        [Theory]
        [InlineData(9.0001, 48.0001)]      // even zone, first metres of a square
        [InlineData(-58.38, -34.60)]       // southern hemisphere, zone 21
        [InlineData(174.76, -36.85)]       // zone 60
        public void MGRS_UTM_zurueck(double lon, double lat)
        {
            double[] z;
            string f;
            string[] s = Hilfe.Hin(Hilfe.Sys(5), lon, lat, out z, out f);
            Assert.Equal("", f);
            Gleich(lon, lat, z, 1.5);
            position felder = Hilfe.Sys(5);
            // Flipping no_Pos on Sys(5) makes the easting come as its own five-digit field in slot
            // 1.
            felder.Typ ^= PosTyp.no_Pos;
            s = Hilfe.Hin(felder, lon, lat, out z, out f);
            Assert.Equal(5, s[1].Length);
            Gleich(lon, lat, z, 1.5);
        }

        /// <summary>
        /// mehr is OR-ed into the flags, so one base serves both plain UPS and MGRS. The standard
        /// parallel is passed in radians.
        /// </summary>
        static position Ups(PosTyp mehr)
        {
            // UPS: k0 = 0.994 at the pole, the same as the standard parallel 81°06'52.3"
            return Hilfe.Pos(PosTyp.Projiziert | PosTyp.Polar_Stereogra | PosTyp.Zone | PosTyp.Universal | mehr, 0,
                1, (81 + 6 / 60.0 + 52.3 / 3600) * G, 0, 2e6, 2e6);
        }

        [Theory]
        [InlineData(-30, 85, "Y")]
        [InlineData(100, 86, "Z")]
        [InlineData(0.0644, 86, "Z")]      // easting digits 00500
        [InlineData(-120, -81, "A")]
        [InlineData(45, -88, "B")]
        public void UPS_Zonenbuchstabe_und_MGRS_zurueck(double lon, double lat, string buchstabe)
        {
            double[] z;
            string f;
            string[] s = Hilfe.Hin(Ups(0), lon, lat, out z, out f);
            // The cases expect Y and Z in the north and A and B in the south, west and east of
            // meridian 0 respectively.
            Assert.Equal(buchstabe, s[0]);
            Gleich(lon, lat, z, 0.1);
            s = Hilfe.Hin(Ups(PosTyp.MGRS | PosTyp.no_Pos), lon, lat, out z, out f);
            Assert.StartsWith(buchstabe, s[0]);
            Assert.Equal("", f);
            Gleich(lon, lat, z, 1.5);
        }

        [Fact]
        public void Zone_im_Feld_und_im_Rechtswert()
        {
            double[] z;
            string f;
            position gkZone = Hilfe.Sys(7, 1);
            gkZone.Typ |= PosTyp.Zone;
            // With the Zone flag, the zone number "3" for 9.5°E stands in slot 0.
            string[] s = Hilfe.Hin(gkZone, 9.5, 50.5, out z, out f);
            Assert.Equal("3", s[0]);
            Gleich(9.5, 50.5, z, 0.1);
            // Without the flag, slot 0 is empty and the zone digit leads the easting, so it starts
            // with "35".
            s = Hilfe.Hin(Hilfe.Sys(7, 1), 9.5, 50.5, out z, out f);
            Assert.Equal("", s[0]);
            Assert.StartsWith("35", s[1]);
            Gleich(9.5, 50.5, z, 0.1);
            // For UTM, the band letter joins the zone number in slot 0.
            s = Hilfe.Hin(Hilfe.Sys(4), -58.38, -34.60, out z, out f);
            Assert.Equal("21H", s[0]);
            Gleich(-58.38, -34.60, z, 0.1);
        }

        [Fact]
        public void NaN_gibt_NaN()
        {
            string[] s;
            // NaN input gives NaN's own ToString in both output slots, with no exception.
            new Rech(Hilfe.Geo(), Hilfe.Sys(4)).Punkt(new[] { double.NaN, double.NaN }, out s, false, 1);
            Assert.Equal(double.NaN.ToString(), s[1]);
            Assert.Equal(double.NaN.ToString(), s[2]);
        }
    }
}
