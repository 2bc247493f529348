/*
 * Builds a chain of conversion steps once for each pair of source and target positions, then runs
 * that chain for single points. Every step has the RechDel signature and is added to the multicast
 * delegate delRech. The steps therefore run in the order they were added, and each one sees,
 * through the ref parameters, the coordinates left by the step before it. The constructor adds the
 * source-side steps with their reverse flag set; Init then adds ellipsoid and datum changes, a
 * range check and the target-side steps. The Punkt overloads feed the input in and format or
 * return the result, sharing the steuer and switchkoo state set at construction.
 */
using System.Text;

namespace KooLibWin
{
  /// <summary>
  /// Diese Klasse übernimmt Koordinatenberechnung.
  /// </summary>
  public class Rech
  {
    /// <summary>
    /// Berechnungsdelegat.
    /// </summary>
    /// <param name="laengeX">Laengenwert.</param>
    /// <param name="breiteY">Breitenwert.</param>
    /// <param name="hoeheZ">Höhenwert.</param>
    /// <param name="fehler">Fehler.</param>
    /// <param name="zone">Zone.</param>
    /// <param name="steuer">Steuerung.</param>
    private delegate void RechDel(ref double laengeX, ref double breiteY, ref double hoeheZ, ref StringBuilder fehler,
      ref StringBuilder zone, ref Steuerung steuer);
    private RechDel delRech;
    /// <summary>
    /// Used only by the string overload of Punkt.
    /// </summary>
    private PosParse parse;
    /// <summary>
    /// Formats the result for the first Punkt overload.
    /// </summary>
    private PosToString tostring;
    /// <summary>
    /// Flags passed by ref to every step; set in the constructor and Init, with Offset changed on
    /// each Punkt call.
    /// </summary>
    private Steuerung steuer;
    /// <summary>
    /// When true, Punkt swaps the first two input values before the chain runs.
    /// </summary>
    private bool switchkoo;
    /// <summary>
    /// Erzeugt die Berechnungskette zum Umrechnen von Koordinaten der Quellposition
    /// in die Zielposition.
    /// Klasse arbeitet nach dem Prinzip EINGABE-Datum-Geo-Datum-AUSGABE.
    /// </summary>
    /// <param name="qpos">Quell Position.</param>
    /// <param name="zpos">Ziel Position.</param>
    public Rech(position qpos, position zpos)
    {
      parse = new PosParse(qpos);
      if ((qpos.Typ & PosTyp.Zone) == PosTyp.Zone) steuer |= Steuerung.QuellZ;
      // The source ellipsoid comes from the source datum, and every source-side step uses it.
      ellipsoid ell = Ellipsoid.Get(Datum.Get(qpos.Datum).Ellipsoid);
      switchkoo = (qpos.Typ & PosTyp.LNY_BEX) == PosTyp.LNY_BEX;
      // A masked value that matches no case adds no source step, so the chain then starts with the
      // steps from Init.
      switch (qpos.Typ & (PosTyp.Geodaet | PosTyp.Projiziert | PosTyp.Trans))
      {
        case PosTyp.KartGeoz:
          {
            // Geocentric input starts with geoZent built with the reverse flag.
            delRech = new RechDel(new geoZent(ell, true).Rech);
            break;
          }
        case PosTyp.Trans:
          // For Trans input, the Trans step runs first, followed by the inverse of the projection
          // whose position index is stored in Parameter[8].
          delRech = new RechDel(new Trans(qpos.Parameter, true).Rech);
          position transPos = Position.Get((int)qpos.Parameter[8]);
          if ((transPos.Typ & PosTyp.Transverse_Merca) == PosTyp.Transverse_Merca)
            delRech += new RechDel(new TMerc(ell, transPos.Parameter, true).Rech);
          else if ((transPos.Typ & PosTyp.Cassini_Soldner) == PosTyp.Cassini_Soldner)
            delRech += new RechDel(new Cassini(ell, transPos.Parameter, true).Rech);
          else if ((transPos.Typ & PosTyp.Krovak_occ) == PosTyp.Krovak_occ)
            delRech += new RechDel(new Krovak(ell, transPos.Parameter, true).Rech);
          else if ((transPos.Typ & PosTyp.Lamb_Conf_Coni) == PosTyp.Lamb_Conf_Coni)
            delRech += new RechDel(new LCC(ell, transPos.Parameter, true).Rech);
          else if ((transPos.Typ & PosTyp.Lamb_Az_Equ_Area) == PosTyp.Lamb_Az_Equ_Area)
            delRech += new RechDel(new LAEA(ell, transPos.Parameter, true).Rech);
          else if ((transPos.Typ & PosTyp.LokalKart) == PosTyp.LokalKart)
          { delRech += new RechDel(new Lokal(transPos.Parameter, true).Rech); delRech += new RechDel(new geoZent(ell, true).Rech); }
          else if ((transPos.Typ & PosTyp.Obliqu_Stereogra) == PosTyp.Obliqu_Stereogra)
            delRech += new RechDel(new OStereo(ell, transPos.Parameter, true).Rech);
          else if ((transPos.Typ & PosTyp.Polar_Stereogra) == PosTyp.Polar_Stereogra)
            delRech += new RechDel(new PolarStereo(ell, transPos.Parameter, true).Rech);
          else if ((transPos.Typ & PosTyp.Swissgrid) == PosTyp.Swissgrid)
            delRech += new RechDel(new Swissgrid(ell, transPos.Parameter, true).Rech);
          break;
        case PosTyp.InvTransWinkel:
        case PosTyp.InvTrans:
          // Both inverse kinds only flip the axis swap and add no step.
          switchkoo = !switchkoo;
          break;
        case PosTyp.InvTransWinkel_Inception:
          break;
        case PosTyp.Projiziert:
          {
            // Projection flags are tested in a fixed order and only the first match is used;
            // LokalKart adds Lokal followed by geoZent, both reversed.
            if ((qpos.Typ & PosTyp.Transverse_Merca) == PosTyp.Transverse_Merca)
              delRech = new RechDel(new TMerc(ell, qpos.Parameter, true).Rech);
            else if ((qpos.Typ & PosTyp.Cassini_Soldner) == PosTyp.Cassini_Soldner)
              delRech = new RechDel(new Cassini(ell, qpos.Parameter, true).Rech);
            else if ((qpos.Typ & PosTyp.Krovak_occ) == PosTyp.Krovak_occ)
              delRech = new RechDel(new Krovak(ell, qpos.Parameter, true).Rech);
            else if ((qpos.Typ & PosTyp.Lamb_Conf_Coni) == PosTyp.Lamb_Conf_Coni)
              delRech = new RechDel(new LCC(ell, qpos.Parameter, true).Rech);
            else if ((qpos.Typ & PosTyp.Lamb_Az_Equ_Area) == PosTyp.Lamb_Az_Equ_Area)
              delRech = new RechDel(new LAEA(ell, qpos.Parameter, true).Rech);
            else if ((qpos.Typ & PosTyp.LokalKart) == PosTyp.LokalKart)
            { delRech = new RechDel(new Lokal(qpos.Parameter, true).Rech); 
              delRech += new RechDel(new geoZent(ell, true).Rech); }
            else if ((qpos.Typ & PosTyp.Obliqu_Stereogra) == PosTyp.Obliqu_Stereogra)
              delRech = new RechDel(new OStereo(ell, qpos.Parameter, true).Rech);
            else if ((qpos.Typ & PosTyp.Polar_Stereogra) == PosTyp.Polar_Stereogra)
              delRech = new RechDel(new PolarStereo(ell, qpos.Parameter, true).Rech);
            else if ((qpos.Typ & PosTyp.Swissgrid) == PosTyp.Swissgrid)
              delRech = new RechDel(new Swissgrid(ell, qpos.Parameter, true).Rech);
            break;
          }
      }
      // Init must run after the source steps so that its steps are appended behind them.
      Init(qpos, zpos);
      tostring = new PosToString(zpos);
    }

