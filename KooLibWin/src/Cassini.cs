/*
 * Converts between geographic latitude and longitude in radians and Cassini-Soldner grid
 * coordinates on a given ellipsoid, in the direction fixed at construction. The constructor
 * precomputes the meridian-arc coefficients c0 to c3, the arc length M0 of the origin latitude and
 * the footpoint coefficients a0 to a3. Rech applies these to one point per call and overwrites
 * laenge and breite in place. A failure during construction only sets fehler, so every later Rech
 * call returns NaN with an error text instead of throwing.
 */
using System;
using System.Text;

namespace KooLibWin
{
  internal class Cassini
  {
    #region Konstruktor

    /// <summary>
    /// parameter holds, by index, the unit factor einheit, origin latitude, origin longitude, false
    /// easting and false northing; an array with fewer than five entries throws inside the try and
    /// leaves fehler set.
    /// </summary>
    internal Cassini(ellipsoid ell, double[] parameter, bool rueckwaerts)
    {
      try
      {
        this.rueckwaerts = rueckwaerts;
        Cass_a = ell.a;
        Cass_f = ell.f;
        einheit = parameter[0];
        Cass_Origin_Lat = parameter[1];
        Cass_Origin_Long = parameter[2];
        Cass_False_Easting = parameter[3];
        Cass_False_Northing = parameter[4];
        es2 = ell.e2;
        es4 = es2 * es2;
        es6 = es4 * es2;
        // Series in e² for the meridian arc. es4Glied and es6Glied are partial terms shared by c0
        // to c2.
        double es6Glied = (45d * es6) / 1024;
        double es4Glied = 3 * es4;
        c0 = 1 - es2 / 4 - es4Glied / 64 - 5 * es6 / 256;
        c1 = 3 * es2 / 8 + es4Glied / 32 + es6Glied;
        c2 = 15 * es4 / 256 + es6Glied;
        c3 = 35 * es6 / 3072;
        double glied0, glied2, glied4, glied6;
        glied0 = c0 * Cass_Origin_Lat;
        glied2 = c1 * Math.Sin(2 * Cass_Origin_Lat);
        glied4 = c2 * Math.Sin(4 * Cass_Origin_Lat);
        glied6 = c3 * Math.Sin(6 * Cass_Origin_Lat);
        // M0 is the meridian arc from the equator to the origin latitude, and both directions
        // measure northings relative to it; an origin on the equator makes every sine 0, so M0 =
        // 0.
        M0 = Cass_a * (glied0 - glied2 + glied4 - glied6);
        One_Minus_es2 = 1 - es2;
        double Sqrt_One_Minus_es2 = Math.Sqrt(One_Minus_es2);
        // e1 = (1-√(1-e²))/(1+√(1-e²)), used by the footpoint-latitude series a0 to a3.
        double e1 = (1 - Sqrt_One_Minus_es2) / (1 + Sqrt_One_Minus_es2);
        double e1_2 = e1 * e1;
        double e1_3 = e1_2 * e1;
        double e1_4 = e1_3 * e1;
        a0 = 3 * e1 / 2 - 27 * e1_3 / 32;
        a1 = 21 * e1_2 / 16 - 55 * e1_4 / 32;
        a2 = 151 * e1_3 / 96;
        a3 = 1097 * e1_4 / 512;
      }
      catch { fehler = true; }
    }
    #endregion
    #region Variablen
    private double Cass_a;
    private double Cass_f;
    private double es2;
    private double es4;
    private double es6;
    private double M0;
    private double c0;
    private double c1;
    private double c2;
    private double c3;
    private double One_Minus_es2;
    private double a0;
    private double a1;
    private double a2;
    private double a3;
    private double Cass_Origin_Lat;
    private double Cass_Origin_Long;
    private double Cass_False_Northing;
    private double Cass_False_Easting;
    private bool fehler;
    private bool rueckwaerts;
    private double einheit;
    #endregion
    #region Methoden

