/*
 * Converts between geocentric cartesian coordinates and a local cartesian system, one way or the
 * other as chosen at construction. The local system's origin X0, Y0, Z0 and orientation
 * (longitude, latitude, azimuth) come from a parameter array. The nested Def builds such a system
 * as a position record. It turns the origin's geographic L, B, h into geocentric values with
 * geoZent, stores them with L, B and the azimuth in Parameter, and derives the record's bereich by
 * carrying two local corners back to geographic coordinates. A failure in the Lokal constructor
 * sets fehler, after which every Rech call reports an error and returns NaN.
 */
using System;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using KooLibWin;
using static KooLibWin.Position;
using static KooLibWin.Global;

namespace KooLibWin
{
	[SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2102:CodeMustNotContainMultipleWhitespaceInARow", 
		Justification = "Reviewed. Suppression is OK here.")]
	[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", 
		Justification = "Reviewed. Suppression is OK here.")]
	[SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames", 
		Justification = "PosTyp ist so in Ordnung")]
public class Lokal
    {
        #region Variablen Degeneriert

        double X0, Y0, Z0;
        double sinLam, cosLam;
        double sinPhi, cosPhi;
        double sinazi, cosazi;
        double sinPhi_sinazi;
        double sinPhi_cosazi;
        double cosPhi_cosazi;
        double cosPhi_sinazi;
        double einheit;
        bool fehler, rueckwaerts;

        #endregion

        #region Konstrukt/Rech

        /// <summary>
        /// parameter[1] is the unit factor, [2]–[4] the origin, [5] and [6] the rotation angles and
        /// [7] the azimuth; parameter[0] is not read here. Sines and cosines are taken once, so
        /// later changes to the array do not affect this instance.
        /// </summary>
        internal Lokal(double[] parameter, bool rueckwaerts)
        {
            try
            {
                this.rueckwaerts = rueckwaerts;
                einheit = parameter[1];
                this.X0 = parameter[2];
                this.Y0 = parameter[3];
                this.Z0 = parameter[4];
                this.sinLam = Math.Sin(parameter[5]);
                this.cosLam = Math.Cos(parameter[5]);
                this.cosPhi = Math.Cos(parameter[6]);
                this.sinPhi = Math.Sin(parameter[6]);
                this.sinazi = Math.Sin(parameter[7]);
                this.cosazi = Math.Cos(parameter[7]);

                this.sinPhi_sinazi = this.sinPhi * sinazi;
                this.sinPhi_cosazi = this.sinPhi * cosazi;
                this.cosPhi_cosazi = this.cosPhi * cosazi;
                this.cosPhi_sinazi = this.cosPhi * sinazi;
            }
            catch { fehler = true; }
        }
        internal void Rech(ref double x, ref double y, ref double z, ref StringBuilder Fehler, ref StringBuilder zone, ref Steuerung steuer)
        {
            try
            {
                if (fehler)
                    throw new Exception();

                // Backward: local values are scaled by einheit, rotated into geocentric axes and
                // shifted by the origin; the forward branch undoes these steps in reverse order.
                if (rueckwaerts)
                {
                    x = x * einheit;
                    y = y * einheit;
                    z = z * einheit;

                    double ix, iy, iz;

                    // An azimuth whose sine is exactly zero takes the shorter rotation without the
                    // azimuth terms.
                    if (sinazi == 0)
                    {
                        ix = z * cosPhi - x * sinPhi;
                        iy = y;
                        iz = z * sinPhi + x * cosPhi;
                        x = ix * cosLam - iy * sinLam;
                        y = iy * cosLam + ix * sinLam;
                        z = iz;
                    }
                    else
                    {
                        ix = cosazi * y + sinazi * x;
                        iy = cosazi * x - sinazi * y;
                        iz = z * cosPhi;
                        double iq = iy * this.sinPhi;
                        x = cosLam * iz - sinLam * ix - cosLam * iq;
                        y = cosLam * ix - sinLam * iq + sinLam * iz;
                        z = cosPhi * iy + sinPhi * z;
                    }

                    x += X0;
                    z += Z0;
                    y += Y0;
                }
                else
                {
                    // Forward: the origin is removed before rotating. For example, with longitude
                    // 0, latitude 0 and azimuth 0, an offset (0, 0, 5) becomes local (5, 0, 0),
                    // and an offset (5, 0, 0) becomes (0, 0, 5).
                    x -= X0;
                    z -= Z0;
                    y -= Y0;

                    double ix, iy, iz;

                    if (sinazi == 0)
                    {
                        ix = x * cosLam + y * sinLam;
                        iy = y * cosLam - x * sinLam;
                        iz = z;
                        x = iz * cosPhi - ix * sinPhi;
                        y = iy;
                        z = iz * sinPhi + ix * cosPhi;
                    }
                    else
                    {
                        ix = x;
                        iy = y;
                        iz = cosPhi * z;
                        x = (-sinazi * sinLam - sinPhi_cosazi * cosLam) * ix + (sinazi * cosLam - sinPhi_cosazi * sinLam) * iy + cosazi * iz;
                        y = (sinPhi_sinazi * cosLam - cosazi * sinLam) * ix + (cosazi * cosLam + sinPhi_sinazi * sinLam) * iy - sinazi * iz;
                        z = (cosPhi * cosLam * ix + cosPhi * sinLam * iy) + sinPhi * z;
                    }

                    // Results are divided by einheit, so an einheit of 0 gives infinities or NaN
                    // rather than an exception.
                    x /= einheit;
                    y /= einheit;
                    z /= einheit;
                }
            }
            catch
            {
                Fehler.Append("Lokal\r\n");
                Fehler.Append(fehler ? FehlerStr[2] : FehlerStr[0] + "\r\n");

                x = y = z = Double.NaN;
            }
        }

        #endregion

        #region KonstruktorKlasse
        public class Def
        {
            public position lokal;

            public Def(double L, double B, double h, double azimut, double radius, double einheit, byte polar, GeodEinheit weinheit, string dat)
            {
                position pos = new position { Datum = Datum.Get(dat).ID };
                datum dat1 = Datum.Get(pos.Datum);
                ellipsoid ell = Ellipsoid.Get(dat1.Ellipsoid);
                geoZent geZen = new geoZent(ell, false);

                double L0 = L, B0 = B, h0 = h;
                StringBuilder SB1 = new StringBuilder(0), SB2 = new StringBuilder(0);
                Steuerung steuer = Steuerung.None;

                // L0, B0, h0 now hold the geocentric origin, while L and B keep the geographic
                // values used as rotation angles.
                geZen.Rech(ref L0, ref B0, ref h0, ref SB1, ref SB2, ref steuer);

                PosTyp typ = PosTyp.Projiziert | PosTyp.LokalKart;
                string[] bez = new string[] { "", null, null, null };
                Lokal lok;
                double x, y, z, y1, z1;
                double[] parameter;

				// polar picks the type flags and the labels of the three coordinates; any other
				// value leaves only Projiziert | LokalKart and null labels.
				switch (polar)
                {
                    case 0: bez[1] = "x"; bez[2] = "y"; bez[3] = "h"; break;
                    case 1: typ |= PosTyp.SdHzV; bez[1] = "SD"; bez[2] = "Hz"; bez[3] = "V"; break;
                    case 2: typ |= PosTyp.SdHzh; bez[1] = "SD"; bez[2] = "Hz"; bez[3] = "h"; break;
                    case 3: typ |= PosTyp.HdHzh; bez[1] = "HD"; bez[2] = "Hz"; bez[3] = "h"; break;
                }

                pos.Typ = typ; 
                pos.Bezeichnungen = bez;

                geZen = new geoZent(ell, true);

                // The area is computed with azimuth 0, so its corners lie along the unrotated
                // local axes whatever azimut is.
                parameter = new double[] { 0, einheit, L0, B0, h0, L, B, 0 };
                lok = new Lokal(parameter, true);

                // The corners are (−radius, −radius, 0) and (radius, radius, 0) in local units;
                // each goes local → geocentric → geographic.
                x = -radius; y = -radius; z = radius; y1 = radius; z1 = 0;

                lok.Rech(ref x, ref y, ref z1, ref SB1, ref SB2, ref steuer);
                geZen.Rech(ref x, ref y, ref z1, ref SB1, ref SB2, ref steuer);

                // The first conversion overwrote z1 with that corner's height, so z1 must be set
                // to zero again.
                z1 = 0;
                lok.Rech(ref z, ref y1, ref z1, ref SB1, ref SB2, ref steuer);
                geZen.Rech(ref z, ref y1, ref z1, ref SB1, ref SB2, ref steuer);

                // The first corner gives the lower bounds and the second the upper bounds of
                // longitude and latitude, in the order Bereich reads them.
                pos.bereich = new float[4];
                pos.bereich[0] = (float)y1;
                pos.bereich[1] = (float)z;
                pos.bereich[2] = (float)y;
                pos.bereich[3] = (float)x;

                // parameter[0] holds the angle unit as a number for the polar types and NaN for
                // plain cartesian.
                parameter = new double[] { (polar > 0 ? (int)weinheit : Double.NaN), einheit, L0, B0, h0, L, B, azimut };

                pos.Parameter = parameter;

                lokal = pos;
            }
            public void SetAzi(double azi)
            {
                lokal.Parameter[7] = azi;
            }
            /// <summary>
            /// Parameter[7] becomes the direction of the given point in the local system at azimuth
            /// 0, found as Atan2 of local y over x, so in (−π, π]. The azimuth must be zeroed
            /// before the Lokal is built, because its constructor reads the angle only once.
            /// </summary>
            public void SetAzi(double L, double B, double h)
            {
                datum dat = Datum.Get(lokal.Datum);
                ellipsoid ell = Ellipsoid.Get(dat.Ellipsoid);
                geoZent geZen = new geoZent(ell, false);

                StringBuilder SB1 = new StringBuilder(0), SB2 = new StringBuilder(0);
                Steuerung steuer = Steuerung.None;

                geZen.Rech(ref L, ref B, ref h, ref SB1, ref SB2, ref steuer);

                lokal.Parameter[7]=0;
                Lokal lok = new Lokal(lokal.Parameter, false);
                lok.Rech(ref L, ref B, ref h, ref SB1, ref SB2, ref steuer);

                lokal.Parameter[7] = Math.Atan2(B, L);
            }
            public bool Save(string Name)
            {
                return Position.Add(lokal, Name);
            }
        }

        #endregion
    }
}
