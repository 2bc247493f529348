using System;
using System.Text;

namespace KooLibWin
{
  internal class Cassini
  {
    #region Konstruktor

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
        // Series in e² for the meridian arc. foo and bar are partial terms shared by c1 and c2.
        double foo = (45d * es6) / 1024;
        double bar = 3 * es4;
        c0 = 1 - es2 / 4 - bar / 64 - 5 * es6 / 256;
        c1 = 3 * es2 / 8 + bar / 32 + foo;
        c2 = 15 * es4 / 256 + foo;
        c3 = 35 * es6 / 3072;
        double ziad, logi, cosi, two_r;
        ziad = c0 * Cass_Origin_Lat;
        logi = c1 * Math.Sin(2 * Cass_Origin_Lat);
        cosi = c2 * Math.Sin(4 * Cass_Origin_Lat);
        two_r = c3 * Math.Sin(6 * Cass_Origin_Lat);
        // M0 is the meridian arc from the equator to the origin latitude. The forward step
        // subtracts it, the inverse step adds it back.
        M0 = Cass_a * (ziad - logi + cosi - two_r);
        One_Minus_es2 = 1 - es2;
        double xfoo = Math.Sqrt(One_Minus_es2);
        // bazf is e1 = (1-√(1-e²))/(1+√(1-e²)), used by the footpoint-latitude series a0 to a3.
        double bazf = (1 - xfoo) / (1 + xfoo);
        double bxxg = bazf * bazf;
        double bxxh = bxxg * bazf;
        double bxxi = bxxh * bazf;
        a0 = 3 * bazf / 2 - 27 * bxxh / 32;
        a1 = 21 * bxxg / 16 - 55 * bxxi / 32;
        a2 = 151 * bxxh / 96;
        a3 = 1097 * bxxi / 512;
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

    internal void Rech(ref double laenge, ref double breite, ref double dummy1, ref StringBuilder Fehler, ref StringBuilder zone, ref Steuerung steuer)
    {
      try
      {
        if (fehler) throw new Exception();
        double lamdif=0.0;
        if (rueckwaerts)
        {
        #region *************************Rueckwaerts_Rechnung*************************
        double cD, mu, x;
        double fi1;
        double u,r46;
        double rVal, expo;
        double s6;
        double X,oned_sqrt_es,I4_3;
        double tanfi1,tsqu;
        double dsqu, dpow3,dpow4,dpow5;
        cD = (breite - Cass_False_Northing)*einheit;
        x = (laenge - Cass_False_Easting)*einheit;
        rVal = M0 + cD;
        mu = rVal / (Cass_a * c0);
        u = a0 * Math.Sin(2 * mu);
        r46 = a1 * Math.Sin(4 * mu);
        expo = a2 * Math.Sin(6 * mu);
        s6 = a3 * Math.Sin(8 * mu);
        fi1 = mu + u + r46 + expo + s6;
        // Within about 1e-6 rad of a pole the series divides by cos ≈ 0. The pole is returned with
        // the origin longitude instead.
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
          double gefoo = Math.Sqrt(1 - es2 * (siphi1 * siphi1));
          oned_sqrt_es = Cass_a / gefoo;
          double geU = oned_sqrt_es * One_Minus_es2 / (gefoo * gefoo);
          X = x / oned_sqrt_es;
          dsqu = X * X;
          dpow3 = dsqu * X;
          dpow4 = dpow3 * X;
          dpow5 = dpow4 * X;
          I4_3 = (1 + 3 * tsqu);
          // Series terms come from the footpoint latitude fi1 and are only valid close to the
          // central meridian.
          breite = fi1 - oned_sqrt_es * tanfi1 / geU * (dsqu / 2 - I4_3 * dpow4 / 24);
          Global.BreiteCheck(ref breite);
          laenge = Cass_Origin_Long + (X - (tsqu * dpow3) / 3 + I4_3 * tsqu * dpow5 / 15) / cosphi1;
          Global.LaengeCheck(ref laenge);
          // lamdif is set only here on the inverse path. At the poles it stays 0 and no distance
          // warning is issued.
          lamdif = laenge-Cass_Origin_Long;
        }
        #endregion
        }
        else
        {
        #region *************************Vorwaerts_Rechnung*************************
        double sinphi, cosphi, tanphi, d, dy2, ad2, lambp2p2, lambp3, lambp4, lambp5, P22, rho2, geCl2, lamb2;
        double M, rr46;
        double verhaeltnink, U;
        cosphi = Math.Cos(breite);
        sinphi = Math.Sin(breite);
        tanphi = sinphi/cosphi;
        lamdif = laenge - Cass_Origin_Long;
        // Within ±π also across the antimeridian.
        Global.LaengeCheck(ref lamdif);
        //Querkrümmungsradius der Erde
        rho2 = Math.Sqrt(1d - es2 * sinphi * sinphi);
        double rho = Cass_a / rho2;

        geCl2 = tanphi * tanphi;
        //Short Hands
        lamb2=lamdif * cosphi;
        lambp2p2 = lamb2 * lamb2;
        lambp3 = lamb2 * lambp2p2;
        lambp4 = lamb2 * lambp3;
        lambp5 = lamb2 * lambp4;
        P22 = es2 * cosphi * cosphi / One_Minus_es2;
        // Easting series in A = Δλ·cosφ up to the fifth power. It loses accuracy far from the
        // central meridian.
        verhaeltnink = rho * (lamb2 - geCl2 * lambp3 / 6 - (8 - geCl2 + 8 * P22) * (geCl2 * lambp5 / 120));
        laenge = (verhaeltnink / einheit) + Cass_False_Easting;

        d = c0 * breite;
        dy2 = c1 * Math.Sin(2 * breite);
        ad2 = c2 * Math.Sin(4 * breite);
        rr46 = c3 * Math.Sin(6 * breite);
        M = Cass_a * (d - dy2 + ad2 - rr46);
        U = rho * tanphi * ((lambp2p2 / 2) + (5 - geCl2 + 6 * P22) * lambp4 / 24);
        breite = ((M - M0 + U) / einheit) + Cass_False_Northing;
        #endregion
      }
        // More than 4° from the central meridian adds a warning but keeps the result. For example,
        // 5° would report "(Lon - Lon_o) = 5".
        if (Math.Abs(lamdif) > 4.0/180*Math.PI) Fehler.Append(PosTyp.Cassini_Soldner.ToString() + "\r\n")
          .AppendFormat(Global.nFEn, "(Lon - Lon_o) = {0} > +-4°\r\n", lamdif / (Math.PI / 180.0));
    }
      catch
      {
        Fehler.Append(PosTyp.Cassini_Soldner.ToString() + "\r\n");
        Fehler.Append(fehler ? Global.FehlerStr[2] : Global.FehlerStr[0]);
        laenge = double.NaN;
        breite = double.NaN;
      }
    }
    #endregion
  }
}
