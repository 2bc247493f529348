/*
 * Checks lookups by name and ID in Position, Datum and Ellipsoid, that deleted records drop out of
 * the name lists, that adding a system refuses a taken name, and which names Bereich reports for a
 * point. Tests that write run inside Dateien.Gesichert, which reads the three files first and
 * writes their old bytes back in finally; the assembly-wide switch that turns off parallel runs
 * keeps two such tests from overlapping.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace KooLibWin.Tests
{
    /// <summary>Look up, list and register systems, datums and ellipsoids; areas that hold a point.</summary>
    public class DatenbankTests
    {
        /// <summary>
        /// Degrees times G give the radians that the library's angles and area bounds take.
        /// </summary>
        const double G = Hilfe.G;

        [Fact]
        public void Datum_und_Ellipsoid_nach_ID_und_Name()
        {
            foreach (string n in Datum.GetNames())
            {
                datum d = Datum.Get(n), i = Datum.Get(d.ID);
                Assert.Equal(new object[] { d.Ellipsoid, d.ZielDatum, d.dx, d.rz, d.m }, new object[] { i.Ellipsoid, i.ZielDatum, i.dx, i.rz, i.m });
                Assert.Equal(d.bereich, i.bereich);
            }
            Assert.Equal(new[] { "WGS84", "Bessel 1841" }, Ellipsoid.GetNames());
            ellipsoid b = Ellipsoid.Get("Bessel 1841");
            Assert.Equal(1, b.ID);
            Assert.Equal(6377397.155, Ellipsoid.Get(1).a);
            Assert.Equal(6356078.963, b.b, 3);
            // Unknown names and IDs are expected to return defaults rather than throw: an
            // ellipsoid with a = 0, ellipsoid 0 for datum ID 99, and a position with null
            // Parameter.
            Assert.Equal(0, Ellipsoid.Get("gibt es nicht").a);
            Assert.Equal(0, Datum.Get(99).Ellipsoid);
            Assert.Null(Position.Get("gibt es nicht").Parameter);
        }

        [Fact]
        public void Geloeschte_Eintraege_nicht_gelistet()
        {
            Dateien.Gesichert(() =>
            {
                // The file length before Add is the offset of the new record, so setting that byte
                // to 1 sets its leading deleted flag, the same flag that the datum and ellipsoid
                // records written below begin with.
                int sysLaenge = (int)new FileInfo(Position.datei).Length;
                Assert.True(Position.Add(Hilfe.Pos(PosTyp.Geodaet, 0, 1, 0), "Alt"));
                using (FileStream f = File.OpenWrite(Position.datei)) { f.Position = sysLaenge; f.WriteByte(1); }
                Dateien.DatumSchreiben("AltDatum", 7, Hilfe.Welt, true, false);
                using (BinaryWriter w = new BinaryWriter(File.Open(Ellipsoid.datei, FileMode.Append)))
                {
                    // Ellipsoid record as written here: deleted flag, length-prefixed name, int
                    // ID, then seven doubles.
                    w.Write(true); w.Write("AltEll"); w.Write(7);
                    for (int i = 0; i < 7; i++) w.Write(1.0);
                }
                Assert.DoesNotContain("Alt", Position.GetNames());
                Assert.Equal(new[] { "WGS84", "DHDN" }, Datum.GetNames());
                Assert.Equal(2, Ellipsoid.GetNames().Length);
                // GetNames leaves the deleted records out, but Get by ID still finds the deleted
                // ellipsoid 7.
                Assert.Equal(7, Ellipsoid.Get(7).ID);
            });
        }

        [Fact]
        public void System_eintragen_gleicher_Name_abgewiesen()
        {
            Dateien.Gesichert(() =>
            {
                position p = Hilfe.Pos(PosTyp.Projiziert | PosTyp.Transverse_Merca, 0, 1, 0, 9 * G, 500000, 0, 0.9996, 0, 6, 6, -183);
                p.Bezeichnungen = new[] { "", "Ost", "Nord", "Höhe" };
                // The name is stored trimmed, so the same name without spaces is refused, as is
                // the existing UTM. The new ID is expected to be the trimmed name's hash code.
                Assert.True(Position.Add(p, " UTM 32 fest "));
                Assert.False(Position.Add(p, "UTM 32 fest"));
                Assert.False(Position.Add(p, "UTM"));
                position q = Position.Get("UTM 32 fest");
                Assert.Equal("UTM 32 fest".GetHashCode(), q.ID);
                Assert.Equal(p.Parameter, q.Parameter);
                Assert.Equal(p.Bezeichnungen, Position.Get(q.ID).Bezeichnungen);
                Assert.Equal(9, Position.GetNames().Length);
                double[] en;
                // Converting a point at 9°E through the system that was read back is expected to
                // give the first coordinate 500000, which shows the parameters survived writing
                // and reading.
                new Rech(Hilfe.Geo(), q).Punkt(new[] { 9 * G, 50 * G }, out en, false);
                Assert.Equal(500000, en[0], 3);
            });
            Assert.Equal(8, Position.GetNames().Length);
        }

        [Fact]
        public void Bereiche_mit_Datumsgrenze()
        {
            Dateien.Gesichert(() =>
            {
                // an area across ±180° written in front of all others: 170°E to 170°W
                float[] pazifik = { (float)(10 * G), (float)(-170 * G), (float)(-10 * G), (float)(170 * G) };
                // Deleting the file makes Pazifik the only record that Add writes. Appending the
                // old bytes afterwards puts it in front of every shipped system, and
                // DatumSchreiben with vorn true does the same for the datum.
                byte[] alt = File.ReadAllBytes(Position.datei);
                File.Delete(Position.datei);
                position p = Hilfe.Pos(PosTyp.Geodaet, 0, 1, 0);
                p.bereich = pazifik;
                Position.Add(p, "Pazifik");
                using (FileStream f = new FileStream(Position.datei, FileMode.Append)) f.Write(alt, 0, alt.Length);
                Dateien.DatumSchreiben("PazifikDatum", 5, pazifik, false, true);

                string[] sys = Bereich.PositionNames(-175 * G, 0);
                Assert.Contains("Pazifik", sys);
                Assert.Contains("Geographisch Grad", sys);
                Assert.Contains("UTM", sys);
                Assert.DoesNotContain("Gauß-Krüger 3°", sys);
                // The front-written datum is listed first. At 10°E 50°N DHDN is listed and the
                // Pacific datum is not.
                Assert.Equal(new[] { "PazifikDatum", "WGS84" }, Bereich.DatumNames(-175 * G, 0));
                Assert.Equal(new[] { "WGS84", "DHDN" }, Bereich.DatumNames(10 * G, 50 * G));
                Assert.DoesNotContain("Pazifik", Bereich.PositionNames(160 * G, 0));
                // the UTM area ends at 84°N
                Assert.DoesNotContain("UTM", Bereich.PositionNames(0, 85 * G));
            });
        }

        [Fact]
        public void Umrechnung_in_System_ueber_Datumsgrenze()
        {
            // transverse Mercator on 178.75°E, area from 170°E across ±180° to 170°W
            position p = Hilfe.Pos(PosTyp.Projiziert | PosTyp.Transverse_Merca, 0, 1, 0, 178.75 * G, 500000, 10000000, 0.9996, 0, 6, 6, -183);
            p.bereich = new[] { (float)(10 * G), (float)(-170 * G), (float)(-30 * G), (float)(170 * G) };
            Rech r = new Rech(Hilfe.Geo(), p);
            for (int i = 0; i < 3; i++)
            {
                double[] en;
                // The first two conversions reuse one Rech and the third builds a new one. All
                // three are expected to give the same easting and northing.
                string f = (i < 2 ? r : new Rech(Hilfe.Geo(), p)).Punkt(new[] { -179.5 * G, -16.5 * G }, out en, false);
                Assert.Equal("", f);
                Assert.Equal(686787.059, en[0], 2);
                Assert.Equal(8174945.767, en[1], 2);
            }
            // the same system with its area over the whole earth: the longitude is not shifted
            p.bereich = (float[])Hilfe.Welt.Clone();
            double[] ew;
            Assert.Equal("", new Rech(Hilfe.Geo(), p).Punkt(new[] { -179.5 * G, -16.5 * G }, out ew, false));
            Assert.Equal(686787.059, ew[0], 2);
            Assert.Equal(8174945.767, ew[1], 2);
        }
    }
}
