using System;
using System.Text;
using System.Diagnostics.CodeAnalysis;

namespace KooLibWin
{
    /// <summary>
    /// Appends a warning for each area the point lies outside of. The point itself is left
    /// unchanged, apart from a 2π shift of laenge where the system's area crosses ±π.
    /// </summary>
    internal class BereichCheck
    {
        float[][] ber = new float[2][];
        string meldung = "Bereichcheck\r\nPunkt außerhalb";
        internal BereichCheck(datum dat, position pos)
        {
            ber[0] = dat.bereich;
            ber[1] = pos.bereich;
        }
        internal void Rech(ref double laenge, ref double breite, ref double dummy1, ref StringBuilder Fehler, ref StringBuilder zone, ref Steuerung steuer)
        {
            // The same wrap handling as in Bereich, on copies: the bereich arrays are shared.
            float[][] ber = { (float[])this.ber[0].Clone(), (float[])this.ber[1].Clone() };
            for (int i = 0; i < 2; i++)
            {
            // Each area is tested with its own shift; only the system's goes on to the projection.
            double l = laenge;
            if (ber[i][1] < ber[i][3])
            {
                ber[i][1] += (float)(Math.PI * 2);
                if (l < 0)
                    l = l + (Math.PI * 2);
            }
            if (ber[i][0] < ber[i][2])
            {
                if (breite < 0)
                    ber[i][2] = -(float)(Math.PI / 2);
                else
                    ber[i][0] = +(float)(Math.PI / 2);
            }
            if (ber[i][3] > l || ber[i][1] < l || ber[i][2] > breite || ber[i][0] < breite)
                Fehler.Append(meldung + (i == 0 ? " Datum\r\n" : " System\r\n"));
            if (i == 1)
                laenge = l;
            }
        }
    }
}
