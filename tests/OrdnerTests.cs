/*
 * Drives the folder jobs of FormKartKal through Oberflaeche in a temporary folder. Ordner presets
 * the folder dialog, clicks the menu item and answers each dialog in the order it opens. Each test
 * then reads the written .CAL files or drawn pixels: NH-TopTrans text files converted to .CAL,
 * sheets linked by their shared edges, the overview that draws those links, and cleaning that
 * keeps only the $ lines.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using KartKal;
using Xunit;

namespace KooLibWin.Tests
{
    /// <summary>The menu jobs that treat a whole folder of calibrations.</summary>
    public class OrdnerTests
    {
        /// <summary>
        /// Returns the type names of the dialogs that opened. A dialog with no answer left is
        /// cancelled by Mit.
        /// </summary>
        static List<string> Ordner(Oberflaeche o, string item, params Action<Form>[] danach)
        {
            o.Feld<FolderBrowserDialog>("folderBrowserDialog1").SelectedPath = o.Ordner;
            // The first answer accepts the folder dialog. The answers in danach then serve the
            // dialogs that follow, in order.
            return o.Mit(() => o.Klick(item), new[] { Oberflaeche.Annehmen() }.Concat(danach).ToArray());
        }

        [Fact]
        public void NH_TopTrans_umwandeln()
        {
            using (Oberflaeche o = new Oberflaeche())
            {
                o.Bild("A1.bmp");
                o.Bild("B2.jpg");
                // A1 uses comma decimals in one corner and point decimals in the other. The .CAL
                // output is expected with points for both.
                File.WriteAllLines(Path.Combine(o.Ordner, "A1_kalibrierung.txt"), new[] { "NH-TopTrans", "Karte: A1", "Koordinaten oben links:",
                    "50,5357419 Nord", "8,9989560 Ost", "Koordinaten unten rechts:", "50.5088495 Nord", "9.0552039 Ost" });
                // the bottom-right corner is missing: left out
                File.WriteAllLines(Path.Combine(o.Ordner, "B2_kalibrierung.txt"), new[] { "Karte: B2", "Koordinaten oben links:", "50.5 Nord", "9.0 Ost" });
                // Expected sequence: folder dialog, then FormKarte answered with "Gauß-Krüger 3°",
                // then one message box that names A1's file but not B2.
                Assert.Equal("DialogForm;FormKarte;MessageBoxForm", string.Join(";", Ordner(o, "nH50ToolStripMenuItem", Oberflaeche.Karte("Gauß-Krüger 3°"), o.Meldung())));
                Assert.Contains("A1_kalibrierung.txt", o.Meldungen[0]);
                Assert.DoesNotContain("B2", o.Meldungen[0]);
                Assert.False(File.Exists(Path.Combine(o.Ordner, "B2.CAL")));
                string[] cal = File.ReadAllLines(Path.Combine(o.Ordner, "A1.CAL"));
                Assert.Equal(new[] { "$GPMAP,A1.bmp*", "$GPMTL,1,8.9989560,50.5357419,*" }, cal.Take(2));
                Assert.Equal("$GPMBR,1,9.0552039,50.5088495,*", cal[3]);
                Assert.Equal("##7,1", cal[5]);
                // the other two corners come from the two-point fit: the test map's own corners
                string[] tr = cal[2].Split(','), bl = cal[4].Split(',');
                // Fields 2 and 3 are longitude and latitude. Four decimals of a degree allow about
                // 11 m of latitude.
                string[] sollTr = Oberflaeche.Ecke("TR", 399, 0).Split(','), sollBl = Oberflaeche.Ecke("BL", 0, 299).Split(',');
                Assert.Equal(Global.Parse(sollTr[2]), Global.Parse(tr[2]), 4);
                Assert.Equal(Global.Parse(sollTr[3]), Global.Parse(tr[3]), 4);
                Assert.Equal(Global.Parse(sollBl[2]), Global.Parse(bl[2]), 4);
                Assert.Equal(Global.Parse(sollBl[3]), Global.Parse(bl[3]), 4);
            }
        }

        /// <summary>Sheet (spalte, zeile) of a block of 0.1° x 0.1° sheets from 9°E / 50.5°N down.</summary>
        static void Blatt(Oberflaeche o, string name, int spalte, int zeile, params string[] weiter)
        {
            // Sheets step 0.1° east and 0.1° south from 9°E / 50.5°N. For example, sheet (1, 0)
            // spans 9.1–9.2°E and 50.5–50.4°N.
            double w = 9 + 0.1 * spalte, n = 50.5 - 0.1 * zeile;
            Func<double, string> t = v => v.ToString(Global.nFEn);
            // Each corner line ends in "*", which the tests read as no neighbour. The lines in
            // weiter follow the four corners.
            File.WriteAllLines(Path.Combine(o.Ordner, name + ".CAL"), new[] { "$GPMAP," + name + ".bmp*",
                "$GPMTL,1," + t(w) + "," + t(n) + ",*", "$GPMTR,1," + t(w + 0.1) + "," + t(n) + ",*",
                "$GPMBR,1," + t(w + 0.1) + "," + t(n - 0.1) + ",*", "$GPMBL,1," + t(w) + "," + t(n - 0.1) + ",*" }.Concat(weiter));
        }

        /// <summary>Neighbours top, right, bottom, left as written in the corner lines' fifth field.</summary>
        static string Nachbarn(Oberflaeche o, string name)
        {
            string[] z = File.ReadAllLines(Path.Combine(o.Ordner, name + ".CAL"));
            return string.Join("|", new[] { 1, 2, 3, 4 }.Select(i => z[i].Split(',')[4]));
        }

        [Fact]
        public void Karten_verknuepfen_und_Uebersicht()
        {
            using (Oberflaeche o = new Oberflaeche())
            {
                // West's extra lines must survive linking, as the check on its lines after the
                // fifth shows.
                Blatt(o, "West", 0, 0, "##7,1", "#1,2,,3500000,5600000,0,7,1");
                Blatt(o, "Ost", 1, 0);
                // without four corners: left as it is
                File.WriteAllLines(Path.Combine(o.Ordner, "Rest.CAL"), new[] { "$GPMAP,Rest.bmp*", "$GPMTL,1,9,50,*" });
                Bitmap bild = null;
                // The FormAnsicht answer renders the form's client area before closing it, so a
                // non-null bild proves the overview opened.
                List<string> d = Ordner(o, "verknüpfenToolStripMenuItem", f =>
                {
                    bild = new Bitmap(f.ClientSize.Width, f.ClientSize.Height);
                    f.DrawToBitmap(bild, new Rectangle(Point.Empty, f.ClientSize));
                    f.Close();
                });
                Assert.Equal("DialogForm;FormAnsicht", string.Join(";", d));
                // A neighbour is written as its image name plus "*". West gets Ost in the second
                // slot and Ost gets West in the fourth.
                Assert.Equal("*|Ost.bmp*|*|*", Nachbarn(o, "West"));
                Assert.Equal("*|*|*|West.bmp*", Nachbarn(o, "Ost"));
                string[] west = File.ReadAllLines(Path.Combine(o.Ordner, "West.CAL"));
                Assert.Equal(new[] { "##7,1", "#1,2,,3500000,5600000,0,7,1" }, west.Skip(5));
                // Rest has only one corner, so it keeps its two lines unchanged.
                Assert.Equal(2, File.ReadAllLines(Path.Combine(o.Ordner, "Rest.CAL")).Length);
                Assert.NotNull(bild);
                // fewer than two readable files
                File.Delete(Path.Combine(o.Ordner, "Ost.CAL"));
                // After Ost.CAL is deleted, only West is readable, so a message replaces the
                // overview.
                Assert.Equal("DialogForm;MessageBoxForm", string.Join(";", Ordner(o, "verknüpfenToolStripMenuItem", o.Meldung())));
                Assert.Contains("mindestens 2 lesbare Dateien", o.Meldungen[0]);
            }
        }

        [Fact]
        public void Block_2x2_jedes_Blatt_genau_seine_Nachbarn()
        {
            using (Oberflaeche o = new Oberflaeche())
            {
                // In the 2x2 block, the diagonal pairs NW–SO and NO–SW share no edge. The test
                // expects each sheet to list exactly its two edge neighbours.
                Blatt(o, "NW", 0, 0); Blatt(o, "NO", 1, 0); Blatt(o, "SW", 0, 1); Blatt(o, "SO", 1, 1);
                Ordner(o, "verknüpfenToolStripMenuItem", f => f.Close());
                Assert.Equal("*|NO.bmp*|SW.bmp*|*", Nachbarn(o, "NW"));
                Assert.Equal("*|*|SO.bmp*|NW.bmp*", Nachbarn(o, "NO"));
                Assert.Equal("NW.bmp*|SO.bmp*|*|*", Nachbarn(o, "SW"));
                Assert.Equal("NO.bmp*|*|*|SW.bmp*", Nachbarn(o, "SO"));
            }
        }

        [Fact]
        public void Uebersicht_zeichnet_den_Block()
        {
            // The calDat entries are built in memory, with no files, and only their corners, image
            // names and edge neighbours are set. NW spans 9.0–9.1°E and 50.4–50.5°N with
            // neighbours to the right and bottom; SO spans 9.1–9.2°E and 50.3–50.4°N with none.
            var liste = new List<FormKartKal.calDat>();
            foreach (var b in new[] { new { n = "NW", w = 9.0, s = 50.4, r = "NO", u = "SW" }, new { n = "SO", w = 9.1, s = 50.3, r = "", u = "" } })
            {
                FormKartKal.calDat c = default(FormKartKal.calDat);
                c.bilddatei = "/tmp/" + b.n + ".bmp";
                c.TL.länge = c.BL.länge = b.w; c.TR.länge = c.BR.länge = b.w + 0.1;
                c.TL.breite = c.TR.breite = b.s + 0.1; c.BL.breite = c.BR.breite = b.s;
                c.Top = ""; c.Left = ""; c.Right = b.r; c.Bottom = b.u;
                liste.Add(c);
            }
            // The view covers 0.2° by 0.2°. On 400 × 400 pixels the test expects NW in the upper
            // left quarter and SO in the lower right.
            using (FormAnsicht f = new FormAnsicht(9.0, 50.3, 9.2, 50.5, liste))
            using (Bitmap bild = new Bitmap(400, 400))
            using (Graphics g = Graphics.FromImage(bild))
            {
                g.Clear(Color.White);
                Control box = f.Controls[0];
                // Undocking and a fixed size make the drawing scale known. Paint is then raised
                // onto the test's own Graphics.
                box.Dock = DockStyle.None;
                box.Size = new Size(400, 400);
                Oberflaeche.Ausloesen(box, "Paint", new PaintEventArgs(g, new Rectangle(0, 0, 400, 400)));
                // NW: right and bottom edges linked (blue), top and left not (red); SO all red
                Assert.Equal(Color.Blue.ToArgb(), bild.GetPixel(198, 100).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), bild.GetPixel(100, 198).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), bild.GetPixel(100, 0).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), bild.GetPixel(300, 398).ToArgb());
                // the sheet's name in black on its middle
                Assert.Contains(Enumerable.Range(50, 100).SelectMany(x => Enumerable.Range(99, 16).Select(y => bild.GetPixel(x, y))), c => c.GetBrightness() < 0.3);
            }
        }

        [Fact]
        public void Bereinigen_laesst_nur_die_Dollarzeilen()
        {
            using (Oberflaeche o = new Oberflaeche())
            {
                Blatt(o, "West", 0, 0, "##7,1", "#1,2,,3500000,5600000,0,7,1");
                Blatt(o, "Ost", 1, 0, "##7,1");
                File.WriteAllText(Path.Combine(o.Ordner, "notiz.txt"), "#bleibt");
                // Cleaning opens the folder dialog and then reports in one message box.
                Assert.Equal("DialogForm;MessageBoxForm", string.Join(";", Ordner(o, "bereinigenToolStripMenuItem", o.Meldung())));
                // Both files keep their five $ lines. West had two # lines, and five lines are
                // left in all, so they were dropped.
                Assert.All(new[] { "West", "Ost" }, n => Assert.Equal(5, File.ReadAllLines(Path.Combine(o.Ordner, n + ".CAL")).Count(z => z.StartsWith("$"))));
                Assert.Equal(5, File.ReadAllLines(Path.Combine(o.Ordner, "West.CAL")).Length);
                // notiz.txt is not a .CAL file and keeps its # line.
                Assert.Equal("#bleibt", File.ReadAllText(Path.Combine(o.Ordner, "notiz.txt")));
            }
        }
    }
}
