/*
 * Returns the names of stored positions (PositionNames) or datums (DatumNames) whose area contains
 * a point given in radians as longitude laenge and latitude breite. Each method walks the names
 * from GetNames, fetches each record by name and tests the point against its four-value bereich.
 * That array is read as [0] upper latitude, [1] upper longitude, [2] lower latitude and [3] lower
 * longitude. Matching names come back in GetNames order.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace KooLibWin
{
    public static class Bereich
    {
        #region PositionNames, DatumNames

        public static string[] PositionNames(double laenge, double breite)
        {
            string[] namen = Position.GetNames();
            List<String> gelistet = new List<String>();

            for (int i = 0; i < namen.Length; i++)
            {
                position pos = Position.Get(namen[i]);

                float[] bereich = pos.bereich;
                // East smaller than west means the area crosses ±π. East is shifted by 2π, and a
                // negative longitude is shifted too, in a copy for this name only.
                double l = laenge;
                // For example, west 3.0 and east −3.0 give an east bound of about 3.283, and a
                // point at −3.1 is shifted to about 3.183, which lies inside.
                if (bereich[1] < bereich[3])
                {
                    bereich[1] += (float)(Math.PI * 2);
                    if (l < 0)
                        l = l + (Math.PI * 2);
                }
                // Reversed latitude bounds are opened to the pole on the point's side: the lower
                // bound becomes −π/2 for a southern point, and otherwise the upper bound becomes
                // +π/2.
                if (bereich[0] < bereich[2])
                {
                    if (breite < 0)
                        bereich[2] = -(float)(Math.PI / 2);
                    else
                        bereich[0] = +(float)(Math.PI / 2);
                }
                // All four bounds are inclusive.
                if (bereich[3] <= l && bereich[1] >= l && bereich[2] <= breite && bereich[0] >= breite)
                    gelistet.Add(namen[i]);
            }
            return gelistet.ToArray();
        }
        /// <summary>
        /// Applies the same wrap handling and bound tests as PositionNames, here to each datum
        /// record.
        /// </summary>
        public static string[] DatumNames(double laenge, double breite)
        {
            string[] namen = Datum.GetNames();
            List<String> gelistet = new List<String>();

            for (int i = 0; i < namen.Length; i++)
            {
                datum dat = Datum.Get(namen[i]);

                float[] bereich = dat.bereich;
                double l = laenge;
                if (bereich[1] < bereich[3])
                {
                    bereich[1] += (float)(Math.PI * 2);
                    if (l < 0)
                        l = l + (Math.PI * 2);
                }
                if (bereich[0] < bereich[2])
                {
                    if (breite < 0)
                        bereich[2] = -(float)(Math.PI / 2);
                    else
                        bereich[0] = +(float)(Math.PI / 2);
                }
                if (bereich[3] <= l && bereich[1] >= l && bereich[2] <= breite && bereich[0] >= breite)
                    gelistet.Add(namen[i]);
            }
            return gelistet.ToArray();
        }
        #endregion
    }
}
