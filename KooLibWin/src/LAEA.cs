/*
 * Converts between geographic coordinates in radians and plane coordinates of a Lambert azimuthal
 * equal-area projection on an ellipsoid, in the direction chosen at construction. The constructor
 * reads the ellipsoid and parameter (unit factor, origin latitude, central longitude lambdaO,
 * false easting FE, false northing FN). From these it precomputes the constants that Rech uses on
 * every call. Any failure there sets fehler, so each later Rech call reports an error and returns
 * NaN for both coordinates.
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
internal class LAEA
    {
        #region Variablen Degeneriert

        double e, e2, einse2, eins2e;
        double lambdaO, FE, FN;
        double qp, sinbetao, cosbetao;
        double Rq, D;
        bool fehler, rueckwaerts;
        double einheit;

        #endregion

        // -------------------------------

        internal LAEA(ellipsoid ell, double[] parameter, bool rueckwaerts)
        {
            try
            {
                this.rueckwaerts = rueckwaerts;

                #region Parameter

                e2 = ell.e2;
                e = ell.e;
                einse2 = ell.einse2;
                einheit = parameter[0];
                double nullBreite = parameter[1];
                lambdaO = parameter[2];
                FE = parameter[3];
                FN = parameter[4];

                #endregion
                eins2e = 1 / (2 * e);

                double sinnB = Math.Sin(nullBreite);
                double Es = e * sinnB;
                // qp is the q term at the pole (sine 1) and qeins the same term at the origin
                // latitude; their ratio is the sine of the origin's authalic latitude.
                qp = einse2 * (1 / einse2 - eins2e * Math.Log((1 - e) / (1 + e)));
                double qeins = einse2 * (sinnB / (1 - Es * Es) - eins2e * Math.Log((1 - Es) / (1 + Es)));
                sinbetao = qeins / qp;
                cosbetao = Math.Cos(Math.Asin(sinbetao));

                // Rq is the radius of the sphere with the ellipsoid's area; D multiplies plane x
                // and divides plane y in the formulas below.
                Rq = ell.a * Math.Sqrt(qp / 2);
                D = ell.a * (Math.Cos(nullBreite) / Math.Sqrt(1 - Es * Es)) / (Rq * cosbetao);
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

                double q, S, sq, aq, cosaL;
                double sA1, sA2, sA3, e22, e2qu;

				// -------------------------------

                if (rueckwaerts)
                {
                    // Plane values lose the false origin and are scaled by einheit before the
                    // inverse formulas are applied.
                    laenge = (laenge - FE) * einheit;
                    breite = (breite - FN) * einheit;

                    aq = laenge / D;
                    sq = D * breite;

                    S = Math.Sqrt(aq * aq + sq * sq);

                    // cosaL holds the angular distance from the origin, 2·asin(ρ/(2Rq)); a
                    // distance ρ above 2Rq makes Math.Asin return NaN rather than throw.
                    cosaL = 2 * Math.Asin(S / (2 * Rq));
                    sA1 = Math.Cos(cosaL);
                    sA2 = Math.Sin(cosaL);

                    // At the origin S is 0 and the point is the origin itself.
                    q = Math.Asin(sA1 * sinbetao + (S == 0 ? 0 : sq * sA2 * cosbetao / S));

                    e22 = e2 * e2;
                    e2qu = e22 * e2;

                    // Atan2 keeps longitude differences beyond ±π/2 from lambdaO.
                    laenge = lambdaO + Math.Atan2(laenge * sA2, D * S * cosbetao * sA1 - D * D * breite * sinbetao * sA2);
                    // A series in e2 converts the authalic latitude q into geodetic latitude.
                    breite = q + ((e2 / 3) + (31 * e22 / 180) + (517 * e2qu / 5040)) * Math.Sin(2 * q)
                        + ((23 * e22 / 360) + (251 * e2qu / 3780)) * Math.Sin(4 * q) + (761 * e2qu / 45360) * Math.Sin(6 * q);

                    LaengeCheck(ref laenge);
                    BreiteCheck(ref breite);
                }
                else
                {
                    S = Math.Sin(breite);
                    sA1 = e * S;
                    // S becomes q for the point's latitude, sq its authalic sine and sA1 the
                    // matching cosine.
                    S = einse2 * (S / (1 - sA1 * sA1) - eins2e * Math.Log((1 - sA1) / (1 + sA1)));
                    sq = S / qp;
                    sA1 = Math.Cos(Math.Asin(sq));
                    sA3 = laenge - lambdaO;
                    cosaL = Math.Cos(sA3);

                    // The denominator is 1 plus the cosine of the angular distance from the
                    // origin, so the antipode drives it to zero and gives infinite or NaN output
                    // rather than an exception.
                    sA2 = Rq * Math.Sqrt(2 / (1 + sinbetao * sq + cosbetao * sA1 * cosaL));

                    laenge = FE + sA2 * D * (sA1 * Math.Sin(sA3)) / einheit;
                    breite = FN + (sA2 / D) * (cosbetao * sq - sinbetao * sA1 * cosaL) / einheit;
                }
            }
            catch
            {
                // FehlerStr[2] marks a failed constructor, FehlerStr[0] a failure inside this
                // call.
                Fehler.Append(PosTyp.Lamb_Az_Equ_Area.ToString() + "\r\n")
                      .Append(fehler ? FehlerStr[2] : FehlerStr[0]);
                laenge = breite = Double.NaN;
            }
        }
    }
}
