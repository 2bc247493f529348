/*
 * Applies a plane transformation with six coefficients plus a height shift, and fits such
 * coefficients from point pairs. Trans takes the seven values after para[0] and uses them either
 * as given or, for the backward direction, turns them into their inverse; Rech then maps x and y
 * and shifts z in place. The nested Kart keeps parallel lists of source points and matching target
 * points and converts the targets into its own position system with Rech objects. It refits
 * Parameter after every add, removal or system change, and its Rech method maps a point with the
 * fitted values and converts it to a requested position.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq; 
using KooLibWin;
using static KooLibWin.Position;
using static KooLibWin.Global;

namespace KooLibWin
{
    public class Trans
    {
        #region Klassenvariablen,  Konstruktor

        /// <summary>
        /// Parameter layout: [0] and [1] are the shift, [2], [3] the x row and [4], [5] the y row,
        /// used as x' = [0] + [2]x − [3]y and y' = [1] + [4]y + [5]x; [6] is the height shift.
        /// </summary>
        double[] Parameter;
        bool rueckwaerts, fehler;

        /// <summary>
        /// Parameter für VorwaertsTransformation berechnen oder einlesen
        /// RueckwaertsTransformation
        /// </summary>
        /// <param name="para">Transformationsparameter</param>
        /// <param name="rueckwaerts">voraerts: false; rueckwaerts: true</param>
        public Trans(double[] para, bool rueckwaerts)
        {
            try
            {
                double[] trans = new double[7];
                // para[0] is skipped; para needs at least eight values, otherwise the copy throws
                // and fehler is set.
                Array.Copy(para, 1, trans, 0, 7);

                if (this.rueckwaerts = rueckwaerts)
                {
                    Parameter = new double[7];

                    // The inverse coefficients divide by the determinant
                    // trans[2]*trans[4]+trans[3]*trans[5]. A zero determinant gives infinities,
                    // not an exception, so fehler stays false. The inverse shift is built from
                    // the inverse coefficients.
                    Parameter[2] = trans[4] / (trans[2] * trans[4] + trans[3] * trans[5]);
                    Parameter[3] = -trans[3] / (trans[2] * trans[4] + trans[3] * trans[5]);
                    Parameter[4] = trans[2] / (trans[2] * trans[4] + trans[3] * trans[5]);
                    Parameter[5] = -trans[5] / (trans[2] * trans[4] + trans[3] * trans[5]);
                    // For example, a pure shift of (10, 20) with [2]=[4]=1 and [3]=[5]=0 gives
                    // determinant 1 and the inverse shift (−10, −20).
                    Parameter[0] = -(Parameter[2] * trans[0]) + Parameter[3] * trans[1];
                    Parameter[1] = -(Parameter[5] * trans[0]) - Parameter[4] * trans[1];
                    // Inverting the height shift only needs its sign flipped.
                    Parameter[6] = -trans[6];
                }
                else
                    Parameter = trans;
            }
            catch { fehler = true; }
        }

        #endregion

        #region Vorwaertsrechnung

        /// <summary>
        /// TransformationsBerechnung
        /// </summary>
        /// <param name="x">Wert/Ergebnis</param>
        /// <param name="y">Wert/Ergebnis</param>
        /// <param name="z">Wert/Ergebnis</param>
        /// <param name="Fehler">Fehler/Massage</param>

		public void Rech (ref double x, ref double y, ref double z, ref StringBuilder Fehler, ref StringBuilder dummy3, ref Steuerung dummy4)
        {
            try
            {
                if (fehler)
                    throw new Exception();

                double[] r;

    				// -------------------------------

                r = new double[2] {x, y};

                // Both new values use the old x and y, kept in r.
                x = Parameter[0] + Parameter[2] * r[0] - Parameter[3] * r[1];
                y = Parameter[1] + Parameter[4] * r[1] + Parameter[5] * r[0];
                z = Parameter[6] + z;
            }
            catch
            {
                Fehler.Append(PosTyp.Trans.ToString() + "\r\n")
                      .Append(fehler ? FehlerStr[2] : FehlerStr[0]);
                x = y = z = Double.NaN;
            }
        }
        #endregion

        #region Kartesische Koordinaten

        /// <summary>
        /// The lists xy, XY, sXYl, XYpos and aktiv share indices: entry i in each belongs to the
        /// same point, and Add and RemoveAt change all five together.
        /// </summary>
        public class Kart
        {
            public int count { get { return xy.Count; } }
            public List<double[]> xy = new List<double[]>();
            public List<double[]> XY = new List<double[]>();
            public List<string[]> sXYl = new List<string[]>();
            public List<position> XYpos = new List<position>();
            public List<bool> aktiv = new List<bool>();
            /// <summary>
            /// v holds, per point, the residual of target minus transformed source; it is filled
            /// only when two or more points are active.
            /// </summary>
            public double[,] v;
            public double[] Parameter;
            /// <summary>
            /// aktcount is the number of points with aktiv true at the last fit.
            /// </summary>
            public int aktcount;
            position kartpos;

            public Kart(position kartpos)
            {
                this.kartpos = kartpos;
            }

            /// <summary>
            /// sxy is the source point; sXY holds the target strings, with the coordinates at [1]
            /// and [2], and sXYpos is their system. Targets in another system or datum than kartpos
            /// are converted first. Returns the result of the refit.
            /// </summary>
            public bool Add(double[] sxy, string[] sXY, position sXYpos)
            {
                xy.Add(sxy);
                XYpos.Add(sXYpos);
                sXYl.Add(sXY);
                aktiv.Add(true);
                double[] ir;

                if (sXYpos.ID != kartpos.ID || sXYpos.Datum != kartpos.Datum)
                {
                    Rech koo = new Rech(sXYpos, kartpos);
                    koo.Punkt(sXY, out ir);
                }
                else
                {
                    ir = new double[] { Parse(sXY[1]), Parse(sXY[2]) };
                }

                XY.Add(new double[] { ir[0], ir[1] });

                return ParaRech();
            }
            public void KartPosChange (position neupos)
            {
                // Only a change of ID or datum triggers the rebuild; XY is recreated from the
                // stored strings and their own systems, while xy is kept.
                if (neupos.ID != kartpos.ID || neupos.Datum != kartpos.Datum)
                {
                    kartpos = neupos;
                    XY.Clear();
                    for (int i = 0; i < sXYl.Count; i++)
                    {
                        double[] xy;
                        Rech koo = new Rech(XYpos[i], kartpos);
                        koo.Punkt(sXYl[i], out xy);
                        XY.Add(new double[] { xy[0], xy[1] });
                    }
                    ParaRech();
                }
            }
            public void RemoveAt(int index)
            {
                xy.RemoveAt(index);
                XY.RemoveAt(index);
                XYpos.RemoveAt(index);
                sXYl.RemoveAt(index);
                aktiv.RemoveAt(index);

                ParaRech();
            }
            /// <summary>
            /// Maps a source point with the fitted values, writing the result into rxy, and returns
            /// four strings with x and y at [1] and [2]. The point is converted to zpos when its ID
            /// or datum differs from kartpos. Any exception leaves NaN in rxy and in the strings.
            /// </summary>
            public string[] Rech(double[] rxy, position zpos)
            {
                string[] pro;
                string[] xyz;
                
                try
                {
                    double[] sxy;

                    // The source y is negated before use, as in the fit.
                    sxy = new double[2] { rxy[0],-rxy[1] };

                    rxy[0] = Parameter[0] + Parameter[2] * sxy[0] - Parameter[3] * sxy[1];
                    rxy[1] = Parameter[1] + Parameter[4] * sxy[1] + Parameter[5] * sxy[0];

                    if (zpos.ID != kartpos.ID || zpos.Datum != kartpos.Datum)
                    {
                        Rech koo = new Rech(kartpos, zpos);
                        koo.Punkt(new double[] { rxy[0], rxy[1], 0 }, out pro, false, 1);
                    }
                    else
                    {
                        pro = new string[] { "", Global.ToString(rxy[0], 1, 1, true), Global.ToString(rxy[1], 1, 1, true), "" };
                    }
                    xyz = pro;
                }
                catch
                {
                    rxy[0] = double.NaN;
                    rxy[1] = double.NaN;
                    xyz = new string[] { "", double.NaN.ToString(), double.NaN.ToString(), "" };
                }

                return xyz;
            }
            /// <summary>
            /// Refits Parameter from the active points: one point gives a shift, two (or points
            /// with no spread) a four-value similarity, three or more a full six-value
            /// least-squares fit about the centroids. Returns false if an exception reset
            /// Parameter.
            /// </summary>
            public bool ParaRech()
            {
                int i = 0;
                for (ushort j = 0; j != xy.Count; j++)
                {
                    if (aktiv[j])
                        i++;
                }
                aktcount = i;
                // Reset before fitting; index 6 stays 0, since no height shift is fitted.
                Parameter = new double[7] { 0, 0, 0, 1, 0, 1, 0 };
                v = new double[xy.Count, 2];

                bool fehlerfrei;
                try
                {
                    // With one active point, only a shift is fitted, from the active pair.
                    // Because y is flipped, the y shift adds xy[a][1]; for example, XY=(10,5) and
                    // xy=(2,3) give a shift of (8,8).
                    if (i == 1)
                    {
                        int a = aktiv.IndexOf(true);
                        Parameter[0] = XY[a][0] - xy[a][0];
                        Parameter[1] = XY[a][1] + xy[a][1];
                        Parameter[2] = 1;
                        Parameter[3] = 0;
                        Parameter[4] = 1;
                        Parameter[5] = 0;
                    }
                    else
                    {
                        double[,] x_xs = new double[xy.Count, 2];
                        double[,] X_Xs = new double[xy.Count, 2];
                        double xd = 0, yd = 0, Xd = 0, Yd = 0, xxs = 0, yys = 0, xys = 0, uv = 0, AB = 0, CE = 0, BC = 0;

                        ushort ii;
                        for (ii = 0; ii != xy.Count; ii++)
                        {
                            if (aktiv[ii])
                            {
                                xd += xy[ii][0];
                                yd -= xy[ii][1];
                                Xd += XY[ii][0];
                                Yd += XY[ii][1];
                            }
                        }

                        // With no active point these are 0/0, so the means and all coefficients
                        // become NaN.
                        xd /= i;
                        yd /= i;
                        Xd /= i;
                        Yd /= i;


                        for (ii = 0; ii != xy.Count; ii++)
                        {
                            if (aktiv[ii])
                            {
                                x_xs[ii, 0] = xy[ii][0] - xd;    //mit xd
                                x_xs[ii, 1] = -xy[ii][1] - yd;

                                X_Xs[ii, 0] = XY[ii][0] - Xd;    //mit Xd
                                X_Xs[ii, 1] = XY[ii][1] - Yd;

                                xxs += Math.Pow(x_xs[ii, 0], 2);
                                yys += Math.Pow(x_xs[ii, 1], 2);
                                xys += x_xs[ii, 0] * x_xs[ii, 1];
                                uv += x_xs[ii, 0] * X_Xs[ii, 0];
                                AB += x_xs[ii, 1] * X_Xs[ii, 1];
                                CE += x_xs[ii, 1] * X_Xs[ii, 0];
                                BC += x_xs[ii, 0] * X_Xs[ii, 1];
                            }
                        }

                        // B is the determinant of the normal equations; it is zero when the
                        // centered active source points lie on one line or coincide.
                        double B = xxs * yys - Math.Pow(xys, 2);

                        if (i == 2 || B == 0)
                        {
                            // Similarity fit: [2]=[4] and [3]=[5] are the cosine and sine parts of
                            // a scaled rotation, taken from sums over the centered coordinates.
                            Parameter[2] = (uv + AB) / (xxs + yys);
                            Parameter[3] = (BC - CE) / (xxs + yys);
                            Parameter[4] = Parameter[2];
                            Parameter[5] = Parameter[3];
                        }
                        else
                        {
                            // Each row is solved separately from the 2×2 normal equations, so x
                            // and y may scale differently and shear.
                            Parameter[2] = (uv * yys - CE * xys) / B;
                            Parameter[3] = (uv * xys - CE * xxs) / B;
                            Parameter[4] = (AB * xxs - BC * xys) / B;
                            Parameter[5] = (BC * yys - AB * xys) / B;
                        }

                        // The shift maps the source centroid (with negated y) onto the target
                        // centroid.
                        Parameter[0] = Xd - Parameter[2] * xd + Parameter[3] * yd;
                        Parameter[1] = Yd - Parameter[4] * yd - Parameter[5] * xd;

                        // Residuals are computed for all points, inactive ones too, so they also
                        // show how an excluded point fits.
                        for (ushort iii = 0; iii != xy.Count; iii++)
                        {
                            v[iii, 0] = (-Parameter[0] - Parameter[2] * xy[iii][0] + Parameter[3] * (-xy[iii][1])) + XY[iii][0];
                            v[iii, 1] = (-Parameter[1] - Parameter[4] * (-xy[iii][1]) - Parameter[5] * xy[iii][0]) + XY[iii][1];
                        }
                    }
                    fehlerfrei = true;
                }
                catch
                {
                    Parameter = new double[7] { 0, 0, 0, 1, 0, 1, 0 };
                    fehlerfrei = false;
                }

                return fehlerfrei;
            }
        }

        #endregion
    }
}
