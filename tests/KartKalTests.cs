/*
 * Drives the calibration form through Oberflaeche. It loads generated images with and without a
 * .CAL file, enters control points by clicking the magnifier and typing coordinates in several
 * systems, pans and reads coordinates, browses, switches off and deletes points, saves and
 * reloads, changes the map system and answers the unsaved-change questions. Dialogs are answered
 * by handlers passed to o.Mit or o.Laden, which return the names of the forms that opened.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace KooLibWin.Tests
{
    /// <summary>Calibrate one map in FormKartKal, through its own handlers and controls.</summary>
    public class KartKalTests
    {
        /// <summary>
        /// Builds one .CAL point line for pixel (x, y) in the field order of the saved line checked
        /// in Speichern_und_wieder_laden: pixel x and y, an empty zone, three coordinates, then 7
        /// and 1, matching Hilfe.Sys(7, 1) in Utm.
        /// </summary>
        static string Pkt(double x, double y)
        {
            double[] gk = Oberflaeche.Gk(x, y);
            return "#" + x + "," + y + ",," + gk[0] + "," + gk[1] + ",0,7,1";
        }

        /// <summary>
        /// The cases are: no .CAL, which also opens FormKarte; corners plus three point lines, the
        /// last holding only pixel and two coordinates; corners plus only the ##7,1 line; and
        /// corners only, which also opens FormKarte. stat is the number of points that enter the
        /// fit.
        /// </summary>
        [Theory]
        [InlineData("karte.bmp", "keine", "DialogForm;FormKarte", "")]
        [InlineData("karte.jpg", "Programm", "DialogForm", "Passpunkte: 3")]
        [InlineData("karte.gif", "NH-TopTrans", "DialogForm", "Passpunkte: 4")]
        [InlineData("karte.bmp", "nur Ecken", "DialogForm;FormKarte", "Passpunkte: 4")]
        public void Karte_laden(string name, string cal, string dialoge, string stat)
        {
            using (Oberflaeche o = new Oberflaeche())
            {
                string[] ecken = Oberflaeche.Ecken();
                string[] zeilen = null;
                if (cal == "Programm")
                    zeilen = new[] { "$GPMAP," + name + "*" }.Concat(ecken).Concat(new[] { "##7,1", Pkt(10, 10), Pkt(390, 20),
                        "#200,290," + (3500000 + 2000) + "," + (5600000 - 2900) }).ToArray();
                else if (cal == "NH-TopTrans")
                    zeilen = new[] { "$GPMAP," + name + "*" }.Concat(ecken).Concat(new[] { "##7,1" }).ToArray();
                else if (cal == "nur Ecken")
                    zeilen = new[] { "$GPMAP," + name + "*" }.Concat(ecken).ToArray();
                string bild = o.Karte(name, zeilen);

                // The handler from Oberflaeche.Karte answers the map-system dialog with
                // Gauß-Krüger 3°, and the form is then expected to show that system, DHDN and
                // position ID 7.
                Assert.Equal(dialoge, string.Join(";", o.Laden(bild, Oberflaeche.Karte("Gauß-Krüger 3°"))));
                Assert.Equal("KartKal " + bild, o.Form.Text);
                Assert.Equal(stat, o.Text("labelStat"));
                Assert.Equal("Gauß-Krüger 3°", o.Feld<ComboBox>("comboBoxSys").SelectedItem);
                Assert.Equal("DHDN", o.Feld<ComboBox>("comboBoxDat").SelectedItem);
                Assert.Equal(7, o.Feld<position>("kartpos").ID);
                if (cal == "Programm")
                {
                    // three real points, the corners added inactive
                    Assert.Equal(7, o.Kart.count);
                    // Although the corner lines come before the point lines in the file, the three
                    // points take indexes 0 to 2 and the corners follow them switched off.
                    Assert.Equal(new[] { true, true, true, false, false, false, false }, o.Kart.aktiv);
                    Assert.Equal(3500100, o.Kart.XY[0][0], 3);
                    Assert.Equal(3502000, o.Kart.XY[2][0], 3);
                }
                if (cal == "NH-TopTrans" || cal == "nur Ecken")
                {
                    // the corners are the points: bottom right at the last pixel
                    Assert.Equal(new double[] { 399, 299 }, o.Kart.xy[3]);
                    Assert.Equal(3503990, o.Kart.XY[3][0], 0);
                    Assert.Equal(5597010, o.Kart.XY[3][1], 0);
                }
            }
        }

        /// <summary>
        /// Creates a helper, writes an image of the given size and loads it without calibration,
        /// answering the map dialog with Gauß-Krüger 3°. The caller disposes the returned helper.
        /// </summary>
        static Oberflaeche Geladen(string name = "karte.bmp", int breite = 400, int hoehe = 300)
        {
            Oberflaeche o = new Oberflaeche();
            string bild = o.Bild(name, breite, hoehe);
            o.Laden(bild, Oberflaeche.Karte("Gauß-Krüger 3°"));
            return o;
        }

        /// <summary>Picks the pixel (x, y) in the magnifier and types the point in the named system.</summary>
        static void Punkt(Oberflaeche o, double x, double y, string system, params string[] felder)
        {
            // The magnifier shows a 20 by 20 window whose corner is the truncated pixel minus 10,
            // and the click is placed at 10 magnifier pixels per image pixel. For x = 20.5 the
            // window starts at 10 and the click lands at (20.5 - 10) * 10 = 105, which picks 20.5
            // again, as asserted later.
            o.Feld<Rectangle>("pic2srcrec", new Rectangle((int)x - 10, (int)y - 10, 20, 20));
            int mx = (int)Math.Round((x - ((int)x - 10)) * 10), my = (int)Math.Round((y - ((int)y - 10)) * 10);
            o.Maus("pictureBox2", "MouseDown", MouseButtons.Left, mx, my);
            o.Maus("pictureBox2", "MouseUp", MouseButtons.Left, mx, my);
            // The system is chosen after the pick and before the fields are filled. Only as many
            // boxes as values are set, and then buttonSpeich stores the point.
            o.Feld<ComboBox>("comboBoxSys").SelectedItem = system;
            string[] boxen = { "textBoxKoo1", "textBoxKoo2", "textBoxKoo3", "textBoxKoo4" };
            for (int i = 0; i < felder.Length; i++) o.Feld<TextBox>(boxen[i]).Text = felder[i];
            o.Klick("buttonSpeich");
        }

        static string[] Utm(double x, double y, out string[] gk)
        {
            string[] s;
            double[] p = Oberflaeche.Gk(x, y);
            // Converts the pixel's pair from system 7 with datum 1 into system 4 strings with one
            // decimal, which the tests type as the UTM point. gk returns the same pair as typed
            // fields with an empty zone and height 0.
            new Rech(Hilfe.Sys(7, 1), Hilfe.Sys(4)).Punkt(p, out s, false, 1);
            gk = new[] { "", p[0].ToString(Global.nFEn), p[1].ToString(Global.nFEn), "0" };
            return s;
        }

        [Fact]
        public void Passpunkte_eingeben_in_jedem_System()
        {
            using (Oberflaeche o = Geladen())
            {
                // not picked yet (the button is disabled then, so its Click is raised directly);
                // a zone system with empty fields
                // forward with no point shown leaves nothing to switch off
                o.Klick("buttonVor");
                o.Feld<CheckBox>("checkBoxAktiv").Checked ^= true;
                Button speich = o.Feld<Button>("buttonSpeich");
                // o.Mit runs the action while o.Meldung answers the message box it opens; the
                // texts collect in o.Meldungen, which the following asserts read by index.
                o.Mit(() => Oberflaeche.Ausloesen(speich, "Click", EventArgs.Empty), o.Meldung());
                Assert.Contains("Erst Punkt auswählen", o.Meldungen[0]);
                string[] gk, utm = Utm(300, 50, out gk);
                o.Mit(() => Punkt(o, 20, 30, "UTM", "", "", ""), o.Meldung());
                Assert.Contains("Erst Koordinate eingeben", o.Meldungen[1]);
                // and one without a zone field: the hidden zone box is not asked
                o.Mit(() => Punkt(o, 20, 30, "Gauß-Krüger 3°", "", "", ""), o.Meldung());
                Assert.Contains("Erst Koordinate eingeben", o.Meldungen[2]);
                Assert.Equal(0, o.Kart.count);

                // The empty string in front fills the zone box, so the two values land in the
                // coordinate boxes.
                Punkt(o, 20.5, 30, "Gauß-Krüger 3°", Oberflaeche.Gk(20.5, 30).Select(v => v.ToString(Global.nFEn)).Prepend("").ToArray());
                Assert.Equal(new[] { 20.5, 30 }, o.Kart.xy[0]);
                Assert.Equal("1", o.Text("labelCount"));
                Punkt(o, 300, 50, "UTM", utm[0], utm[1], utm[2]);
                Assert.Equal("Passpunkte: 2", o.Text("labelStat"));
                // MGRS as one string, GEOREF and geocentric X, Y, Z from the readout of the fit
                foreach (string sys in new[] { "MGRS", "GEOREF", "Geozentrisch XYZ", "Geographisch Grad Min Sek" })
                {
                    o.Feld<ComboBox>("comboBoxSys").SelectedItem = sys;
                    // The typed input is the fit's own readout for pixel (250, 250) in that
                    // system, so each system's parsing is checked against a known point. MGRS gets
                    // the looser 2 m tolerance.
                    string[] s = o.Kart.Rech(new double[] { 250, 250 }, o.Feld<position>("anzpos"));
                    Punkt(o, 250, 250, sys, s);
                    Assert.StartsWith("vx = ", o.Text("labelVerbesserung"));
                    Assert.Equal(Oberflaeche.Gk(250, 250)[0], o.Kart.XY.Last()[0], sys == "MGRS" ? 2.0 : 0.3);
                }
                Assert.Equal(6, o.Kart.count);
                Assert.InRange(Global.Parse(o.Text("labelVerbesserung").Split(' ')[2]), -1, 1);
            }
        }

        [Fact]
        public void Ansehen_und_ablesen()
        {
            using (Oberflaeche o = Geladen("gross.bmp", 1000, 800))
            {
                // right drag pans the main view against the mouse
                o.Maus("pictureBox1", "MouseDown", MouseButtons.Right, 200, 200);
                o.Maus("pictureBox1", "MouseMove", MouseButtons.Right, 200, 200);
                o.Maus("pictureBox1", "MouseMove", MouseButtons.Right, 150, 170);
                o.Maus("pictureBox1", "MouseUp", MouseButtons.Right, 150, 170);
                Assert.Equal(new Point(50, 30), o.Feld<Rectangle>("pic1srcrec").Location);
                Assert.Equal("X = 00150 Y = 00170", o.Text("labelBildKoo"));
                // a click in the overview centres the main view there
                Rectangle rahmen = o.Feld<Rectangle>("recPic3Pic1");
                // The expected left edge centres the overview frame on the click: (100 - frame
                // width / 2) / fakPic3.
                double fak = o.Feld<double>("fakPic3");
                o.Maus("pictureBox3", "MouseClick", MouseButtons.Left, 100, 80);
                Assert.Equal((int)((100 - rahmen.Width / 2) / fak), o.Feld<Rectangle>("pic1srcrec").X);
                // a left click sets the magnifier
                Point ecke = o.Feld<Rectangle>("pic1srcrec").Location;
                o.Maus("pictureBox1", "MouseDown", MouseButtons.Left, 40, 60);
                o.Maus("pictureBox1", "MouseUp", MouseButtons.Left, 40, 60);
                Assert.Equal(new Point(ecke.X + 40, ecke.Y + 60), o.Feld<Rectangle>("pic2srcrec").Location);
                // coordinates only from the second point on
                o.Maus("pictureBox1", "MouseMove", MouseButtons.None, 10, 10);
                Assert.Equal("", o.Text("labelNaturKoo"));
                string[] gk;
                Punkt(o, 0, 0, "Gauß-Krüger 3°", "", "3500000", "5600000", "0");
                Utm(999, 799, out gk);
                Punkt(o, 999, 799, "Gauß-Krüger 3°", gk);
                o.Feld<ComboBox>("comboBoxSys").SelectedItem = "Geographisch Grad";
                o.Feld<ComboBox>("comboBoxDat").SelectedItem = "WGS84";
                // Moving the view back to the origin makes mouse position (0, 0) image pixel (0,
                // 0), whose WGS84 readout is expected near 50.53 and 8.99.
                o.Feld<Rectangle>("pic1srcrec", new Rectangle(0, 0, o.Feld<Rectangle>("pic1srcrec").Width, o.Feld<Rectangle>("pic1srcrec").Height));
                o.Maus("pictureBox1", "MouseMove", MouseButtons.None, 0, 0);
                string[] geo = o.Text("labelNaturKoo").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Assert.InRange(Global.Parse(geo[0]), 50.53, 50.54);
                Assert.InRange(Global.Parse(geo[1]), 8.99, 9.0);
                o.Maus("pictureBox2", "MouseMove", MouseButtons.None, 0, 0);
                Assert.Equal(2, o.Text("labelNaturKoo").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length);
            }
        }

        /// <summary>
        /// Enters three points: the middle one at (390, 20) is typed in UTM and the other two in
        /// Gauß-Krüger 3°, which the browsing and saving tests rely on.
        /// </summary>
        static Oberflaeche MitDreiPunkten()
        {
            Oberflaeche o = Geladen();
            foreach (double[] p in new[] { new double[] { 10, 10 }, new double[] { 390, 20 }, new double[] { 200, 290 } })
            {
                string[] gk;
                string[] utm = Utm(p[0], p[1], out gk);
                if (p[0] == 390) Punkt(o, p[0], p[1], "UTM", utm[0], utm[1], utm[2]);
                else Punkt(o, p[0], p[1], "Gauß-Krüger 3°", gk);
            }
            return o;
        }

        [Fact]
        public void Punkte_durchsehen_loeschen_und_abschalten()
        {
            using (Oberflaeche o = MitDreiPunkten())
            {
                // After the third point is stored, one step back shows the second, the UTM point
                // in zone 32U. Stepping back past the first stays at 1, and stepping forward past
                // the last stays at 3.
                o.Klick("buttonRück");
                Assert.Equal("2", o.Text("labelCount"));
                Assert.Equal("UTM", o.Feld<ComboBox>("comboBoxSys").SelectedItem);
                Assert.Equal("32U", o.Text("textBoxKoo1"));
                o.Klick("buttonRück");
                o.Klick("buttonRück");
                Assert.Equal("1", o.Text("labelCount"));
                Assert.Equal("Gauß-Krüger 3°", o.Feld<ComboBox>("comboBoxSys").SelectedItem);
                o.Klick("buttonVor");
                o.Klick("buttonVor");
                o.Klick("buttonVor");
                Assert.Equal("3", o.Text("labelCount"));
                o.Klick("buttonRück");
                // switching a point off refits without it
                o.Feld<CheckBox>("checkBoxAktiv").Checked = false;
                Assert.Equal("Passpunkte: 2", o.Text("labelStat"));
                Assert.False(o.Kart.aktiv[1]);
                o.Feld<CheckBox>("checkBoxAktiv").Checked = true;
                Assert.Equal(3, o.Kart.aktcount);
                // Deleting the shown point moves the later ones down, so the former third point at
                // (200, 290) becomes index 1, and labelCount shows 0.
                o.Klick("buttonLösch");
                Assert.Equal(2, o.Kart.count);
                Assert.Equal("0", o.Text("labelCount"));
                Assert.Equal(new[] { 200.0, 290 }, o.Kart.xy[1]);
            }
        }

        [Fact]
        public void Speichern_und_wieder_laden()
        {
            string bild;
            double[][] xy;
            string[][] sxy;
            using (Oberflaeche o = MitDreiPunkten())
            {
                // The third point is switched off before saving, and the file holds only the two
                // active ones.
                o.Kart.aktiv[2] = false;
                o.Mit(() => o.Klick("kalibrierungSpeichernToolStripMenuItem"), o.Meldung());
                Assert.Contains("Kalibrierungsdatei gespeichert", o.Meldungen[0]);
                bild = Path.Combine(o.Ordner, "karte.bmp");
                string[] cal = File.ReadAllLines(Path.ChangeExtension(bild, ".CAL"));
                Assert.Equal("$GPMAP,karte.bmp*", cal[0]);
                string[] tl = cal[1].Split(',');
                Assert.Equal("$GPMTL", tl[0]);
                Assert.Equal(9.0, Global.Parse(tl[2]), 2);
                Assert.Equal(50.5, Global.Parse(tl[3]), 1);
                Assert.Equal("*", tl[4]);
                Assert.Equal(new[] { "$GPMTR", "$GPMBR", "$GPMBL", "##7" }, cal.Skip(2).Take(4).Select(z => z.Split(',')[0]));
                // The eight lines are the header, four corner lines, the ##7 line and two points.
                // The UTM point is last, with its zone 32U, 4 and 0 at the end.
                Assert.Equal(8, cal.Length);
                Assert.Equal("#390,20,32U," + o.Kart.sXYl[1][1] + "," + o.Kart.sXYl[1][2] + "," + o.Kart.sXYl[1][3] + ",4,0", cal[7]);
                xy = o.Kart.xy.Take(2).ToArray();
                sxy = o.Kart.sXYl.Take(2).ToArray();
                // loading it again in another window gives the same points
                using (Oberflaeche n = new Oberflaeche())
                {
                    // with no image there is nothing to save, and it is said
                    n.Mit(() => n.Klick("kalibrierungSpeichernToolStripMenuItem"), n.Meldung());
                    Assert.Contains("Kalibrierungsdatei nicht gespeichert", n.Meldungen[0]);
                    // The image now has a .CAL, so only DialogForm opens and not FormKarte.
                    // Pixels, typed strings and system IDs 7 and 4 come back as saved.
                    Assert.Equal("DialogForm", string.Join(";", n.Laden(bild)));
                    Assert.Equal(xy, n.Kart.xy.Take(2));
                    Assert.Equal(sxy, n.Kart.sXYl.Take(2));
                    Assert.Equal(new[] { 7, 4 }, n.Kart.XYpos.Take(2).Select(p => p.ID));
                    Assert.Equal(o.Kart.XY[1][0], n.Kart.XY[1][0], 1);
                    Assert.Equal("Passpunkte: 2", n.Text("labelStat"));
                }
            }
        }

        [Fact]
        public void Kartengrundlage_aendern()
        {
            using (Oberflaeche o = MitDreiPunkten())
            {
                string vorher = null;
                // The map-system dialog is read before it is answered: its combo boxes sorted top
                // to bottom give the shown system and datum, and then Oberflaeche.Karte sets UTM
                // Zone im Ostwert on WGS84.
                o.Mit(() => o.Klick("kartengrundlageÄndernToolStripMenuItem"), f =>
                {
                    ComboBox[] boxen = f.Controls.OfType<ComboBox>().OrderBy(x => x.Top).ToArray();
                    vorher = boxen[0].SelectedItem + "/" + boxen[1].SelectedItem;
                    Oberflaeche.Karte("UTM Zone im Ostwert", "WGS84")(f);
                });
                Assert.Equal("Gauß-Krüger 3°/DHDN", vorher);
                Assert.Equal(6, o.Feld<position>("kartpos").ID);
                // The stored points are converted into the new system, which puts their eastings
                // between 32400000 and 32600000. The fit's UTM readout at (390, 20) is expected to
                // match Utm within 0.5 m, and the change counts as unsaved.
                Assert.InRange(o.Kart.XY[0][0], 32400000, 32600000);
                string[] utm = o.Kart.Rech(new double[] { 390, 20 }, Hilfe.Sys(4));
                string[] gk, soll = Utm(390, 20, out gk);
                Assert.Equal(Global.Parse(soll[1]), Global.Parse(utm[1]), 0.5);
                Assert.True(o.Feld<bool>("geändert"));
            }
            // a system that names no usual datum, picked while the first datum is shown already
            Dateien.Gesichert(() =>
            {
                // The system is added with datum int.MaxValue, which no listed datum has, and the
                // loaded map is expected to fall back to datum 0. Add writes the files, hence
                // Gesichert.
                Position.Add(Hilfe.Sys(6, int.MaxValue), "Ostwert ohne Datum");
                using (Oberflaeche o = new Oberflaeche())
                {
                    o.Laden(o.Bild("karte.bmp"), Oberflaeche.Karte("Ostwert ohne Datum"));
                    Assert.Equal(0, o.Feld<position>("kartpos").Datum);
                }
            });
        }

        [Fact]
        public void Ungespeichert_fragt_beim_Laden_und_Schliessen()
        {
            using (Oberflaeche o = MitDreiPunkten())
            {
                string bild = Path.Combine(o.Ordner, "karte.bmp"), cal = Path.ChangeExtension(bild, ".CAL");
                o.Feld<OpenFileDialog>("openFileDialog1").FileName = bild;
                // With unsaved changes, loading asks first; Yes saves, a second message box
                // follows, and Annehmen accepts the DialogForm. The reload then fits all three
                // saved points.
                var d = o.Mit(() => o.Klick("bildLadenToolStripMenuItem"), o.Meldung(DialogResult.Yes), o.Meldung(), Oberflaeche.Annehmen());
                Assert.Equal("MessageBoxForm;MessageBoxForm;DialogForm", string.Join(";", d));
                Assert.Contains("Geänderte Kalibrirung speichern?", o.Meldungen[0]);
                Assert.True(File.Exists(cal));
                Assert.Equal("Passpunkte: 3", o.Text("labelStat"));
                o.Mit(() => o.Klick("überToolStripMenuItem"), o.Meldung());
                Assert.Contains("Version 1.2", o.Meldungen[2]);
                // closing with a change asks again; No leaves the file alone
                File.Delete(cal);
                // The changed flag is set through the helper because deleting the file changes
                // nothing in the form. Answering No closes the form without writing the file
                // again.
                o.Feld<bool>("geändert", true);
                d = o.Mit(() => o.Form.Close(), o.Meldung(DialogResult.No));
                Assert.Equal("MessageBoxForm", string.Join(";", d));
                Assert.False(File.Exists(cal));
            }
        }
    }
}
