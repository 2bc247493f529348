using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using KartKal;

namespace KooLibWin.Tests
{
    /// <summary>
    /// Drives FormKartKal as its user does: menu items and buttons are clicked, mouse events go
    /// through the controls' own On... methods, and each modal dialog that a handler opens is
    /// answered by a timer in turn (a message box: its text is recorded and a button pressed; a
    /// file or folder dialog: the name set beforehand is taken; FormKarte: a system chosen).
    /// </summary>
    internal sealed class Oberflaeche : IDisposable
    {
        internal readonly FormKartKal Form;
        internal readonly List<string> Meldungen = new List<string>();
        internal readonly string Ordner;

        internal Oberflaeche()
        {
            Ordner = Path.Combine(Path.GetTempPath(), "kartkal_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Ordner);
            Form = new FormKartKal();
            Form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            if (!Form.IsDisposed)
            {
                Feld<bool>("geändert", false);
                Form.Close();
                Form.Dispose();
            }
            Directory.Delete(Ordner, true);
        }

        internal T Feld<T>(string name)
        {
            return (T)typeof(FormKartKal).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        internal void Feld<T>(string name, T wert)
        {
            typeof(FormKartKal).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Form, wert);
        }

        internal string Text(string control)
        {
            return Feld<Control>(control).Text;
        }

        internal void Klick(string item)
        {
            object o = Feld<object>(item);
            if (o is ToolStripItem t) t.PerformClick(); else ((Button)o).PerformClick();
        }

        /// <summary>Raises an event through the control's protected On{art} method.</summary>
        internal static void Ausloesen(Control c, string art, EventArgs e)
        {
            typeof(Control).GetMethod("On" + art, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
        }

        internal void Maus(string control, string art, MouseButtons taste, int x, int y)
        {
            Ausloesen(Feld<Control>(control), art, new MouseEventArgs(taste, 1, x, y, 0));
        }

        /// <summary>Answer for a message box: records its text and presses the button.</summary>
        internal Action<Form> Meldung(DialogResult taste = DialogResult.OK)
        {
            return f =>
            {
                Meldungen.Add(string.Join("\n", f.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                    .Where(x => x.FieldType == typeof(string)).Select(x => (string)x.GetValue(f))));
                Button b = Alle(f).OfType<Button>().FirstOrDefault(x => x.DialogResult == taste);
                if (b != null) b.PerformClick(); else f.DialogResult = taste;
            };
        }

        /// <summary>Answer for FormKarte: chooses the system and datum by name, then accepts.</summary>
        internal static Action<Form> Karte(string system = null, string datum = null)
        {
            return f =>
            {
                ComboBox[] boxen = Alle(f).OfType<ComboBox>().OrderBy(x => x.Top).ToArray();
                if (system != null) boxen[0].SelectedItem = system;
                if (datum != null) boxen[1].SelectedItem = datum;
                ((Button)f.AcceptButton).PerformClick();
            };
        }

        /// <summary>Answer for a file or folder dialog: its AcceptButton takes the name set before.</summary>
        internal static Action<Form> Annehmen()
        {
            return f => ((Button)f.AcceptButton).PerformClick();
        }

        static IEnumerable<Control> Alle(Control c)
        {
            foreach (Control k in c.Controls)
            {
                yield return k;
                foreach (Control kk in Alle(k)) yield return kk;
            }
        }

        /// <summary>
        /// Runs the handler while a timer answers each modal dialog it opens, in order. Returns
        /// the names of the dialogs' form types.
        /// </summary>
        internal List<string> Mit(Action handler, params Action<Form>[] antworten)
        {
            Queue<Action<Form>> offen = new Queue<Action<Form>>(antworten);
            Dictionary<Form, int> gesehen = new Dictionary<Form, int>();
            List<string> dialoge = new List<string>();
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // a dialog is answered on its third tick, once its modal loop surely runs
                Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible);
                if (f == null) return;
                gesehen[f] = gesehen.ContainsKey(f) ? gesehen[f] + 1 : 1;
                if (gesehen[f] != 3) return;
                dialoge.Add(f.GetType().Name);
                if (offen.Count == 0) { f.BeginInvoke(new Action(() => f.DialogResult = DialogResult.Cancel)); return; }
                Action<Form> antwort = offen.Dequeue();
                f.BeginInvoke(new Action(() => antwort(f)));
            };
            timer.Start();
            try { handler(); }
            finally { timer.Stop(); timer.Dispose(); }
            return dialoge;
        }

        /// <summary>The test map: 10 m a pixel in Gauß-Krüger on DHDN, north up, from 3500000 / 5600000.</summary>
        internal static double[] Gk(double x, double y)
        {
            return new[] { 3500000 + 10 * x, 5600000 - 10 * y };
        }

        /// <summary>A corner line as the program writes it: longitude, latitude in system 0 / WGS84.</summary>
        internal static string Ecke(string art, double x, double y, string nachbar = "*")
        {
            string[] s;
            new Rech(Hilfe.Sys(7, 1), Hilfe.Geo()).Punkt(Gk(x, y), out s, false, 1);
            return "$GPM" + art + ",1," + s[2].Trim() + "," + s[1].Trim() + "," + nachbar;
        }

        /// <summary>Writes the image and, unless zeilen is null, a .CAL beside it.</summary>
        internal string Karte(string name, params string[] zeilen)
        {
            string bild = Bild(name);
            if (zeilen != null)
                File.WriteAllLines(Path.ChangeExtension(bild, ".CAL"), zeilen);
            return bild;
        }

        internal static string[] Ecken(int breite = 400, int hoehe = 300)
        {
            return new[] { Ecke("TL", 0, 0), Ecke("TR", breite - 1, 0), Ecke("BR", breite - 1, hoehe - 1), Ecke("BL", 0, hoehe - 1) };
        }

        /// <summary>Loads the image through the menu, answering the dialogs that follow.</summary>
        internal List<string> Laden(string bild, params Action<Form>[] danach)
        {
            Feld<OpenFileDialog>("openFileDialog1").FileName = bild;
            return Mit(() => Klick("bildLadenToolStripMenuItem"), new[] { Annehmen() }.Concat(danach).ToArray());
        }

        internal Trans.Kart Kart { get { return Feld<Trans.Kart>("transkart"); } }

        internal string Bild(string name, int breite = 400, int hoehe = 300)
        {
            string datei = Path.Combine(Ordner, name);
            using (Bitmap b = new Bitmap(breite, hoehe))
            {
                using (Graphics g = Graphics.FromImage(b)) { g.Clear(Color.Beige); g.DrawLine(Pens.Black, 0, 0, breite, hoehe); }
                b.Save(datei, name.EndsWith(".jpg") ? System.Drawing.Imaging.ImageFormat.Jpeg :
                    name.EndsWith(".gif") ? System.Drawing.Imaging.ImageFormat.Gif : System.Drawing.Imaging.ImageFormat.Bmp);
            }
            return datei;
        }
    }
}