    /// <summary>
    /// Appends the rest of the chain: a datum change through geocentric coordinates when the datums
    /// differ, a range check, and the target-side steps built with the forward flag.
    /// </summary>
    private void Init(position qpos, position zpos)
    {
      if ((zpos.Typ & PosTyp.Zone) == PosTyp.Zone) steuer |= Steuerung.ZielZ;
      if ((zpos.Typ & PosTyp.Universal) == PosTyp.Universal) steuer |= Steuerung.ZielU;
      ellipsoid qEll, zEll;
      datum qDat = Datum.Get(qpos.Datum);
      datum zDat = Datum.Get(zpos.Datum);
      qEll = Ellipsoid.Get(qDat.Ellipsoid);
      zEll = Ellipsoid.Get(zDat.Ellipsoid);
      // With the same datum there is no geocentric round trip and no DatumTrans.
      bool Datgleich = qpos.Datum == zpos.Datum;
      bool skip = false;
      if (!Datgleich)
      {
        // Moves into the geocentric X, Y, Z on which DatumTrans works.
        delRech += new RechDel(new geoZent(qEll, false).Rech);
        // The source datum's own transform is skipped when the target datum names the source as
        // its ZielDatum.
        if (zDat.ZielDatum != qpos.Datum)
          delRech += new RechDel(new DatumTrans(qDat, false).Rech);
        // If the source's ZielDatum is already the target, the datum change ends with the step
        // above.
        if (qDat.ZielDatum != zpos.Datum)
        {
          // When both datums share a ZielDatum, the chain goes forward to it with the source
          // transform and back with the inverse of the target's.
          if (zDat.ZielDatum == qDat.ZielDatum)
            delRech += new RechDel(new DatumTrans(zDat, true).Rech);
          else
          {
            // Otherwise the chain follows the ZielDatum links from the source and applies each
            // forward transform, until one reaches the target datum or the target's ZielDatum; the
            // loop has no other exit.
            do
            {
              datum tranDat = Datum.Get(qDat.ZielDatum);
              delRech += new RechDel(new DatumTrans(tranDat, false).Rech);
              if (tranDat.ZielDatum == zpos.Datum) break;
              if (tranDat.ZielDatum == zDat.ZielDatum)
              { delRech += new RechDel(new DatumTrans(zDat, true).Rech); break; }
              qDat = tranDat;
            }
            while (true);
          }
        }
        // A local Cartesian target keeps the geocentric values and also skips the range check;
        // skip later stops the target side from converting a second time.
        if ((zpos.Typ & PosTyp.LokalKart) == PosTyp.LokalKart) skip = true;
        else delRech += new RechDel(new geoZent(zEll, true).Rech);
      }
      if (!skip)
        delRech += new RechDel(new BereichCheck(zDat, zpos).Rech);
      // Target steps follow the same cases as the source side, in the forward direction.
      switch (zpos.Typ & (PosTyp.Geodaet | PosTyp.Projiziert | PosTyp.Trans))
      {
        case PosTyp.KartGeoz:
          {
            if (!skip) delRech += new RechDel(new geoZent(zEll, false).Rech);
            break;
          }
        case PosTyp.Trans:
          {
            // For a Trans target, the projection from Parameter[8] runs first and the Trans step
            // runs last.
            position proj = Position.Get((int)zpos.Parameter[8]);
            if ((proj.Typ & PosTyp.Transverse_Merca) == PosTyp.Transverse_Merca)
              delRech += new RechDel(new TMerc(zEll, proj.Parameter, false).Rech);
            else if ((proj.Typ & PosTyp.Cassini_Soldner) == PosTyp.Cassini_Soldner)
              delRech += new RechDel(new Cassini(zEll, proj.Parameter, false).Rech);
            else if ((proj.Typ & PosTyp.Krovak_occ) == PosTyp.Krovak_occ)
              delRech += new RechDel(new Krovak(zEll, proj.Parameter, false).Rech);
            else if ((proj.Typ & PosTyp.Lamb_Conf_Coni) == PosTyp.Lamb_Conf_Coni)
              delRech += new RechDel(new LCC(zEll, proj.Parameter, false).Rech);
            else if ((proj.Typ & PosTyp.Lamb_Az_Equ_Area) == PosTyp.Lamb_Az_Equ_Area)
              delRech += new RechDel(new LAEA(zEll, proj.Parameter, false).Rech);
            else if ((proj.Typ & PosTyp.LokalKart) == PosTyp.LokalKart)
            { if (!skip) delRech += new RechDel(new geoZent(zEll, false).Rech); delRech += new RechDel(new Lokal(proj.Parameter, false).Rech); }
            else if ((proj.Typ & PosTyp.Obliqu_Stereogra) == PosTyp.Obliqu_Stereogra)
              delRech += new RechDel(new OStereo(zEll, proj.Parameter, false).Rech);
            else if ((proj.Typ & PosTyp.Polar_Stereogra) == PosTyp.Polar_Stereogra)
              delRech += new RechDel(new PolarStereo(zEll, proj.Parameter, false).Rech);
            else if ((proj.Typ & PosTyp.Swissgrid) == PosTyp.Swissgrid)
              delRech += new RechDel(new Swissgrid(zEll, proj.Parameter, false).Rech);
            delRech += new RechDel(new Trans(zpos.Parameter, false).Rech);
            break;
          }
        // No target steps for the inverse kinds.
        case PosTyp.InvTransWinkel:
        case PosTyp.InvTrans:
          break;
        case PosTyp.InvTransWinkel_Inception:
          break;
        case PosTyp.Projiziert:
          {
            if ((zpos.Typ & PosTyp.Transverse_Merca) == PosTyp.Transverse_Merca)
            {
              delRech += new RechDel(new TMerc(zEll, zpos.Parameter, false).Rech);
            }
            else if ((zpos.Typ & PosTyp.Cassini_Soldner) == PosTyp.Cassini_Soldner)
            {
              delRech += new RechDel(new Cassini(zEll, zpos.Parameter, false).Rech);
            }
            else if ((zpos.Typ & PosTyp.Krovak_occ) == PosTyp.Krovak_occ)
              delRech += new RechDel(new Krovak(zEll, zpos.Parameter, false).Rech);
            else if ((zpos.Typ & PosTyp.Lamb_Conf_Coni) == PosTyp.Lamb_Conf_Coni)
              delRech += new RechDel(new LCC(zEll, zpos.Parameter, false).Rech);
            else if ((zpos.Typ & PosTyp.Lamb_Az_Equ_Area) == PosTyp.Lamb_Az_Equ_Area)
              delRech += new RechDel(new LAEA(zEll, zpos.Parameter, false).Rech);
            else if ((zpos.Typ & PosTyp.LokalKart) == PosTyp.LokalKart)
            {
              // With skip set the values are already geocentric, so geoZent is left out before
              // Lokal.
              if (!skip) delRech += new RechDel(new geoZent(zEll, false).Rech);
              delRech += new RechDel(new Lokal(zpos.Parameter, false).Rech);
            }
            else if ((zpos.Typ & PosTyp.Obliqu_Stereogra) == PosTyp.Obliqu_Stereogra)
              delRech += new RechDel(new OStereo(zEll, zpos.Parameter, false).Rech);
            else if ((zpos.Typ & PosTyp.Polar_Stereogra) == PosTyp.Polar_Stereogra)
              delRech += new RechDel(new PolarStereo(zEll, zpos.Parameter, false).Rech);
            else if ((zpos.Typ & PosTyp.Swissgrid) == PosTyp.Swissgrid)
              delRech += new RechDel(new Swissgrid(zEll, zpos.Parameter, false).Rech);
            break;
          }
      }
    }

