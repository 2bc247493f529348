/*
 * Converts between geodetic coordinates in radians and polar stereographic grid coordinates for
 * either pole. The constructor picks one of two scalings: mc and tc for an origin latitude away
 * from a pole, e4 at a pole; Rech applies whichever was set. Southern points are mirrored through
 * the equator, passed through the northern formulas and mirrored back. Steuerung flags given to
 * Rech mark southern grid input and, for geodetic input, switch on a latitude range check and a
 * one-letter zone output.
 */
using System;
using System.Text;

namespace KooLibWin
{
    class PolarStereo
    {
        private double Polar_a, Polar_f, es, es_OVER_2, mc, tc, e4, Polar_a_mc, two_Polar_a;
        private double Polar_Origin_Lat, Polar_Origin_Long, Polar_False_Easting, Polar_False_Northing;
        private bool fehler, rueckwaerts;
        private double einheit;

        /// <summary>
        /// parameter holds the unit divisor, the origin latitude, the origin longitude, the false
        /// easting and the false northing. Any exception sets fehler.
        /// </summary>
        internal PolarStereo(ellipsoid ell, double[] parameter, bool rueckwaerts)
        {
            try
            {
                this.rueckwaerts = rueckwaerts;
                Polar_a = ell.a;
                two_Polar_a = 2 * Polar_a;
                Polar_f = ell.f;
                einheit = parameter[0];
                Polar_Origin_Lat = parameter[1];
                Polar_Origin_Long = parameter[2];
                Polar_False_Easting = parameter[3];
                Polar_False_Northing = parameter[4];
                es = ell.e;
                es_OVER_2 = es / 2.0;
                // An origin latitude within 1e-13 of ±π/2 counts as the pole. Otherwise t equals
                // tc at that latitude, so rho = a·mc·t/tc there equals a·mc, the radius of that
                // parallel.
                if (Math.Abs(Math.Abs(Polar_Origin_Lat) - (Math.PI / 2.0)) > 0.0000000000001)
                {
                    double k1 = Math.Sin(Polar_Origin_Lat);
                    double esin = es * k1;
                    double k5 = Math.Pow((1.0 - esin) / (1.0 + esin), es_OVER_2);
                    double k0 = Math.Cos(Polar_Origin_Lat);
                    mc = k0 / Math.Sqrt(1.0 - esin * esin);
                    Polar_a_mc = Polar_a * mc;
                    tc = Math.Tan(Math.PI / 4.0 - Polar_Origin_Lat / 2.0) / k5;
                }
                else
                {
                    double es1 = 1.0 + es;
                    double es2 = 1.0 - es;
                    // At a polar origin rho is computed as 2a·t/e4 instead.
                    e4 = Math.Sqrt(Math.Pow(es1, es1) * Math.Pow(es2, es2));
                }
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
                double lambdaO = Polar_Origin_Long;
                bool suedl = false;
                if (fehler)
                {
                    throw new Exception();
                }
                if (rueckwaerts)
                {
                    double Lat = 0.0;
                    // Grid input carries no hemisphere, so QuellS decides it. lambdaO is negated
                    // because longitudes are mirrored together with the point.
                    if ((steuer & Steuerung.QuellS) == Steuerung.QuellS)
                    {
                        suedl = true;
                        lambdaO = -lambdaO;
                    }
                    double xN = (breite - Polar_False_Northing) * einheit;
                    double yE = (laenge - Polar_False_Easting) * einheit;
                    // The false origin is the pole. It yields π/2 and lambdaO; in the south these
                    // become −π/2 and, after the double negation, the stored origin longitude.
                    if (xN == 0.0 && yE == 0.0)
                    {
                        breite = Math.PI / 2.0;
                        laenge = lambdaO;
                    }
                    else
                    {
                        if (suedl)
                        {
                            xN *= -1.0;
                            yE *= -1.0;
                        }
                        double ki = Math.Sqrt(yE * yE + xN * xN);
                        double TempPhi;
                        if (Math.Abs(Math.Abs(Polar_Origin_Lat) - (Math.PI / 2.0)) > 0.0000000001)
                        {
                            // TempPhi is t, recovered from the distance ki to the pole by
                            // inverting rho.
                            TempPhi = ki * tc / Polar_a_mc;
                        }
                        else
                        {
                            TempPhi = ki * e4 / two_Polar_a;
                        }
                        // The start value is the spherical solution. Each pass re-evaluates the
                        // ellipsoid factor at the previous estimate until two estimates differ by
                        // at most 1e-13; after about 31 passes it stops and appends the residual
                        // to Fehler.
                        double Phi = Math.PI / 2.0 - (2.0 * Math.Atan((TempPhi)));
                        int i = 0;
                        while (true)
                        {
                            Lat = Phi;
                            double sin_lat = Math.Sin(Phi);
                            double EsSin = es * sin_lat;
                            double einse = Math.Pow((1.0 - EsSin) / (1.0 + EsSin), es_OVER_2);
                            Phi = Math.PI / 2.0 - (2.0 * Math.Atan(TempPhi * einse));
                            if (!(Math.Abs(Phi - Lat) > 0.0000000000001)) break;
                            if (i++ >= 30) break;
                        }
                        if (i >= 30)
                        {
                            Fehler.Append(PosTyp.Polar_Stereogra.ToString() + "\r\n").AppendFormat(Global.nFEn, Global.FehlerStr[1], Math.Abs(Phi - Lat));
                        }
                        breite = Phi;
                        // Atan2 with −xN measures longitude from the negative northing axis,
                        // matching the forward y = −rho·cos dL.
                        laenge = lambdaO + Math.Atan2(yE, -xN);
                    }
                    if (suedl)
                    {
                        breite *= -1.0;
                        laenge *= -1.0;
                    }
                    Global.LaengeCheck(ref laenge);
                    Global.BreiteCheck(ref breite);
                }
                else
                {
                    // In the forward direction the sign of breite alone selects the hemisphere.
                    if (breite < 0.0)
                    {
                        suedl = true;
                        lambdaO = -lambdaO;
                    }
                    // With ZielU, latitudes below 83.5 north, or above −79.5 south, both scaled by
                    // Global.gradrad, are rejected. The throw reaches the catch, so Fehler gets
                    // both messages and the outputs become NaN.
                    if ((steuer & Steuerung.ZielU) == Steuerung.ZielU)
                    {
                        if (suedl)
                        {
                            if (breite > -79.5 * Global.gradrad)
                            {
                                Fehler.Append(PosTyp.Polar_Stereogra.ToString() + "\r\n").Append("Breite zu Groß\r\n");
                                throw new Exception();
                            }
                        }
                        else
                        {
                            if (breite < 83.5 * Global.gradrad)
                            {
                                Fehler.Append(PosTyp.Polar_Stereogra.ToString() + "\r\n").Append("Breite zu Klein\r\n");
                                throw new Exception();
                            }
                        }
                    }
                    // At either pole the result is the false origin itself, and no zone letter is
                    // written, even with ZielU.
                    if (Math.Abs(Math.Abs(breite) - (Math.PI / 2.0)) < 0.0000000000001)
                    {
                        laenge = Polar_False_Easting;
                        breite = Polar_False_Northing;
                    }
                    else
                    {
                        if (suedl)
                        {
                            laenge *= -1.0;
                            breite *= -1.0;
                        }
                        // One shift of 2π brings dL into ±π for inputs less than a turn apart. For
                        // example, laenge 3 and lambdaO −3 give 6 − 2π ≈ −0.283.
                        double dL = laenge - lambdaO;
                        if (dL > Math.PI)
                        {
                            dL -= 2 * Math.PI;
                        }
                        if (dL < -Math.PI)
                        {
                            dL += 2 * Math.PI;
                        }
                        double sinLat = Math.Sin(breite);
                        double arg = es * sinLat;
                        double n = Math.Pow((1.0 - arg) / (1.0 + arg), es_OVER_2);
                        // ts uses the same formula as tc, so rho is 0 at the pole and grows toward
                        // lower latitudes.
                        double ts = Math.Tan(Math.PI / 4.0 - breite / 2) / n;
                        double rho;
                        if (Math.Abs(Math.Abs(Polar_Origin_Lat) - (Math.PI / 2.0)) > 0.0000000000001)
                        {
                            rho = (Polar_a_mc * ts / tc);
                        }
                        else
                        {
                            rho = (two_Polar_a * ts / e4);
                        }
                        // In the north y = −rho·cos dL. For the mirrored southern point, x is
                        // negated back and y = +rho·cos dL.
                        laenge = (rho * Math.Sin(dL));
                        if (suedl)
                        {
                            laenge *= -1.0;
                            breite = rho * Math.Cos(dL);
                        }
                        else
                        {
                            breite = -rho * Math.Cos(dL);
                        }
                        if ((steuer & Steuerung.ZielU) == Steuerung.ZielU)
                        {
                            // A new one-character builder replaces the caller's zone through ref.
                            // The letter comes from the sign of x before the false easting is
                            // added: A or B in the south, Y or Z in the north, for negative or
                            // non-negative x.
                            zone = new StringBuilder(1);
                            if (suedl)
                            {
                                if (laenge < 0.0)
                                {
                                    zone.Append('A');
                                }
                                else
                                {
                                    zone.Append('B');
                                }
                            }
                            else
                            {
                                if (laenge < 0.0)
                                {
                                    zone.Append('Y');
                                }
                                else
                                {
                                    zone.Append('Z');
                                }
                            }
                        }
                        // Unit scaling and the false origin are applied last, after the zone
                        // letter has read the sign of x.
                        laenge = laenge / einheit + Polar_False_Easting;
                        breite = breite / einheit + Polar_False_Northing;
                    }
                }
            }
            catch
            {
                // Handles a failed construction, a rejected latitude or any other exception; both
                // outputs become NaN.
                Fehler.Append(PosTyp.Polar_Stereogra.ToString() + "\r\n").Append(fehler ? Global.FehlerStr[2] : Global.FehlerStr[0]);
                laenge = double.NaN;
                breite = double.NaN;
            }
        }
    }
}
