/*
 * Checks Global's number parsing, formatting and rounding, angle parsing and formatting in each
 * GeodEinheit unit, and polar readings formatted and parsed back. Angles come out of the library
 * as radians, so the expected degrees are compared after dividing by G.
 */
using System;
using Xunit;

namespace KooLibWin.Tests
{
    /// <summary>Numbers and angles: Global's parsers and formatters.</summary>
    public class GlobalTests
    {
        const double G = Hilfe.G;

        [Fact]
        public void Zahlen_lesen_schreiben_runden()
        {
            // A comma is the decimal mark and spaces inside the number are skipped. A string with
            // a point as decimal mark, and null, are both expected to give 0 rather than an
            // exception.
            Assert.Equal(1234.5, Global.Parse(" 1 234,5 "));
            Assert.Equal(0, Global.Parse("1,234.5"));
            Assert.Equal(0, Global.Parse(null));
            Assert.Equal(-0.25m, Global.DecParse("-0,25"));
            Assert.Equal(0m, Global.DecParse("x"));
            // With the last argument true, trailing zeros are kept up to three decimals; with
            // false they are dropped. A third argument of 2 pads 5.2 to 05.2, and -2 decimals
            // round 1234 to the hundreds.
            Assert.Equal("1.500", Global.ToString(1.5, 3, 1, true));
            Assert.Equal("1.5", Global.ToString(1.5, 3, 1, false));
            Assert.Equal("05.2", Global.ToString(5.2, 1, 2, true));
            Assert.Equal("1200", Global.ToString(1234, -2, 1, true));
            Assert.Equal(double.NaN.ToString(), Global.ToString(double.NaN, 2, 1, true));
            // 2.5 gives 3, where Math.Round's default rounding to even gives 2, and -2.5 gives -2,
            // so halves go upward.
            Assert.Equal(3, Global.Round(2.5));
            Assert.Equal(-2, Global.Round(-2.5));
            Assert.Equal(1.23, Global.Round(1.2345, 2), 10);
        }

        /// <summary>
        /// Expected degrees: -100 gon is -90° at 400 gon to the circle, 1600 mil is 90° at 6400
        /// mil, a trailing W turns the sign, and compass "no" is 45°. Two numbers in plain degrees,
        /// an empty string and two unit flags at once all give NaN.
        /// </summary>
        [Theory]
        [InlineData("12.5", GeodEinheit.Grad, 12.5)]
        [InlineData("12 30", GeodEinheit.GradMin, 12.5)]
        [InlineData("1230", GeodEinheit.GradMin, 12.5)]
        [InlineData("12°30'15.5\" W", GeodEinheit.GradMinSek, -12.50430556)]
        [InlineData("123015.5", GeodEinheit.GradMinSek, 12.50430556)]
        [InlineData("-100", GeodEinheit.Gon, -90)]
        [InlineData("1600", GeodEinheit.Mil, 90)]
        [InlineData("0.5", GeodEinheit.Rad, 28.64788976)]
        [InlineData("no", GeodEinheit.Kompass, 45)]
        [InlineData("12 30", GeodEinheit.Grad, double.NaN)]
        [InlineData("", GeodEinheit.Grad, double.NaN)]
        [InlineData("1", GeodEinheit.Grad | GeodEinheit.Gon, double.NaN)]
        public void Winkel_lesen(string ein, GeodEinheit einheit, double grad)
        {
            Assert.Equal(grad, Global.WinkelParse(ein, einheit) / G, 6);
        }

