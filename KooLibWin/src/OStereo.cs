/*
 * Converts between geodetic coordinates in radians and oblique stereographic grid coordinates by
 * going through a conformal sphere. The constructor derives R, n, c and the origin's conformal
 * latitude chiO once. Rech then reuses them in the direction fixed at construction, overwriting
 * laenge and breite in place. A constructor failure is only recorded in fehler; it shows up as NaN
 * results and a message on the next Rech call.
 */
using System;
using System.Text;

namespace KooLibWin
{
    class OStereo
    {
        private double e, einse2, lambdaO, FE, FN, kO, n, c;
        private double sinchiO, chiO, R;
        private bool fehler, rueckwaerts;
        private double einheit;

        /// <summary>
        /// parameter holds, in order, the unit divisor einheit, the origin latitude, the origin
        /// longitude, the false easting, the false northing and the scale factor. Any exception
        /// here sets fehler instead of propagating.
        /// </summary>
        internal OStereo(ellipsoid ell, double[] parameter, bool rueckwaerts)
        {
            try
            {
                this.rueckwaerts = rueckwaerts;
                e = ell.e;
                einheit = parameter[0];
                double B = parameter[1];
                lambdaO = parameter[2];
                FE = parameter[3];
                FN = parameter[4];
                kO = parameter[5];
                double sinBO = Math.Sin(B);
                double cosBO = Math.Cos(B);
                einse2 = ell.einse2;
                double d1 = (e * sinBO);
                R = ell.a * Math.Sqrt(einse2) / (1.0 - ell.e2 * sinBO * sinBO);
                n = Math.Sqrt(1.0 + ell.e2 / einse2 * cosBO * cosBO * cosBO * cosBO);
                // v is the power term evaluated at the origin. c is chosen so that c·v, put
                // through (w−1)/(w+1), gives sinchiO; the forward branch repeats this per point,
                // so the origin maps back to chiO.
                double v = (Math.Pow((1.0 + sinBO) / (1.0 - sinBO) * Math.Pow((1.0 - d1) / (1.0 + d1), e), n));
                double v1 = (v - 1.0) / (v + 1.0);
                c = ((n + sinBO) * (1.0 - v1) / ((n - sinBO) * (1.0 + v1)));
                double w = c * v;
                sinchiO = ((w - 1.0) / (w + 1.0));
                chiO = (Math.Asin(sinchiO));
            }
            catch
            {
                fehler = true;
            }
        }

        internal void Rech(ref double laenge, ref double breite, ref double dummy1, ref StringBuilder Fehler, ref StringBuilder zone, ref Steuerung steuer)
        {
            try
            {
                if (fehler)
                {
                    throw new Exception();
                }
                if (rueckwaerts)
                {
                    // Grid offsets are scaled by einheit into the units of R. For laenge = FE and
                    // breite = FN, f = g = 0 and h1 = h2 = 0, so laenge becomes lambdaO and h
                    // equals chiO.
                    double d = 2.0 * R * kO;
                    double V1 = d * Math.Tan(Math.PI / 4.0 - chiO / 2.0);
                    double e1 = 2.0 * d * Math.Tan(chiO) + V1;
                    double f = (laenge - FE) * einheit;
                    double g = (breite - FN) * einheit;
                    double h1 = Math.Atan(f / (e1 + g));
                    double h2 = Math.Atan(f / (V1 - g)) - h1;
                    laenge = (h2 + 2.0 * h1) / n + lambdaO;
                    double h = chiO + 2 * Math.Atan((g - f * Math.Tan(h2 / 2.0)) / d);
                    double sinh = Math.Sin(h);
                    double w = (0.5 * Math.Log((1.0 + sinh) / (c * (1.0 - sinh))) / n);
                    breite = (2.0 * Math.Atan(Math.Pow(Math.E, w)) - (Math.PI / 2.0));
                    int i = 0;
                    double breiteN;
                    while (true)
                    {
                        breiteN = breite;
                        double esinBo = e * Math.Sin(breiteN);
                        double vn = Math.Log(Math.Tan(breiteN / 2.0 + Math.PI / 4.0) * Math.Pow((1.0 - esinBo) / (1.0 + esinBo), e / 2.0));
                        // Newton step on the isometric latitude w, starting from the spherical
                        // value 2·atan(e^w) − π/2. It stops once a step moves breite by at most
                        // 1e-13; otherwise it stops after about 31 steps, still returns the result
                        // and appends the last step size to Fehler.
                        breite = breiteN - (vn - w) * Math.Cos(breiteN) * (1.0 - Math.Pow(esinBo, 2)) / einse2;
                        if (!(Math.Abs(breiteN - breite) > 0.0000000000001)) break;
                        if (i++ >= 30) break;
                    }
                    if (i >= 30)
                    {
                        Fehler.Append(PosTyp.Obliqu_Stereogra.ToString() + "\r\n").AppendFormat(Global.nFEn, Global.FehlerStr[1], Math.Abs(breiteN - breite));
                    }
                    Global.LaengeCheck(ref laenge);
                    Global.BreiteCheck(ref breite);
                }
                else
                {
                    double Sinbreite = Math.Sin(breite);
                    // At the origin latitude t equals the constructor's w, so sinchi equals
                    // sinchiO. With eto = 0, O1 and O2 are both 0 there and the result is exactly
                    // (FE, FN).
                    double t = c * Math.Pow((1.0 + Sinbreite) / (1.0 - Sinbreite) * Math.Pow((1.0 - e * Sinbreite) / (1.0 + e * Sinbreite), e), n);
                    // The difference to lambdaO within ±π, also across the antimeridian.
                    double eto = laenge - lambdaO;
                    Global.LaengeCheck(ref eto);
                    eto *= n;
                    double sinchi = (t - 1.0) / (t + 1.0);
                    double coschi = Math.Cos(Math.Asin(sinchi));
                    double coschiO = Math.Cos(chiO);
                    double coseto = Math.Cos(eto);
                    double n1 = 1d + sinchi * sinchiO + coschi * coschiO * coseto;
                    double O1 = (coschi * Math.Sin(eto));
                    laenge = FE + 2.0 * R * kO * O1 / n1 / einheit;
                    double O2 = (sinchi * coschiO - coschi * sinchiO * coseto);
                    breite = FN + 2.0 * R * kO * O2 / n1 / einheit;
                }
            }
            catch
            {
                // Catches both a failed construction and any exception in the calculation; the
                // message tells them apart, and both outputs become NaN.
                Fehler.Append(PosTyp.Obliqu_Stereogra.ToString() + "\r\n").Append(fehler ? Global.FehlerStr[2] : Global.FehlerStr[0]);
                laenge = double.NaN;
                breite = double.NaN;
            }
        }
    }
}
