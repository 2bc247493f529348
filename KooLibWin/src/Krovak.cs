/*
 * Converts between geographic coordinates in radians and Krovak grid coordinates on a given
 * ellipsoid, in the direction fixed at construction. The constructor derives the conformal-sphere
 * constants B, A, gamma0 and t0 and the cone constants n and r0 from the parameter array. Rech
 * goes from the ellipsoid to the sphere, rotates by alphac to the oblique pole and projects onto
 * the cone, or back along the same path. The inverse finds the latitude by fixed-point iteration.
 * Any constructor exception sets fehler, after which Rech only reports an error and returns NaN.
 */
using System;
using System.Text;
using KooLibWin;

namespace KooLibWin
{
/// <summary>
/// Klasse zur Berechnung der Krovak-Projektion (vorwärts und rückwärts).
/// </summary>
  internal class Krovak
  {
    #region Konstruktor

    /// <summary>
    /// parameter by index: 0 unit factor einheit, 1 latitude of the projection centre, 2 lamc, 3
    /// phi1, 4 alphac, 5 Ec, 6 Nc, 7 a scale factor applied to r0.
    /// </summary>
    internal Krovak(ellipsoid ell, double[] parameter, bool rueckwaerts)
    {
      try
      {
        this.rueckwaerts = rueckwaerts;
        double e2 = ell.e2;
        e = ell.e;
        einheit = parameter[0];
        lamc = parameter[2];
        phi1 = parameter[3];
        alphac = parameter[4];
        Ec = parameter[5];
        Nc = parameter[6];
        double sphic = Math.Sin(parameter[1]);
        double cphic = Math.Cos(parameter[1]);
        B = Math.Sqrt(1.0 + e2 / ell.einse2 * cphic * cphic * cphic * cphic);
        A = ell.a * Math.Sqrt(ell.einse2) / (1 - e2 * sphic * sphic);
        gamma0 = Math.Asin(sphic / B);
        double eB = e * sphic;
        // t0 makes the centre latitude map to gamma0 on the sphere; the forward S and the inverse
        // tQuer both depend on it.
        t0 = Math.Tan(Math.PI / 4.0 + gamma0 / 2.0) * (Math.Pow(((1.0 + eB) / (1.0 - eB)), (e * B / 2.0)) /
            Math.Pow(Math.Tan(Math.PI / 4.0 + parameter[1] / 2.0), B));
        // The cone constant n is the sine of phi1, and r0 is the cone radius at phi1.
        n = Math.Sin(phi1);
        r0 = parameter[7] * A / Math.Tan(phi1);
      }
      catch { fehler = true; }
    }
    #endregion
    #region Variablen
    private double e;
    private double lamc;
    private double phi1;
    private double alphac;
    private double Ec;
    private double Nc;
    private double B;
    private double A;
    private double gamma0;
    private double t0;
    private double n;
    private double r0;
    private bool fehler;
    private bool rueckwaerts;
    private double einheit;
    #endregion

