using System;

namespace KooLibWin.Tests
{
    /// <summary>
    /// Systems built in memory for the branches that the shipped KooFind.sys does not hold, and
    /// the round trip that the program makes: numbers in one system, strings in another, back.
    /// </summary>
    internal static class Hilfe
    {
        internal const double G = Global.gradrad;

        internal static readonly float[] Welt = { (float)(Math.PI / 2), (float)Math.PI, -(float)(Math.PI / 2), -(float)Math.PI };

        internal static position Pos(PosTyp typ, int datum, params double[] para)
        {
            return new position { ID = -1, Typ = typ, Datum = datum, Parameter = para, bereich = (float[])Welt.Clone(), Bezeichnungen = new[] { "", "x", "y", "h" } };
        }

        /// <summary>WGS84 geographic in decimal degrees, datum set.</summary>
        internal static position Geo(int datum = 0)
        {
            return Sys(0, datum);
        }

        internal static position Sys(int id, int datum = 0)
        {
            position p = Position.Get(id);
            p.Datum = datum;
            return p;
        }

        /// <summary>
        /// Longitude/latitude in degrees on WGS84 → strings in ziel → back to radians.
        /// </summary>
        internal static string[] Hin(position ziel, double lon, double lat, out double[] zurueck, out string fehler, int nachkomma = 1)
        {
            string[] s;
            fehler = new Rech(Geo(), ziel).Punkt(new[] { lon * G, lat * G }, out s, false, nachkomma);
            fehler += new Rech(ziel, Geo()).Punkt(s, out zurueck);
            return s;
        }
    }
}
