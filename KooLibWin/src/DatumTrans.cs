using System.Text;
using KooLibWin;

namespace KooLibWin
{
  /// <summary>
  /// Klasse zum Transfomieren der Geozentrischen Koordinaten von einem Bezugssystem in ein anderes.
  /// </summary>
  internal class DatumTrans
  {
    #region Konstruktor

    /// <summary>
    /// The sign k turns the same small-angle formula into the backward shift. This inverse is only
    /// approximate, because the rotation is applied to the already-shifted coordinates.
    /// </summary>
    internal DatumTrans(datum dat, bool rueckwaerts)
    {
      //die Klasse DatumTrans trägt die beiden Verfahren der 3 und 7 Parameter Transfrormation
      this.rueckwaerts = rueckwaerts;
      dx = dat.dx; dy = dat.dy; dz = dat.dz; rx = dat.rx; ry = dat.ry; rz = dat.rz; m = dat.m;
    }
    #endregion
    #region Variablen
    private double dx, dy, dz, rx, ry, rz, m;
    private bool rueckwaerts;
    #endregion
    #region Methoden

    internal void Rech(ref double X, ref double Y, ref double Z,
      ref StringBuilder Fehler, ref StringBuilder zone, ref Steuerung steuer)
    {
      try
      {
        int k = rueckwaerts ? -1 : 1;
        // Small-angle rotation in radians with scale m as a fraction. For example, m = 1e-6 at X =
        // 6.4e6 m adds 6.4 m.
        double x = X + dx * k - rz * k * Y + ry * k * Z + m * k * X;
        double y = Y + dy * k + rz * k * X - rx * k * Z + m * k * Y;
        double z = Z + dz * k - ry * k * X + rx * k * Y + m * k * Z;
        X = x;
        Y = y;
        Z = z;
      }
      catch 
      {
        X = double.NaN;
        Y = double.NaN;
        Z = double.NaN;
        Fehler.Append("7 Parameter Transformation:\r\n").Append(Global.FehlerStr[0]);
      }
    }
    #endregion
  }
}