    /// <summary>
    /// Methode zum Rechnen - nimmt die übergebenen Daten entgegen.
    /// </summary>
    /// <param name="input">Koordinaten zur Berechnung.</param>
    /// <param name="Daten">Ausgegebene Koordinaten.</param>
    /// <param name="offset">Wird ein Offset gesetzt.</param>
    /// <param name="nachkomma">Anzahl der Nachkommastellen.</param>
    /// <returns>Fehlerbehafteter Rückgabestring.</returns>
    public string Punkt(double[] input, out string[] Daten, bool offset, int nachkomma)
    {
      StringBuilder zone = new StringBuilder();
      // Offset is set when requested; otherwise XOR clears it, and it runs only when the flag is
      // present, so it cannot set the flag by mistake.
      if (offset) steuer |= Steuerung.Offset; else if ((steuer & Steuerung.Offset) == Steuerung.Offset) steuer ^= Steuerung.Offset;
      StringBuilder fehler = new StringBuilder();
      double[] var;
      // The third value starts at 0.0; for example, input {a, b} with switchkoo set becomes {b, a,
      // 0.0}.
      if (switchkoo) var = new double[3] { input[1], input[0], 0.0 }; else var = new double[3] { input[0], input[1], 0.0 };
      // Runs the whole chain once; messages from every step accumulate in fehler.
      delRech(ref var[0], ref var[1], ref var[2], ref fehler, ref zone, ref steuer);
      Daten = tostring.ToString(var, zone, steuer, nachkomma);
      // An empty string means no step appended a message.
      return fehler.ToString();
    }

