/*
 * Checks how Trans.Kart fits pixel positions to coordinates in the Gauß-Krüger system that
 * Hilfe.Sys(7, 1) returns. Karte adds flat x,y pixel pairs, and each pair's target comes from the
 * exact affine rule in Soll. Trifft maps a pixel through Rech and compares it with Soll. The tests
 * cover four points with zero residuals, a wrong point and its removal, one and two points,
 * inactive points, and a switch of the map's base system.
 */
using System;
using Xunit;

namespace KooLibWin.Tests
{
    /// <summary>Fit pixels to a map: Trans.Kart on the shipped Gauß-Krüger system.</summary>
    public class KartTests
    {
        // pixel → map with the loader's -y convention: X = 3500000 + 2x + 0.1y, Y = 5600000 - 1.5y + 0.2x
        static string[] Soll(double x, double y)
        {
            // Slot 0 stays empty, 1 is X, 2 is Y and 3 is a height of "0", the layout that Add
            // takes and Rech returns. For example, pixel (400, 0) gives X 3500800 and Y 5600080.
            return new[] { "", Global.ToString(3500000 + 2 * x + 0.1 * y, 3, 1, true), Global.ToString(5600000 - 1.5 * y + 0.2 * x, 3, 1, true), "0" };
        }

        /// <summary>
        /// Reads pixel as x,y pairs, so an odd count would index past the end. Every Add must
        /// report true.
        /// </summary>
        static Trans.Kart Karte(params double[] pixel)
        {
            position gk = Hilfe.Sys(7, 1);
            Trans.Kart k = new Trans.Kart(gk);
            for (int i = 0; i < pixel.Length; i += 2)
                Assert.True(k.Add(new[] { pixel[i], pixel[i + 1] }, Soll(pixel[i], pixel[i + 1]), gk));
            return k;
        }

        static void Trifft(Trans.Kart k, double x, double y, double toleranz)
        {
            // Only slots 1 and 2 are compared, each parsed back to a number.
            string[] aus = k.Rech(new[] { x, y }, Hilfe.Sys(7, 1));
            Assert.InRange(Global.Parse(aus[1]) - Global.Parse(Soll(x, y)[1]), -toleranz, toleranz);
            Assert.InRange(Global.Parse(aus[2]) - Global.Parse(Soll(x, y)[2]), -toleranz, toleranz);
        }

        [Fact]
        public void Drei_und_mehr_Punkte_affin()
        {
            // Soll is affine, so the four frame corners can be fitted exactly, and the test
            // expects zero residuals to three decimals.
            Trans.Kart k = Karte(0, 0, 400, 0, 0, 300, 400, 300);
            Trifft(k, 123, 45, 0.05);
            Assert.Equal(4, k.aktcount);
            for (int i = 0; i < k.count; i++) { Assert.Equal(0, k.v[i, 0], 3); Assert.Equal(0, k.v[i, 1], 3); }
            // a wrong point shows in the residuals
            k.Add(new double[] { 200, 150 }, new[] { "", "3500425", "5599805", "0" }, Hilfe.Sys(7, 1));
            // Soll(200, 150) is 3500415 / 5599815, so the added point is 10 m off in each axis and
            // its residual exceeds 1.
            Assert.True(Math.Abs(k.v[4, 0]) > 1);
            // After removal the count is back to 4 and pixel (200, 150) hits Soll again, so the
            // fit no longer uses the wrong point.
            k.RemoveAt(4);
            Assert.Equal(4, k.count);
            Trifft(k, 200, 150, 0.05);
        }

        [Fact]
        public void Ein_und_zwei_Punkte()
        {
            // two points: a similarity through both
            Trans.Kart k = new Trans.Kart(Hilfe.Sys(7, 1));
            position gk = Hilfe.Sys(7, 1);
            // The two points are 100 px and 200 m apart, a scale of 2 m per pixel. Under the -y
            // convention, pixel (0, 50) lands 100 m south at 5599900.
            k.Add(new double[] { 0, 0 }, new[] { "", "3500000", "5600000", "0" }, gk);
            k.Add(new double[] { 100, 0 }, new[] { "", "3500200", "5600000", "0" }, gk);
            string[] aus = k.Rech(new double[] { 0, 50 }, gk);
            Assert.Equal(3500000, Global.Parse(aus[1]), 1);
            Assert.Equal(5599900, Global.Parse(aus[2]), 1);
            // one active point gives the shift from that point, wherever it stands in the list
            k.aktiv[0] = false;
            // Only index 1 is active. Rech at that pixel returns its own coordinates exactly.
            Assert.True(k.ParaRech());
            Assert.Equal(1, k.aktcount);
            aus = k.Rech(new double[] { 100, 0 }, gk);
            Assert.Equal("3500200.0", aus[1]);
            Assert.Equal("5600000.0", aus[2]);
        }

        [Fact]
        public void Inaktive_Punkte_zaehlen_nicht()
        {
            Trans.Kart k = Karte(0, 0, 400, 0, 0, 300);
            // This point is about 100 km off. It is switched off before ParaRech, and the test
            // expects aktcount 3 and an exact hit.
            k.Add(new double[] { 200, 150 }, new[] { "", "3400000", "5500000", "0" }, Hilfe.Sys(7, 1));
            k.aktiv[3] = false;
            k.ParaRech();
            Assert.Equal(3, k.aktcount);
            Trifft(k, 200, 150, 0.05);
        }

        [Fact]
        public void Kartengrundlage_wechseln()
        {
            // points entered in UTM on WGS84, the map first in Gauß-Krüger, then in UTM itself
            position utm = Hilfe.Sys(6);
            Trans.Kart k = new Trans.Kart(Hilfe.Sys(7, 1));
            // The points are given in UTM, yet XY holds them in the map's system: the first one
            // lands near Gauß-Krüger 3500000.
            k.Add(new double[] { 0, 0 }, new[] { "", "32500000", "5540000", "0" }, utm);
            k.Add(new double[] { 1000, 0 }, new[] { "", "32510000", "5540000", "0" }, utm);
            Assert.InRange(k.XY[0][0], 3499000, 3501000);
            // After KartPosChange, XY holds the UTM input again. 1000 px spans 10000 m, so pixel
            // 500 gives 32505000.
            k.KartPosChange(utm);
            Assert.Equal(32500000, k.XY[0][0], 1);
            Assert.Equal(5540000, k.XY[0][1], 1);
            Assert.Equal("32505000.0", k.Rech(new double[] { 500, 0 }, utm)[1]);
        }
    }
}