        /// <summary>
        /// With komplett true the sign is written; with false, -12.5° comes out as 12.500000. The
        /// value 0.99999999° carries through the seconds into 1 00 00.00, and 350° is written as N
        /// on the compass.
        /// </summary>
        [Theory]
        [InlineData(-12.504305556, GeodEinheit.GradMinSek, true, "-12 30 15.50")]
        [InlineData(12.504305556, GeodEinheit.GradMinSek | GeodEinheit.Doppelpkt, false, "12:30:15.50")]
        [InlineData(12.504305556, GeodEinheit.GradMinSek | GeodEinheit.Einheit, false, "12°30'15.50\"")]
        [InlineData(12.504305556, GeodEinheit.GradMinSek | GeodEinheit.Slash, false, "12/30/15.50/")]
        [InlineData(12.504305556, GeodEinheit.GradMinSek | GeodEinheit.Zusammen, false, "123015.50")]
        [InlineData(0.99999999, GeodEinheit.GradMinSek, false, "1 00 00.00")]
        [InlineData(12.5, GeodEinheit.GradMin, false, "12 30.0000 ")]
        [InlineData(-12.5, GeodEinheit.Grad, false, "12.500000")]
        [InlineData(90, GeodEinheit.Gon, false, "100.000000")]
        [InlineData(45, GeodEinheit.Kompass, false, "NO")]
        [InlineData(350, GeodEinheit.Kompass, false, "N")]
        public void Winkel_schreiben(double grad, GeodEinheit einheit, bool komplett, string aus)
        {
            Assert.Equal(aus, Global.WinkelToString(grad * G, 0, 1, einheit, false, komplett, true));
            // Parsing the output back must give the angle again, and the factor -1 restores a sign
            // that was not written. Among the compass cases only NO names its angle exactly.
            if (einheit != GeodEinheit.Kompass || aus == "NO")
                Assert.Equal(Math.Round(grad, 4), Math.Round(Global.WinkelParse(aus, einheit) / G * (komplett || grad > 0 ? 1 : -1), 4));
        }

        [Fact]
        public void Winkel_polar_Nachkomma_aus_der_Strecke()
        {
            // 1 mm at 100 m is 1e-5 rad = 0.00057°: four decimals; negative angles go to 0..360. Mil
            // always takes its decimals from the distance.
            Assert.Equal("350.0000", Global.WinkelToString(-10 * G, 3, 100, GeodEinheit.Grad, true, true, true));
            Assert.Equal("1600.0", Global.WinkelToString(Math.PI / 2, 1, 1000, GeodEinheit.Mil, false, false, true));
        }

        [Theory]
        [InlineData(1, "100", "50", "100")]
        [InlineData(2, "5", "100", "3")]
        [InlineData(3, "4", "100", "3")]
        public void Polar_lesen_und_schreiben(byte polar, string s, string hz, string dritte)
        {
            // Each polar mode reads a distance, a horizontal angle in gon and a third value into
            // three numbers. Formatting leaves the first field empty, and parsing the formatted
            // fields must give the same three numbers to three decimals.
            double[] xyz = Global.PolarParse(s, hz, dritte, polar, GeodEinheit.Gon);
            string[] aus = Global.PolarToString(xyz[0], xyz[1], xyz[2], 3, polar, GeodEinheit.Gon);
            Assert.Equal("", aus[0]);
            Assert.Equal(Global.Parse(s), Global.Parse(aus[1]), 3);
            Assert.Equal(Global.Parse(hz), Global.WinkelParse(aus[2], GeodEinheit.Gon) / Global.gonrad, 3);
            double[] zurueck = Global.PolarParse(aus[1], aus[2], aus[3], polar, GeodEinheit.Gon);
            for (int i = 0; i < 3; i++) Assert.Equal(xyz[i], zurueck[i], 3);
        }

        [Fact]
        public void Polar_Sonderfaelle()
        {
            // an empty zenith is horizontal; height above the slope distance gives NaN
            Assert.Equal(0, Global.PolarParse("10", "0", "", 1, GeodEinheit.Grad)[2], 9);
            Assert.True(double.IsNaN(Global.PolarParse("3", "0", "5", 2, GeodEinheit.Grad)[0]));
            Assert.Equal(new[] { "", "", "", "" }, Global.PolarToString(1, 1, 1, 3, 4, GeodEinheit.Grad));
        }
    }
}