    /// <summary>
    /// Methode zum Rechnen - gibt die Ergebniskoordinaten in output zurück.
    /// </summary>
    /// <param name="input">Gegebene Koordinaten.</param>
    /// <param name="output">Ergebniskoordinaten.</param>
    /// <param name="offset">Wird ein Offset gesetzt.</param>
    /// <returns>Fehlerbehafteter Rückgabestring.</returns>
    public string Punkt(double[] input, out double[] output, bool offset)
    {
      StringBuilder zone = new StringBuilder();
      if (offset) steuer |= Steuerung.Offset; else if ((steuer & Steuerung.Offset) == Steuerung.Offset) steuer ^= Steuerung.Offset;
      StringBuilder fehler = new StringBuilder();
      double[] var;
      if (switchkoo) var = new double[3] { input[1], input[0], 0.0 }; else var = new double[3] { input[0], input[1], 0.0 };
      delRech(ref var[0], ref var[1], ref var[2], ref fehler, ref zone, ref steuer);
      // Only the first two values are returned; the third stays internal.
      output = new double[2] { var[0], var[1] };
      return fehler.ToString();
    }

    /// <summary>
    /// Methode zum Rechnen aus Koordinatenstrings.
    /// </summary>
    /// <param name="Daten">Gegebene Koordinaten.</param>
    /// <param name="output">Ergebniskoordinaten.</param>
    /// <returns>Fehlerbehafteter Rückgabestring.</returns>
    public string Punkt(string[] Daten, out double[] output)
    {
      // String input always runs without Offset.
      if ((steuer & Steuerung.Offset) == Steuerung.Offset) steuer ^= Steuerung.Offset;
      StringBuilder zone;
      StringBuilder fehler = new StringBuilder();
      // parse supplies the values and the zone; output must hold at least three entries, because
      // all three are passed to the chain.
      output = parse.Parse(Daten, out zone, ref steuer, ref fehler);
      delRech(ref output[0], ref output[1], ref output[2], ref fehler, ref zone, ref steuer);
      return fehler.ToString();
    }
  }
}
