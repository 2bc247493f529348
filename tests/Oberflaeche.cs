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
            Feld<bool>("geändert", false);
            Form.Close();
            Form.Dispose();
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

        /// <summary>Raises a mouse event through the control's protected On{art} method.</summary>
        internal void Maus(string control, string art, MouseButtons taste, int x, int y)
        {
            Control c = Feld<Control>(control);
            typeof(Control).GetMethod("On" + art, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(c, new object[] { new MouseEventArgs(taste, 1, x, y, 0) });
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
            HashSet<Form> gesehen = new HashSet<Form>();
            List<string> dialoge = new List<string>();
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible);
                if (f == null || gesehen.Contains(f)) return;
                gesehen.Add(f);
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