    /// <summary>
    /// Diese Methode übernimmt den eigentlichen Rechengang.
    /// </summary>
    /// <param name="laenge">Numerische Koordinatenwert der Längenkoordinate.</param>
    /// <param name="breite">Numerische Koordinatenwert der Breitenkoordinate.</param>
    /// <param name="dummy1">Dummyvariable.</param>
    /// <param name="Fehler">Auftretende Fehler.</param>
    /// <param name="zone">Zurückzugebende Zone.</param>
    /// <param name="steuer">Abarbeitungshinweise.</param>
    internal void Rech(ref double laenge, ref double breite, ref double dummy1,
      ref StringBuilder Fehler, ref StringBuilder zone, ref Steuerung steuer)
    {
      try
      {
        if (fehler) throw new Exception();
        if (rueckwaerts)
        {
          //Rueckwärts
          laenge = (laenge - Ec) * einheit;
          breite = (breite - Nc) * einheit;
          // Polar coordinates on the cone: rStern is the radius and epsilonStern the angle;
          // dividing by sin(phi1), which equals n, gives the angle D on the sphere.
          double rStern = Math.Sqrt(laenge * laenge + breite * breite);
          double epsilonStern = Math.Atan(laenge / breite);
          double D = epsilonStern / Math.Sin(phi1);
          // S is the latitude on the oblique sphere, found by inverting the forward radius formula
          // rStern = r0·(tan(π/4+phi1/2)/tan(π/4+S/2))^n.
          double S = 2.0 * (Math.Atan(Math.Pow((r0 / rStern), (1.0 / n)) * Math.Tan(Math.PI / 4.0 + phi1 / 2.0)) - (Math.PI / 4.0));
          double cS = Math.Cos(S);
          // Rotating back by alphac gives the conformal-sphere latitude U and the longitude offset
          // deltaStern.
          double U = Math.Asin(Math.Cos(alphac) * Math.Sin(S) - Math.Sin(alphac) * cS * Math.Cos(D));
          double deltaStern = Math.Asin(cS * Math.Sin(D) / Math.Cos(U));
          breite = U;
          double invB = 1.0 / B;
          double tQuer = Math.Pow(t0, -invB);
          double tStern = Math.Pow((Math.Tan(U / 2.0 + Math.PI / 4.0)), invB);
          double eHalbe = e / 2.0;
          // Starting from U, each pass recomputes the latitude from the previous value; the loop
          // stops once the change is at most 1e-13 rad, or after 31 passes.
          int iter = 0;
          double psiV;
          do
          {
            psiV = breite;
            double es = e * Math.Sin(psiV);
            breite = 2.0 * (Math.Atan(tQuer * tStern * Math.Pow((1.0 + es) / (1.0 - es), eHalbe)) - (Math.PI / 4.0));
            if (!(Math.Abs(psiV - breite) > 1E-13))
              break; //Iteration ist in wenigstes 10^-5 "genau", i. e. 10^-13 rad
          } while (iter++ < 30);
          // True only when the first 30 passes did not converge; the last change is reported as a
          // warning and the result is still used.
          if (iter >= 30)
          {
            Fehler.Append(PosTyp.Krovak_occ.ToString() + "\r\n")
              .AppendFormat(Global.nFEn, Global.FehlerStr[1], Math.Abs(breite - psiV));
          }
          // Dividing by B undoes the scaling of the longitude difference that the forward path
          // applies.
          laenge = lamc - deltaStern / B;
          Global.LaengeCheck(ref laenge);
          Global.BreiteCheck(ref breite);
        }
        else
        {
          //Vorwärts
          double esin = e*Math.Sin(breite);
          // S is the latitude of the point on the oblique sphere.
          double S = 2.0*(Math.Atan(t0*Math.Pow(Math.Tan(breite/2.0 + Math.PI/4.0), B)/
            Math.Pow(((1.0 + esin)/(1.0 - esin)), (e*B/2.0))) - Math.PI/4.0);
          // The difference to lamc within ±π, also across the antimeridian.
          double Del = lamc - laenge;
          Global.LaengeCheck(ref Del);
          Del *= B;
          double cS = Math.Cos(S);
          // U and D are latitude and longitude on the sphere after rotating by alphac about the
          // oblique pole.
          double U = Math.Asin(Math.Cos(alphac)*Math.Sin(S) + Math.Sin(alphac)*cS*Math.Cos(Del));
          double D = Math.Asin(cS*Math.Sin(Del)/Math.Cos(U));
          // epsilon is the angle on the cone and rStern its radius; Ec and Nc are added after
          // scaling back with einheit.
          double epsilon = n*D;
          double rStern = r0*Math.Pow(Math.Tan(Math.PI/4.0 + phi1/2.0), n)/Math.Pow(Math.Tan(U/2.0 + Math.PI/4.0), n);
          laenge = Ec + rStern*Math.Sin(epsilon)/einheit;
          breite = Nc + rStern*Math.Cos(epsilon)/einheit;
        }
      }
      catch
      {
        // A constructor failure selects FehlerStr[2], a calculation failure FehlerStr[0].
        Fehler.Append(PosTyp.Krovak_occ.ToString() + "\r\n")
          .Append(fehler ? Global.FehlerStr[2] : Global.FehlerStr[0]);
        laenge = double.NaN;
        breite = double.NaN;
      }
    }
  }
}