    /// <summary>
    /// laenge and breite are in-out: in reverse mode grid easting and northing come in and
    /// longitude and latitude in radians go out, in forward mode the other way round; dummy1, zone
    /// and steuer are not used here but keep the shared step signature.
    /// </summary>
    internal void Rech(ref double laenge, ref double breite, ref double dummy1, ref StringBuilder Fehler, ref StringBuilder zone, ref Steuerung steuer)
    {
      try
      {
        // Sends a failed construction to the catch block, which then appends FehlerStr[2] instead
        // of FehlerStr[0].
        if (fehler) throw new Exception();
        double lamdif=0.0;
        if (rueckwaerts)
        {
        #region *************************Rueckwaerts_Rechnung*************************
        double cD, mu, x;
        double fi1;
        double glied2,glied4;
        double M1, glied6;
        double glied8;
        double X,rho,Eins_3tsqu;
        double tanfi1,tsqu;
        double dsqu, dpow3,dpow4,dpow5;
        // Grid values minus the false origin, multiplied by einheit so they are in the same unit
        // as Cass_a.
        cD = (breite - Cass_False_Northing)*einheit;
        x = (laenge - Cass_False_Easting)*einheit;
        // Meridian arc of the footpoint: the origin's arc plus the northing offset.
        M1 = M0 + cD;
        // mu is the rectifying latitude; dividing by a·c0 inverts the leading term of the arc
        // series.
        mu = M1 / (Cass_a * c0);
        glied2 = a0 * Math.Sin(2 * mu);
        glied4 = a1 * Math.Sin(4 * mu);
        glied6 = a2 * Math.Sin(6 * mu);
        glied8 = a3 * Math.Sin(8 * mu);
        // The a0 to a3 series turns mu into the footpoint latitude fi1.
        fi1 = mu + glied2 + glied4 + glied6 + glied8;
        // Within 1e-6 rad of a pole cos(fi1) is near zero and the longitude term would blow up, so
        // the pole and the origin longitude are returned; lamdif stays 0, so no range warning
        // follows.
        if (Math.PI / 2 + 0.1e-5 > fi1 && fi1 > Math.PI / 2 - 0.1e-5)
        {
          breite = Math.PI / 2;
          laenge = Cass_Origin_Long;
        }
        else if (-(Math.PI / 2 + 0.1e-5) < fi1 && fi1 < -(Math.PI / 2 - 0.1e-5))
        {
          breite = -(Math.PI / 2);
          laenge = Cass_Origin_Long;
  }
        else
        {
          double siphi1, cosphi1;
          siphi1 = Math.Sin(fi1);
          cosphi1 = Math.Cos(fi1);
          tanfi1 = siphi1 / cosphi1;
          tsqu = tanfi1 * tanfi1;
          // rho2 is √(1−e²·sin²φ1); rho is the prime vertical radius and R1 the meridian radius,
          // a(1−e²)/rho2³.
          double rho2 = Math.Sqrt(1 - es2 * (siphi1 * siphi1));
          rho = Cass_a / rho2;
          double R1 = rho * One_Minus_es2 / (rho2 * rho2);
          // X is the easting offset in units of rho, the ratio that the series in powers of X
          // expects.
          X = x / rho;
          dsqu = X * X;
          dpow3 = dsqu * X;
          dpow4 = dpow3 * X;
          dpow5 = dpow4 * X;
          Eins_3tsqu = (1 + 3 * tsqu);
          breite = fi1 - rho * tanfi1 / R1 * (dsqu / 2 - Eins_3tsqu * dpow4 / 24);
          Global.BreiteCheck(ref breite);
          laenge = Cass_Origin_Long + (X - (tsqu * dpow3) / 3 + Eins_3tsqu * tsqu * dpow5 / 15) / cosphi1;
          Global.LaengeCheck(ref laenge);
          // Kept for the ±4° check after the branch.
          lamdif = laenge-Cass_Origin_Long;
        }
        #endregion
        }
        else
        {
        #region *************************Vorwaerts_Rechnung*************************
        double sinphi, cosphi, tanphi, glied0, glied2, glied4, A2, A3, A4, A5, C, rho2, tsqu, A;
        double M, glied6;
        double ost, nordGlied;
        cosphi = Math.Cos(breite);
        sinphi = Math.Sin(breite);
        tanphi = sinphi/cosphi;
        // Forward: lamdif is the longitude difference to the central meridian, also used later for
        // the ±4° check.
        lamdif = laenge - Cass_Origin_Long;
        // Within ±π also across the antimeridian.
        Global.LaengeCheck(ref lamdif);
        //Querkrümmungsradius der Erde
        rho2 = Math.Sqrt(1d - es2 * sinphi * sinphi);
        double rho = Cass_a / rho2;

        tsqu = tanphi * tanphi;
        //Short Hands
        A=lamdif * cosphi;
        A2 = A * A;
        A3 = A * A2;
        A4 = A * A3;
        A5 = A * A4;
        // C is e²·cos²φ/(1−e²), the second eccentricity squared times cos²φ.
        C = es2 * cosphi * cosphi / One_Minus_es2;
        // ost is the easting in ellipsoid units, before scaling back with einheit and adding the
        // false easting.
        ost = rho * (A - tsqu * A3 / 6 - (8 - tsqu + 8 * C) * (tsqu * A5 / 120));
        laenge = (ost / einheit) + Cass_False_Easting;

        glied0 = c0 * breite;
        glied2 = c1 * Math.Sin(2 * breite);
        glied4 = c2 * Math.Sin(4 * breite);
        glied6 = c3 * Math.Sin(6 * breite);
        // M is the meridian arc to the point from the same series as M0, so M − M0 is the arc
        // measured from the origin latitude.
        M = Cass_a * (glied0 - glied2 + glied4 - glied6);
        nordGlied = rho * tanphi * ((A2 / 2) + (5 - tsqu + 6 * C) * A4 / 24);
        breite = ((M - M0 + nordGlied) / einheit) + Cass_False_Northing;
        #endregion
      }
        // The result is kept but flagged when the point lies more than 4° from the central
        // meridian; for example lamdif = 0.1 rad is about 5.73° and appends the type name and that
        // degree value.
        if (Math.Abs(lamdif) > 4.0/180*Math.PI) Fehler.Append(PosTyp.Cassini_Soldner.ToString() + "\r\n")
          .AppendFormat(Global.nFEn, "(Lon - Lon_o) = {0} > +-4°\r\n", lamdif / (Math.PI / 180.0));
    }
      catch
      {
        Fehler.Append(PosTyp.Cassini_Soldner.ToString() + "\r\n");
        Fehler.Append(fehler ? Global.FehlerStr[2] : Global.FehlerStr[0]);
        // Any exception, including the one forced by fehler, leaves NaN in both coordinates.
        laenge = double.NaN;
        breite = double.NaN;
      }
    }
    #endregion
  }
}
