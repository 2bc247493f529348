/*
 * Converts between geographic coordinates in radians and plane coordinates of an oblique conformal
 * projection that passes through a sphere of radius R. The constructor reads the unit factor, the
 * origin latitude and longitude and the false origin Ec, Nc from parameter. From these and the
 * ellipsoid it derives R, alpha, K and the sphere's origin latitude. Rech maps to the plane
 * directly and maps back with a fixed-point iteration for latitude. Any constructor failure sets
 * fehler, and Rech then reports an error and returns NaN.
 */
using System;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using static KooLibWin.Global;

namespace KooLibWin
{
	[SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2102:CodeMustNotContainMultipleWhitespaceInARow", 
		Justification = "Reviewed. Suppression is OK here.")]
	[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", 
		Justification = "Reviewed. Suppression is OK here.")]
internal class Swissgrid
    {
        #region Variablen Degeneriert

        double R, alpha, sinnBK, cosnBK, K;
        double E, Ehalbe, nullBreite, nullLaenge, Ec, Nc;
        bool fehler, rueckwaerts;
        double einheit; 
        #endregion

        // -------------------------------

        internal Swissgrid(ellipsoid ell, double[] parameter, bool rueckwaerts)
        {
            try
            {
                this.rueckwaerts = rueckwaerts;
                this.einheit = parameter[0];
                this.nullBreite = parameter[1];
                this.nullLaenge = parameter[2];
                this.Ec = parameter[3];
                this.Nc = parameter[4];

                double sinnB = Math.Sin(this.nullBreite);
                double e2 = ell.e2;

                this.E = Math.Sqrt(e2);

                double cosnB = Math.Cos(this.nullBreite);
                double Es = this.E * sinnB;
                this.Ehalbe = this.E / 2;

                // R, alpha and K fit the sphere to the ellipsoid at the origin latitude; sinnBK
                // and cosnBK are the sine and cosine of that latitude on the sphere.
                this.R = ell.a * Math.Sqrt(ell.einse2) / (1 - e2 * sinnB * sinnB);
                this.alpha = Math.Sqrt(1 + e2 / ell.einse2 * cosnB * cosnB * cosnB * cosnB);
                this.sinnBK = sinnB / alpha;
                double nBK = Math.Asin(this.sinnBK);
                this.cosnBK = Math.Cos(nBK);

                this.K = Math.Log(Math.Tan(Math.PI / 4 + nBK / 2)) - alpha * Math.Log(Math.Tan(Math.PI / 4 + this.nullBreite / 2)) + alpha * this.Ehalbe * Math.Log((1 + Es) / (1 - Es));
            }
            catch { fehler = true; }
        }

        // -------------------------------

        internal void Rech(ref double laenge, ref double breite, ref double dummy1, ref StringBuilder Fehler, ref StringBuilder zone, ref Steuerung steuer)
        {
            try
            {
                if (fehler)
                    throw new Exception();

                double q, S, W, U, V;
                double aq, cosaL;
                double qR;
                double sW, cosW;
                double rueck, rueck1, rueck2, rueck3;
				int i;

    				// -------------------------------

                if (rueckwaerts)
                {
                    laenge = (laenge - Ec) * einheit;
                    breite = (breite - Nc) * einheit;

                    aq = laenge / R;
                    // S is the latitude on the oblique sphere, found by inverting the Mercator
                    // northing.
                    S = 2 * (Math.Atan(Math.Pow(Math.E, breite / R)) - Math.PI / 4);
                    sW = Math.Sin(S);
                    cosW = Math.Cos(S);
                    rueck = sW / cosW;

                    cosaL = Math.Cos(aq);

                    // q and the longitude are rotated back to the normal sphere; Math.Atan keeps
                    // the spherical longitude within ±π/2, so before LaengeCheck the result lies
                    // within ±π/(2·alpha) of nullLaenge.
                    q = Math.Asin(cosnBK * sW + sinnBK * cosW * cosaL);
                    laenge = nullLaenge + Math.Atan(Math.Sin(aq) / (cosnBK * cosaL - sinnBK * rueck)) / alpha;

                    rueck1 = 0;
                    // qR is the ellipsoid's isometric latitude. The loop starts from the sphere
                    // latitude and solves for the latitude that matches qR, stopping once a step
                    // is 1e-13 or less.
                    qR = 1 / alpha * (Math.Log(Math.Tan(Math.PI / 4 + q / 2)) - K);
                    i = 0;
                    do
                    {
                        breite = q;
                        rueck1 = qR + E * Math.Log(Math.Tan(Math.PI / 4 + Math.Asin(E * Math.Sin(breite)) / 2));
                        q = 2 * Math.Atan(Math.Pow(Math.E, rueck1)) - (Math.PI / 2);
                        if (!(Math.Abs(q - breite) > 0.0000000000001))
                            break;
                    }
                    while (i++ < 30);

                    // i reaches 30 only on the 31st pass; the message then reports the last step,
                    // and the last value is kept anyway.
                    if (i >= 30)
                        Fehler.Append(PosTyp.Swissgrid.ToString() + "\r\n")
                              .AppendFormat(nFEn, FehlerStr[1], Math.Abs(q - breite));
                    breite = q;

                    LaengeCheck(ref laenge);
                    BreiteCheck(ref breite);
                }
                else
                {
                    U = Math.Sin(breite);
                    S = E * U;
                    // V is the sphere's isometric latitude, derived from the point's ellipsoidal
                    // latitude and shifted by K; W turns it into a latitude.
                    V = -alpha * Math.Log(Math.Tan(Math.PI / 4 - breite / 2)) - alpha * Ehalbe * Math.Log((1 + S) / (1 - S)) + K;
                    W = 2 * (Math.Atan(Math.Pow(Math.E, V)) - Math.PI / 4);
                    sW = Math.Sin(W);
                    cosW = Math.Cos(W);
                    rueck = sW / cosW;

                    // The difference to nullLaenge within ±π, also across the antimeridian.
                    aq = laenge - nullLaenge;
                    LaengeCheck(ref aq);
                    // aq becomes the longitude on the sphere; rueck2 and rueck3 are the oblique
                    // longitude and the sine of the oblique latitude.
                    aq *= alpha;
                    rueck1 = Math.Cos(aq);
                    rueck2 = Math.Atan(Math.Sin(aq) / (sinnBK * rueck + cosnBK * rueck1));
                    rueck3 = cosnBK * sW - sinnBK * cosW * rueck1;

                    laenge = R * rueck2 / einheit + Ec;
                    // Northing is the Mercator value of the oblique latitude, written as
                    // R/2·ln((1+s)/(1−s)) and then scaled and offset.
                    breite = R / 2 * Math.Log((1 + rueck3) / (1 - rueck3)) / einheit + Nc;
                }
            }
            catch
            {
                Fehler.Append(PosTyp.Swissgrid.ToString() + "\r\n")
                      .Append(fehler ? FehlerStr[2] : FehlerStr[0]);
                laenge = breite = Double.NaN;
            }
        }
    }
}
