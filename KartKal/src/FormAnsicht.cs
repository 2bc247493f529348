/*
 * Draws every calibrated map in the list as a quadrilateral, scaled to fit the picture box, with
 * each file name centred inside it. The constructor stores the bounding box and its spans, and the
 * Paint handler uses them on each repaint to turn geographic corners into pixel points. Edges are
 * coloured from the map's Top, Right, Bottom and Left values.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;


namespace KartKal
{
    public partial class FormAnsicht : Form
    {

        /// <summary>
        /// Bounding box of all maps, plus its longitude span (ldiff) and latitude span (bdiff),
        /// used as scale divisors.
        /// </summary>
        double minl, minb, maxl, maxb, ldiff, bdiff;
        List<FormKartKal.calDat> dats;

        internal FormAnsicht(double minL, double minB, double maxL, double maxB, List<FormKartKal.calDat> dateien)
        {
            minl = minL;
            minb = minB;
            maxl = maxL;
            maxb = maxB;
            ldiff = maxl - minl;
            bdiff = maxb - minb;
            dats = dateien;
            InitializeComponent();
        }

        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            Pen blue = new Pen(Color.Blue, 2);
            Pen red = new Pen(Color.Red, 2);

            // The smaller of the horizontal and vertical factors wins so both spans fit. Example:
            // a 602×402 box with ldiff 2 and bdiff 1 gives 300 and 400, so the scale is 300.
            double scale = (pictureBox1.Width - 2) / ldiff;
            if (((pictureBox1.Height - 2) / bdiff) < scale)
            {
                scale = ((pictureBox1.Height - 2) / bdiff);
            }

            foreach (FormKartKal.calDat dat in dats)
            {
                // Longitude grows rightward from minl; latitude is measured down from maxb and
                // negated, so north is at the top.
                Point TL = new Point((int)((dat.TL.länge - minl) * scale), -(int)((dat.TL.breite - maxb) * scale));
                Point TR = new Point((int)((dat.TR.länge - minl) * scale), -(int)((dat.TR.breite - maxb) * scale));
                Point BR = new Point((int)((dat.BR.länge - minl) * scale), -(int)((dat.BR.breite - maxb) * scale));
                Point BL = new Point((int)((dat.BL.länge - minl) * scale), -(int)((dat.BL.breite - maxb) * scale));

                // An empty value draws that edge red, any other value blue.
                if (dat.Top == "") { e.Graphics.DrawLine(red, TL, TR); } else { e.Graphics.DrawLine(blue, TL, TR); }
                if (dat.Right == "") { e.Graphics.DrawLine(red, TR, BR); } else { e.Graphics.DrawLine(blue, TR, BR); }
                if (dat.Bottom == "") { e.Graphics.DrawLine(red, BR, BL); } else { e.Graphics.DrawLine(blue, BR, BL); }
                if (dat.Left == "") { e.Graphics.DrawLine(red, BL, TL); } else { e.Graphics.DrawLine(blue, BL, TL); }

                int hBreite = TR.X - TL.X;
                string text = System.IO.Path.GetFileNameWithoutExtension(dat.bilddatei);
                Font fnt = Font;
                SizeF s = e.Graphics.MeasureString(text, fnt);
                int txwidth = (int)s.Width;
                // Shrinks the font one point at a time until the name fits the top edge's width.
                while (txwidth > hBreite && fnt.Size >= 1)
                {
                    // Each smaller font replaces the one before, which is released.
                    Font alt = fnt;
                    fnt = new Font(fnt.FontFamily, fnt.Size - 1);
                    if (alt != Font) alt.Dispose();
                    txwidth = (int)e.Graphics.MeasureString(text, fnt).Width;
                }

                // Centres the text horizontally on the top edge and places it halfway down the
                // left edge.
                TL.X = TL.X + (hBreite / 2) - (txwidth / 2);
                TL.Y = TL.Y + ((BL.Y - TL.Y) / 2);
                e.Graphics.DrawString(text, fnt, Brushes.Black, TL);
                // Only fonts created here are disposed; the form's own Font stays.
                if (fnt != Font) fnt.Dispose();
            }
            blue.Dispose();
            red.Dispose();
        }
    }

}
