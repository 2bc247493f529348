/*
 * Converts between geographic coordinates in radians and Lambert conformal conic grid coordinates,
 * with one or two standard parallels, in the direction fixed at construction. The constructor
 * chooses the parameter layout by parameter[1]. Both branches produce the same constants n, F, rO
 * and kO, so Rech needs only one forward and one inverse formula. The inverse finds the latitude
 * by fixed-point iteration. A constructor exception sets fehler and turns every Rech call into an
 * error message with NaN results.
 */
using System;
using System.Text;

namespace KooLibWin
{
  /// <summary>
  /// Klasse zur Berechnung der Lambertschen winkeltreuen Kegelprojektion (ein oder zwei Standardparallele).
  /// </summary>
  internal class LCC
  {
    #region Konstruktor

    internal LCC(ellipsoid ell, double[] parameter, bool rueckwaerts)
    {
      try
      {
        this.rueckwaerts = rueckwaerts;
        a = ell.a;
        e = ell.e;
        ehalbe = ell.e / 2.0;
        einheit = parameter[0];
        lambdaO = parameter[3];
        // parameter[1] equal to 1.0 selects the one-parallel layout: 2 latitude of origin, 3
        // lambdaO, 4 FE, 5 FN, 6 scale factor kO; any other value selects 2 latitude of the false
        // origin, 3 lambdaO, 4 and 5 the two parallels, 6 FE and 7 FN, with kO fixed at 1.
        if (parameter[1] == 1.0)
        {
          //eine Standardparallele
          FE = parameter[4];
          FN = parameter[5];
          kO = parameter[6];
          // With one parallel the cone constant is its sine; for example, a parallel at π/6 gives
          // n = 0.5.
          n = Math.Sin(parameter[2]);
          double esin = e * n;
          double tO = Math.Tan(Math.PI / 4.0 - parameter[2] / 2.0) / Math.Pow((1.0 - esin) / (1.0 + esin), ehalbe);
          double mO = Math.Cos(parameter[2]) / Math.Sqrt(1.0 - ell.e2 * n * n);
          F = mO / (n * Math.Pow(tO, n));
          // rO is the radius at the origin latitude, already scaled by kO; Rech measures northings
          // from it.
          rO = a * F * Math.Pow(tO, n) * kO;
        }
        else
        {
          //zwei Standardparallelen
          FE = parameter[6];
          FN = parameter[7];
          kO = 1.0;
          double sin1 = Math.Sin(parameter[4]);
          double sin2 = Math.Sin(parameter[5]);
          double m1 = Math.Cos(parameter[4]) / Math.Sqrt(1.0 - ell.e2 * sin1 * sin1);
          double m2 = Math.Cos(parameter[5]) / Math.Sqrt(1.0 - ell.e2 * sin2 * sin2);
          // t1, t2 and tF are trech values at the two parallels and at the false origin latitude.
          double t1 = trech(parameter[4], sin1);
          double t2 = trech(parameter[5], sin2);
          double tF = trech(parameter[2], Math.Sin(parameter[2]));
          // n comes from both parallels. Equal parallels are a cone with one standard parallel,
          // where n is its sine.
          n = parameter[4] == parameter[5] ? sin1 : (Math.Log(m1) - Math.Log(m2)) / (Math.Log(t1) - Math.Log(t2));
          F = m1 / (n * Math.Pow(t1, n));
          // Here rO is the radius at the false origin latitude, and kO = 1 keeps the scaling in
          // Rech neutral.
          rO = a * F * Math.Pow(tF, n);
        }
      }
      catch { fehler = true; }
    }
    #endregion
    #region Variablen
    private double a;
    private double e;
    private double lambdaO;
    private double FE;
    private double FN;
    private double ehalbe;
    private double n;
    private double F;
    private double rO;
    private double kO;
    private bool fehler;
    private bool rueckwaerts;
    private double einheit;
    #endregion
    #region Methoden

    /// <summary>
    /// Returns t = tan(π/4 − φ/2)/((1 − e·sinφ)/(1 + e·sinφ))^(e/2) for a latitude and its sine, or
    /// NaN if an exception occurs.
    /// </summary>
    private double trech(double phi, double sinphi)
    {
      try
      {
        double esin = e * sinphi;
        return Math.Tan(Math.PI / 4.0 - phi / 2.0) / Math.Pow((1.0 - esin) / (1.0 + esin), ehalbe);
      }
      catch { return double.NaN; }
    }

    internal void Rech(ref double laenge, ref double breite, ref double dummy1, ref StringBuilder Fehler, ref StringBuilder zone, ref Steuerung steuer)
    {
      try
      {
        if (fehler) throw new Exception();
        if (rueckwaerts)
        {
          //Rueckwärts
          laenge = (laenge - FE) * einheit;
          breite = (breite - FN) * einheit;
          // dN is the distance from the cone apex along the grid north axis.
          double dN = rO - breite;
          // Multiplying by the sign of n makes r negative when n is negative; F has the sign of n
          // too, so r/(a·kO·F) stays positive for the power below.
          double r = Math.Sqrt(laenge * laenge + dN * dN) * Math.Sign(n);
          // t inverts the forward formula r = a·F·t^n·kO.
          double t = Math.Pow(r / (a * kO * F), 1.0 / n);
          double theta = Math.Atan(laenge / dN);
          // Spherical start value; the loop adds the eccentricity term until the change is at most
          // 1e-13 rad, for at most 31 passes.
          breite = Math.PI / 2.0 - 2.0 * Math.Atan(t);
          laenge = theta / n + lambdaO;
          int iter = 0;
          double phiV;
          do
          {
            phiV = breite;
            double esin = e * Math.Sin(phiV);
            breite = Math.PI / 2.0 - 2.0 * Math.Atan(t * Math.Pow((1.0 - esin) / (1.0 + esin), ehalbe));
            if (!(Math.Abs(breite - phiV) > 1E-13))
              break;
          } while (iter++ < 30);
          // True only when 30 passes did not converge; the remaining change is appended as a
          // warning and the result is kept.
          if (iter >= 30)
          {
            Fehler.Append(PosTyp.Lamb_Conf_Coni.ToString() + "\r\n")
              .AppendFormat(Global.nFEn, Global.FehlerStr[1], Math.Abs(breite - phiV));
          }
          Global.LaengeCheck(ref laenge);
          Global.BreiteCheck(ref breite);
        }
        else
        {
          //Vorwärts
          double esin = e * Math.Sin(breite);
          double t = Math.Tan(Math.PI / 4.0 - breite / 2.0) / Math.Pow((1.0 - esin) / (1.0 + esin), ehalbe);
          // r is the cone radius of the point; theta below is its angle, the longitude difference
          // times n.
          double r = a * F * Math.Pow(t, n) * kO;
          // The difference to lambdaO within ±π, also across the antimeridian.
          double theta = laenge - lambdaO;
          Global.LaengeCheck(ref theta);
          theta *= n;
          laenge = FE + r * Math.Sin(theta) / einheit;
          // Northing is counted from the origin radius rO.
          breite = FN + (rO - r * Math.Cos(theta)) / einheit;
        }
      }
      catch
      {
        Fehler.Append(PosTyp.Lamb_Conf_Coni.ToString() + "\r\n")
          .Append(fehler ? Global.FehlerStr[2] : Global.FehlerStr[0]);
        laenge = double.NaN;
        breite = double.NaN;
      }
    }
    #endregion
  }
}
