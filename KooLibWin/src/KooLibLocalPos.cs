/*
 * Converts coordinate text to numbers and back for one position type, and runs a transverse
 * Mercator projection in both directions. PosParse and PosToString each read the type flags and
 * parameters of a position once in their constructors. From them they choose a projection kind,
 * which input column holds which value, and the angle unit; Parse and ToString then apply these
 * settings per record. Zone information travels beside the numbers: Parse fills a zone text and
 * may add Steuerung.QuellS, which TMerc.Rech reads to pick its false northing, and Rech consumes
 * or produces the zone text that ToString writes back. Parse and Rech report failures by NaN
 * values and text appended to the Fehler builder instead of throwing.
 */
using System;
using System.Text;

namespace KooLibWin
{
    /// <summary>
    /// Holds parsing settings derived once from a position's type. projektion is 0 for the KartGeoz
    /// case, 1 for geodetic angles and 2 for every other type; polar is 1 to 3 for the three polar
    /// measurement forms, otherwise 0.
    /// </summary>
    class PosParse
    {
        bool zone, no_h, no_Pos;
        byte projektion, polar;

        /// <summary>
        /// Hemisphere and grid flags, read from the type only in the projected branch; for the
        /// other kinds they stay false.
        /// </summary>
        bool Südhalbkugel, Universal, MGRS, ps, tm;
        /// <summary>
        /// Indexes into the input array for the two main values, -1 until the constructor sets
        /// them. Index 0 is left for the zone or whole reference and index 3 for the height.
        /// </summary>
        int Lpos = -1, Bpos = -1;
        double nullmer;
        GeodEinheit einheit = GeodEinheit.Rad;

        internal PosParse(position pos)
        {
            zone = (pos.Typ & PosTyp.Zone) == PosTyp.Zone;
            no_h = (pos.Typ & PosTyp.no_hZ) == PosTyp.no_hZ;
            no_Pos = (pos.Typ & PosTyp.no_Pos) == PosTyp.no_Pos;
            // Only the Geodaet, Projiziert and Trans bits decide the branch; KartGeoz matches one
            // combination of them and every unmatched combination falls into the projected branch.
            switch (pos.Typ & (PosTyp.Geodaet | PosTyp.Projiziert | PosTyp.Trans))
            {
                case PosTyp.KartGeoz:
                    projektion = 0;
                    Lpos = 1;
                    Bpos = 2;
                    if ((pos.Typ & PosTyp.LNY_BEX) == PosTyp.LNY_BEX)
                    {
                        Lpos = 2;
                        Bpos = 1;
                    }
                    break;
                case PosTyp.Geodaet:
                    projektion = 1;
                    // The geodetic default is the reverse of the other kinds, latitude in column 1
                    // and longitude in column 2; LNY_BEX swaps the columns in every branch.
                    Lpos = 2;
                    Bpos = 1;
                    if ((pos.Typ & PosTyp.LNY_BEX) == PosTyp.LNY_BEX)
                    {
                        Lpos = 1;
                        Bpos = 2;
                    }
                    // Parameter[0] stores the angle unit as a double, so it passes through int
                    // before the enum cast.
                    einheit = (GeodEinheit)(int)pos.Parameter[0];
                    nullmer = pos.Parameter[1];
                    break;
                default:
                    // The polar flags are tested in this order, so a type with several set takes
                    // the first match; with none set, einheit stays Rad.
                    if ((pos.Typ & PosTyp.SdHzV) == PosTyp.SdHzV)
                    {
                        polar = 1;
                        einheit = (GeodEinheit)(int)pos.Parameter[0];
                    }
                    else if ((pos.Typ & PosTyp.SdHzh) == PosTyp.SdHzh)
                    {
                        polar = 2;
                        einheit = (GeodEinheit)(int)pos.Parameter[0];
                    }
                    else if ((pos.Typ & PosTyp.HdHzh) == PosTyp.HdHzh)
                    {
                        polar = 3;
                        einheit = (GeodEinheit)(int)pos.Parameter[0];
                    }
                    projektion = 2;
                    Lpos = 1;
                    Bpos = 2;
                    if ((pos.Typ & PosTyp.LNY_BEX) == PosTyp.LNY_BEX)
                    {
                        Lpos = 2;
                        Bpos = 1;
                    }
                    
                    Südhalbkugel = (pos.Typ & PosTyp.Südhalbkugel) == PosTyp.Südhalbkugel;
                    Universal = (pos.Typ & PosTyp.Universal) == PosTyp.Universal;
                    MGRS = (pos.Typ & PosTyp.MGRS) == PosTyp.MGRS;
                    ps = (pos.Typ & PosTyp.Polar_Stereogra) == PosTyp.Polar_Stereogra;
                    tm = (pos.Typ & PosTyp.Transverse_Merca) == PosTyp.Transverse_Merca;
                    break;
            }
        }

        /// <summary>
        /// Reads one record into [easting or longitude, northing or latitude, height]. Zone
        /// receives the zone digits found by the transverse Mercator branches and stays empty
        /// otherwise. steuer may gain QuellS, which Rech reads as a false northing of 10,000,000.
        /// input must hold every entry the chosen branch reads: index 0 for a zone or whole
        /// reference, Lpos and Bpos, and 3 for a height or polar third value.
        /// </summary>
        internal double[] Parse(string[] input, out StringBuilder Zone, ref Steuerung steuer, ref StringBuilder Fehler)
        {
            double[] pos = new double[3] { double.NaN, double.NaN, double.NaN };
            Zone = new StringBuilder();
            try
            {
                switch (projektion)
                {
                    case 0:
                        pos[0] = Global.Parse(input[Lpos]);
                        pos[1] = Global.Parse(input[Bpos]);
                        break;
                    case 1:
                        // A Georef reference needs the Zone flag; its four letters give 15-degree
                        // and 1-degree blocks counted from -180 and -90 degrees, and its digits
                        // give minutes.
                        if(einheit == GeodEinheit.Georef)
                        {
                            if(!zone) { throw new Exception(); }
                            string serie, c, cx;
                            if(no_Pos)
                            {
                                // With one column, the first four non-blank characters are the
                                // letters and the rest are the digits of both minute values.
                                serie = (input[0].Replace(" ", "").ToUpper()).Substring(0, 4);
                                c = (input[0].Replace(" ", "")).Substring(4);
                            }
                            else
                            {
                                // With separate columns, the shorter minute string is padded with
                                // trailing zeros so both halves carry the same precision; "5" and
                                // "123" become "500" and "123".
                                serie = (input[0].Replace(" ", "").ToUpper());
                                c = (input[1].Replace(" ", ""));
                                cx = (input[2].Replace(" ", ""));
                                while(c.Length<cx.Length) { c += "0"; }
                                while(c.Length>cx.Length) { cx += "0"; }
                                c += cx;
                            }
                            if((c.Length%2)==1) { throw new Exception(); }
                            pos[0] = double.Parse(c.Substring(0, c.Length / 2));
                            pos[1] = double.Parse(c.Substring(c.Length / 2));

                            // Each half keeps two whole-minute digits and the rest are decimals:
                            // "12345678" gives 1234 and 5678, divided by 10^2 to 12.34 and 56.78
                            // minutes. With two or four digits in total, the values are whole
                            // minutes as they stand.
                            if(c.Length > 4)
                            {
                                pos[0] /= Math.Pow(10, (c.Length - 4) / 2);
                                pos[1] /= Math.Pow(10, (c.Length - 4) / 2);
                            }
                            // Minutes become degrees; then the first letter pair adds 15-degree
                            // blocks and the second pair single degrees, each by its index in
                            // Global.alphabet.
                            pos[0] /= 60;
                            pos[1] /= 60;
                            pos[0] += (Global.alphabet.IndexOf(serie[0]) * 15);
                            pos[1] += (Global.alphabet.IndexOf(serie[1]) * 15);
                            
                            pos[0] += Global.alphabet.IndexOf(serie[2]);
                            pos[1] += Global.alphabet.IndexOf(serie[3]);

                            // The modulo and shift move the values from 0..360 and 0..180 to
                            // -180..180 and -90..90 before the conversion to radians.
                            pos[0] %= 360;
                            pos[1] %= 180;
                            pos[0] -= 180;
                            pos[1] -= 90;
                            
                            pos[0] *= Global.gradrad;
                            pos[1] *= Global.gradrad;
                        }
                        else
                        {
                            pos[0] = Global.WinkelParse(input[Lpos], einheit);
                            pos[1] = Global.WinkelParse(input[Bpos], einheit);
                        }
                        // nullmer is added for every geodetic unit, Georef included;
                        // PosToString.ToString subtracts it again before formatting.
                        pos[0] += nullmer;
                        Global.LaengeCheck(ref pos[0]);
                        Global.BreiteCheck(ref pos[1]);
                        break;
                    case 2:
                        // MGRS references: ps selects the polar series letters A, B, Y and Z, tm
                        // the numbered zones; any other MGRS type throws.
                        if(MGRS && Universal)
                        {
                            StringBuilder serie = new StringBuilder();
                            StringBuilder c = new StringBuilder();
                            if(ps)
                            {
                                if(!zone) { throw new Exception(); }
                                if(no_Pos)
                                {
                                    // Every digit anywhere in the single column is taken, so
                                    // separators between letters and numbers are ignored; only
                                    // characters found in Global.alphabet count as letters.
                                    foreach(char i in input[0].ToCharArray())
                                    {
                                        if(char.IsDigit(i)) { c.Append(i); }
                                        if(Global.alphabet.IndexOf(i) > -1) { serie.Append(char.ToUpper(i)); }
                                    }
                                }
                                else
                                {
                                    serie.Append(input[0].Replace(" ", "").ToUpper());
                                    c.Append(input[1].Replace(" ", ""));
                                    string cx = input[2].Replace(" ", "");
                                    while(c.Length<cx.Length)
                                    {
                                        c.Append("0");
                                    }
                                    while(c.Length>cx.Length)
                                    {
                                        cx += "0";
                                    }
                                    c.Append(cx);
                                }
                                // At most five digits per coordinate, down to 1 m, and both halves
                                // must have the same count.
                                if(c.Length > 10) { throw new Exception(); }
                                if((c.Length % 2) == 1) { throw new Exception(); }
                                // The first letter must be A, B, Y or Z and exactly three letters
                                // must be present; an empty series fails here through the index
                                // and reaches the catch.
                                if(("ABYZ".IndexOf(serie[0]) == -1) || serie.Length != 3) { throw new Exception(); } 
                                pos[0] = double.Parse(c.ToString().Substring(0, c.Length / 2));
                                // Short references are scaled up by their missing digits to whole
                                // metres within the 100 km square. For example, "12" becomes 12000,
                                // while "00012" stays 12.
                                pos[0] *= Math.Pow(10, 5 - c.Length / 2);
                                pos[1] = double.Parse(c.ToString().Substring(c.Length / 2));
                                pos[1] *= Math.Pow(10, 5 - c.Length / 2);
                                // Ein_A and Ein_Z bound the allowed column letters, Ein_P is the
                                // last allowed row letter, and Ver_Ost and Ver_Nord are the
                                // easting and northing of the first column and row. The defaults
                                // equal the Y case and are replaced by the switch for each allowed
                                // letter.
                                int Ein_A, Ein_Z, Ein_P;
                                double Ver_Ost, Ver_Nord;
                                Ein_A = Global.alphabet.IndexOf("J");
                                Ein_Z = Global.alphabet.IndexOf("Z");
                                Ein_P = Global.alphabet.IndexOf("P");
                                Ver_Ost = 8e5;
                                Ver_Nord = 13e5;
                                switch(serie[0])
                                {
                                    case 'A':
                                        Ein_A = Global.alphabet.IndexOf("J");
                                        Ein_Z = Global.alphabet.IndexOf("Z");
                                        Ein_P = Global.alphabet.IndexOf("Z");
                                        Ver_Ost = 8e5;
                                        Ver_Nord = 8e5;
                                        // A and B add QuellS to steuer; Y and Z leave it
                                        // unchanged.
                                        steuer |= Steuerung.QuellS;
                                        break;
                                    case 'B':
                                        Ein_A = Global.alphabet.IndexOf("A");
                                        Ein_Z = Global.alphabet.IndexOf("R");
                                        Ein_P = Global.alphabet.IndexOf("Z");
                                        Ver_Ost = 20e5;
                                        Ver_Nord = 8e5;
                                        steuer |= Steuerung.QuellS;
                                        break;
                                    case 'Y':
                                        Ein_A = Global.alphabet.IndexOf("J");
                                        Ein_Z = Global.alphabet.IndexOf("Z");
                                        Ein_P = Global.alphabet.IndexOf("P");
                                        Ver_Ost = 8e5;
                                        Ver_Nord = 13e5;
                                        break;
                                    case 'Z':
                                        Ein_A = Global.alphabet.IndexOf("A");
                                        Ein_Z = Global.alphabet.IndexOf("J");
                                        Ein_P = Global.alphabet.IndexOf("P");
                                        Ver_Ost = 20e5;
                                        Ver_Nord = 13e5;
                                        break;
                                }
                                // Column letters outside Ein_A..Ein_Z and the six letters D, E, M,
                                // N, V and W are rejected, as are row letters past Ein_P.
                                if((Global.alphabet.IndexOf(serie[1]) < Ein_A) || (Global.alphabet.IndexOf(serie[1]) > Ein_Z) || 
                                   (Global.alphabet.IndexOf(serie[1]) == Global.alphabet.IndexOf("D")) ||
                                   (Global.alphabet.IndexOf(serie[1]) == Global.alphabet.IndexOf("E")) ||
                                   (Global.alphabet.IndexOf(serie[1]) == Global.alphabet.IndexOf("M")) ||
                                   (Global.alphabet.IndexOf(serie[1]) == Global.alphabet.IndexOf("N")) ||
                                   (Global.alphabet.IndexOf(serie[1]) == Global.alphabet.IndexOf("V")) ||
                                   (Global.alphabet.IndexOf(serie[1]) == Global.alphabet.IndexOf("W")) ||
                                   (Global.alphabet.IndexOf(serie[2]) > Ein_P)) { throw new Exception(); }
                                // Each letter step is 100 km; the first allowed column sits at
                                // Ver_Ost and row index 0 at Ver_Nord. For Z with column A and row
                                // index 0, ost is 2,000,000 and nord 1,300,000 before the digits
                                // are added.
                                double nord = ((Global.alphabet.IndexOf(serie[2])) * 1e5) + Ver_Nord;
                                double ost = (((Global.alphabet.IndexOf(serie[1])) - Ein_A)) * 1e5 + Ver_Ost;
                                // The rejected letter pairs leave gaps in the alphabet index, so
                                // each skipped pair below the column letter removes 200 km; the
                                // test on Ein_A chooses which two pairs apply.
                                if(Ein_A != 0)
                                {
                                    if(Global.alphabet.IndexOf(serie[1]) > Global.alphabet.IndexOf("L")) { ost -= 2e5; }
                                    if(Global.alphabet.IndexOf(serie[1]) > Global.alphabet.IndexOf("U")) { ost -= 2e5; }
                                }
                                else
                                {
                                    if(Global.alphabet.IndexOf(serie[1]) > Global.alphabet.IndexOf("C")) { ost -= 2e5; }
                                    if(Global.alphabet.IndexOf(serie[1]) > Global.alphabet.IndexOf("L")) { ost -= 2e5; }
                                }
                                pos[0] += ost;
                                pos[1] += nord;
                            }
                            else if(tm)
                            {
                                // For numbered zones the digits before the first letter are the
                                // zone, and the three letters give band, column and row.
                                int zon;
                                if(!zone) { throw new Exception(); }
                                if(no_Pos)
                                {
                                    // cc turns true at the first letter, so digits before it go to
                                    // the zone and digits after it to the coordinates: "32UMV1234"
                                    // gives zone 32, letters UMV and digits 1234.
                                    bool cc = false;
                                    foreach(char i in input[0].ToCharArray())
                                    {
                                        if(char.IsDigit(i)) { if(cc) { c.Append(i); } else { Zone.Append(i); } }
                                        if(Global.alphabet.IndexOf(i) > -1) { cc = true; serie.Append(char.ToUpper(i)); }
                                    }
                                }
                                else
                                {
                                    // With separate columns, every digit of input[0] is zone and
                                    // every letter is series.
                                    foreach(char i in input[0].ToCharArray())
                                    {
                                        if(char.IsDigit(i)) { Zone.Append(i); }
                                        if(Global.alphabet.IndexOf(i) > -1) { serie.Append(char.ToUpper(i)); }
                                    }
                                    c.Append(input[1].Replace(" ", ""));
                                    string cx = input[2].Replace(" ", "");
                                    while(c.Length < cx.Length)
                                    {
                                        c.Append("0");
                                    }
                                    while(c.Length > cx.Length)
                                    {
                                        cx += "0";
                                    }
                                    c.Append(cx);
                                }
                                if(Zone.Length < 1) { throw new Exception(); }
                                zon = int.Parse(Zone.ToString());
                                if(c.Length > 10) { throw new Exception(); }
                                if((c.Length % 2) == 1) { throw new Exception(); }
                                pos[0] = double.Parse(c.ToString().Substring(0, c.Length / 2));
                                pos[0] *= Math.Pow(10, 5 - c.Length / 2);
                                pos[1] = double.Parse(c.ToString().Substring(c.Length / 2));
                                pos[1] *= Math.Pow(10, 5 - c.Length / 2);
                                // The zone must be 1 to 60 and the first letter must occur in
                                // Global.alphabetk; a first letter with alphabet index below 12
                                // adds QuellS.
                                if((zon > 60) || (zon < 1)) { throw new Exception(); }
                                if((Global.alphabetk.IndexOf(serie[0]) == -1) || serie.Length != 3) { throw new Exception(); }
                                if(Global.alphabet.IndexOf(serie[0]) < 12) { steuer |= Steuerung.QuellS; }
                                // Dis gives, per alphabet index of the first letter, the lowest
                                // northing the row may take; the row's northing is raised in 2,000
                                // km steps until it reaches this floor. Index 7 holds 5,500,000,
                                // so an even-zone row at index 0 starts at -500,000 and climbs
                                // through 1,500,000 and 3,500,000 to 5,500,000.
                                int[] Dis = new int[24] { 0, 0, 1100000, 2000000, 2800000, 3700000, 4600000, 5500000, 6400000, 7300000, 8200000, 9100000,
                                                          0,     800000, 1700000, 2600000, 3500000, 4400000, 5300000, 6200000, 7000000, 7900000,       0,       0 };
                                // Zwei and Drei are the column and row letter indices counted from
                                // 1.
                                int Ein, Zwei = Global.alphabet.IndexOf(serie[1]) + 1, Drei = Global.alphabet.IndexOf(serie[2]) + 1;
                                // The column letters cycle over three zones of eight columns each,
                                // so the zone's offset is removed: in zone 32 (32 % 3 = 2), a
                                // column at index 9 gives Zwei 10 and 200,000 m.
                                switch(zon % 3)
                                {
                                    case 1:
                                        pos[0] += Zwei * 1e5;
                                        break;
                                    case 2:
                                        pos[0] += (Zwei - 8) * 1e5;
                                        break;
                                    case 0:
                                        pos[0] += (Zwei - 16) * 1e5;
                                        break;
                                }
                                Ein = Dis[Global.alphabet.IndexOf(serie[0])];
                                double dif = 0;
                                // Odd zones count rows from index 0, even zones five letters
                                // later; the subtraction can make dif negative, which the loop
                                // below lifts again.
                                if((zon % 2) == 1)
                                {
                                    dif = ((Drei - 1) * 1e5);
                                }
                                else
                                {
                                    dif = ((Drei - 6) * 1e5);
                                }
                                while(dif < Ein) { dif += 2e6; }
                                pos[1] += dif;
                            }
                            else
                            {
                                throw new Exception();
                            }
                        }
                        else if(polar > 0)
                        {
                            // The polar forms parse all three values themselves and return at
                            // once, so the height step below is skipped; their failures still
                            // reach the catch.
                            return Global.PolarParse(input[Lpos], input[Bpos], input[3], polar, einheit);
                        }
                        else if(zone)
                        {
                            // For Universal with ps, the first letter in input[0] decides whether
                            // QuellS is added; when no letter is found, serie stays 'X'.
                            if(Universal && ps)
                            {
                                char serie = 'X';
                                foreach(char i in input[0].ToCharArray())
                                {
                                    if(Global.alphabet.IndexOf(i) > -1) { serie = char.ToUpper(i); break; }
                                }
                                if((Global.alphabet.IndexOf(serie) < 12) || serie == '-') { steuer |= Steuerung.QuellS; }
                            }
                            else if(Universal && tm)
                            {
                                // Only digits before the first letter count as zone, and the zone
                                // must be 1 to 60.
                                char serie = 'X';
                                foreach(char i in input[0].ToCharArray())
                                {
                                    if(char.IsDigit(i)) { Zone.Append(i); }
                                    if(Global.alphabet.IndexOf(i) > -1) { serie = char.ToUpper(i); break; }
                                }
                                if((Zone.Length < 1) || (int.Parse(Zone.ToString()) < 1) || (int.Parse(Zone.ToString()) > 60))
                                { throw new Exception(); }
                                if((Global.alphabet.IndexOf(serie) < 12) || serie == '-') { steuer |= Steuerung.QuellS; }
                            }
                            else if(tm)
                            {
                                // A plain transverse Mercator zone takes every digit in input[0],
                                // with no range check.
                                foreach(char i in input[0].ToCharArray())
                                {
                                    if(char.IsDigit(i)) { Zone.Append(i); }
                                }
                            }
                            else
                            {
                                throw new Exception();
                            }
                            pos[0] = Global.Parse(input[Lpos]);
                            pos[1] = Global.Parse(input[Bpos]);
                        }
                        else
                        {
                            // Without a zone, the Südhalbkugel flag alone decides QuellS.
                            if(Südhalbkugel) { steuer |= Steuerung.QuellS; }
                            pos[0] = Global.Parse(input[Lpos]);
                            pos[1] = Global.Parse(input[Bpos]);
                        }
                        break;
                }

                // no_h types carry no height column, so input[3] is not read and the height is 0.
                if(no_h)
                {
                    pos[2] = 0;
                }
                else
                {
                    pos[2] = Global.Parse(input[3]);
                }
            }
            catch
            {
                // Any exception from the steps above lands here: a bad index, a format error or
                // one of the explicit throws. The result and Zone are reset, but flags already
                // added to steuer stay set.
                Fehler.Append("Parse\r\n").Append(Global.FehlerStr[(int)Fehlert.ParseFehler]);
                Zone = new StringBuilder(0);
                pos = new double[3] { double.NaN, double.NaN, double.NaN };
            }
            return pos;
        }
    }

    /// <summary>
    /// Formatting counterpart of PosParse, reading the same type flags. It ignores no_h, since the
    /// height string is always filled, and adds sign letters for geodetic angles.
    /// </summary>
    class PosToString
    {
        bool zone_, no_Pos;
        byte projektion, polar;
        bool Universal, MGRS, ps, tm, WertKenn;
        int Lpos = -1, Bpos = -1;
        double nullmer;
        /// <summary>
        /// Sign letters picked by index: 0 north, 1 east, 2 south, 3 west. The default writes a
        /// blank for positive values and '-' for negative ones.
        /// </summary>
        string Notat = "  --";
        GeodEinheit einheit = GeodEinheit.Rad;

        internal PosToString(position pos)
        {
            zone_ = (pos.Typ & PosTyp.Zone) == PosTyp.Zone;
            no_Pos = (pos.Typ & PosTyp.no_Pos) == PosTyp.no_Pos;
            switch (pos.Typ & (PosTyp.Geodaet | PosTyp.Projiziert | PosTyp.Trans))
            {
                case PosTyp.KartGeoz:
                    projektion = 0;
                    Lpos = 1;
                    Bpos = 2;
                    if ((pos.Typ & PosTyp.LNY_BEX) == PosTyp.LNY_BEX)
                    {
                        Lpos = 2;
                        Bpos = 1;
                    }
                    break;
                case PosTyp.Geodaet:
                    projektion = 1;
                    Lpos = 2;
                    Bpos = 1;
                    if ((pos.Typ & PosTyp.LNY_BEX) == PosTyp.LNY_BEX) 
                    { 
                        Lpos = 1; 
                        Bpos = 2; 
                    }
                    einheit = (GeodEinheit)(int)pos.Parameter[0];
                    WertKenn = (einheit & GeodEinheit.WertKenn) == GeodEinheit.WertKenn;
                    nullmer = pos.Parameter[1];
                    // Bits of the unit choose the letter set; NESW is tested before NOSW.
                    if ((einheit & GeodEinheit.NESW) == GeodEinheit.NESW)
                    {
                        Notat = "NESW";
                    }
                    else if ((einheit & GeodEinheit.NOSW) == GeodEinheit.NOSW)
                    {
                        Notat = "NOSW";
                    }
                    break;
                default:
                    projektion = 2;
                    if ((pos.Typ & PosTyp.SdHzV) == PosTyp.SdHzV)
                    {
                        polar = 1;
                        einheit = (GeodEinheit)(int)pos.Parameter[0];
                    }
                    else if ((pos.Typ & PosTyp.SdHzh) == PosTyp.SdHzh)
                    {
                        polar = 2;
                        einheit = (GeodEinheit)(int)pos.Parameter[0];
                    }
                    else if ((pos.Typ & PosTyp.HdHzh) == PosTyp.HdHzh)
                    {
                        polar = 3;
                        einheit = (GeodEinheit)(int)pos.Parameter[0];
                    }
                    Lpos = 1;
                    Bpos = 2;
                    if ((pos.Typ & PosTyp.LNY_BEX) == PosTyp.LNY_BEX)
                    {
                        Lpos = 2;
                        Bpos = 1;
                    }

                    Universal = (pos.Typ & PosTyp.Universal) == PosTyp.Universal;
                    MGRS = (pos.Typ & PosTyp.MGRS) == PosTyp.MGRS;
                    ps = (pos.Typ & PosTyp.Polar_Stereogra) == PosTyp.Polar_Stereogra;
                    tm = (pos.Typ & PosTyp.Transverse_Merca) == PosTyp.Transverse_Merca;
                    break;
            }
        }

        /// <summary>
        /// Inverse of PosParse.Parse: [0] zone (or the whole coordinate for no_Pos), [Lpos] and
        /// [Bpos] the two values, [3] the height. zone is the text the chain left.
        /// </summary>
        internal string[] ToString(double[] wert, StringBuilder zone, Steuerung steuer, int nachkomma)
        {
            string[] str = { "", "", "", "" };
            if (double.IsNaN(wert[0]) || double.IsNaN(wert[1]))
            {
                // A failed step gives NaN in every value, as Global.ToString does.
                str[Lpos] = str[Bpos] = str[3] = double.NaN.ToString();
                if (no_Pos) { str[0] = str[Lpos]; }
                return str;
            }
            // The height is formatted first, so every branch keeps it except the polar one, which
            // replaces it.
            str[3] = Global.ToString(wert[2], nachkomma, 1, true);
            switch (projektion)
            {
                case 0:
                    str[Lpos] = Global.ToString(wert[0], nachkomma, 1, true);
                    str[Bpos] = Global.ToString(wert[1], nachkomma, 1, true);
                    break;
                case 1:
                    // Reverses the nullmer offset that Parse added, before the longitude is
                    // formatted.
                    double laenge = wert[0] - nullmer;
                    Global.LaengeCheck(ref laenge);
                    if(einheit == GeodEinheit.Georef)
                    {
                        // Minutes with nachkomma + 3 decimals, written as digits without point.
                        // Counting in whole units lets a rounded 60' carry into the degree.
                        int dez = nachkomma + 3;
                        // teil is the number of units per degree: nachkomma 0 gives dez 3 and
                        // 60,000, thousandths of a minute. Longitude 10.5° gives l = 190.5 ×
                        // 60,000 = 11,430,000. l / teil is 190.5, so the letters have index 12 and
                        // 10, and l % teil = 30,000 is written "30000", which Parse reads back as
                        // 30.000 minutes.
                        double teil = 60 * Math.Pow(10, dez);
                        // The modulo folds 360° back to 0; latitude is not folded.
                        long l = (long)Math.Round((laenge / Global.gradrad + 180) * teil) % (long)(360 * teil);
                        long b = (long)Math.Round((wert[1] / Global.gradrad + 90) * teil);
                        // l / teil divides a long by a double, so the int casts truncate to the
                        // 15-degree block and to the degree within it.
                        string serie = "" + Global.alphabet[(int)(l / teil / 15)] + Global.alphabet[(int)(b / teil / 15)]
                            + Global.alphabet[(int)(l / teil % 15)] + Global.alphabet[(int)(b / teil % 15)];
                        // PadLeft keeps the two whole-minute digits, so each half has dez + 2
                        // digits and the total length splits as Parse expects.
                        string c = (l % (long)teil).ToString().PadLeft(dez + 2, '0');
                        string cx = (b % (long)teil).ToString().PadLeft(dez + 2, '0');
                        if(no_Pos) { str[0] = serie + c + cx; }
                        else { str[0] = serie; str[1] = c; str[2] = cx; }
                    }
                    else
                    {
                        // The sign is the Notat letter in front: north, east, south, west.
                        str[Lpos] = Notat[laenge < 0 ? 3 : 1] + Global.WinkelToString(laenge, nachkomma, 0, einheit, false, false, true);
                        str[Bpos] = Notat[wert[1] < 0 ? 2 : 0] + Global.WinkelToString(wert[1], nachkomma, 0, einheit, false, false, true);
                    }
                    break;
                case 2:
                    if(MGRS && Universal)
                    {
                        // Whole metres within the 100 km square, truncated as MGRS writes them.
                        long ost = (long)Math.Floor(wert[0]), nord = (long)Math.Floor(wert[1]);
                        // spalte and zeile are indices into Global.alphabet for the column and row
                        // letters.
                        int spalte, zeile;
                        if(ps)
                        {
                            // Zone letter A and Y start the columns at J and 800 km, B and Z at A
                            // and 2000 km; the rows start at 800 km in the south, 1300 km in the
                            // north. The index skips D, E, M, N, V and W as the parser does.
                            char zl = zone[0];
                            bool west = zl == 'A' || zl == 'Y';
                            // For B and Z, 2,000 km maps to index 0, so easting 2,012,345 in zone
                            // Z gives column index 0 before the skip steps and the digits 12345.
                            spalte = (int)(ost / 100000) - (west ? 0 : 20);
                            if(west)
                            {
                                // Each skipped pair at or below the column index adds two, the
                                // reverse of the 200 km subtraction in Parse.
                                if(spalte > Global.alphabet.IndexOf("L")) { spalte += 2; }
                                if(spalte > Global.alphabet.IndexOf("U")) { spalte += 2; }
                            }
                            else
                            {
                                if(spalte > Global.alphabet.IndexOf("C")) { spalte += 2; }
                                if(spalte > Global.alphabet.IndexOf("L")) { spalte += 2; }
                            }
                            // Row index 0 is 800 km for A and B and 1,300 km for Y and Z, matching
                            // Ver_Nord in Parse.
                            zeile = (int)(nord / 100000) - (zl == 'A' || zl == 'B' ? 8 : 13);
                            str[0] = zl.ToString();
                        }
                        else
                        {
                            // The column letters repeat every three zones, the row letters every
                            // 2000 km, shifted by five letters in even zones.
                            int zon = int.Parse(zone.ToString(0, zone.Length - 1));
                            // zone holds the number followed by one band letter, which is cut off
                            // to get the number. For zone 32 and easting 500,000, (31 % 3) = 1
                            // adds 8, so the column index is 5 - 1 + 8 = 12, the Zwei 13 that
                            // Parse maps back to 500,000.
                            spalte = (int)(ost / 100000) - 1 + 8 * ((zon - 1) % 3);
                            zeile = (int)(nord / 100000 % 20);
                            // Northing 5,500,000 in zone 32 gives 55 % 20 = 15, moved to 0, the
                            // even-zone row that Parse lifts back to 5,500,000 for band index 7.
                            if((zon % 2) == 0) { zeile = (zeile + 5) % 20; }
                            // str[0] starts with the full zone text, band letter included.
                            str[0] = zone.ToString();
                        }
                        str[0] += Global.alphabet[spalte].ToString() + Global.alphabet[zeile];
                        // The coordinates are always five digits, 1 m, whatever nachkomma is.
                        string c = (ost % 100000).ToString("00000"), cx = (nord % 100000).ToString("00000");
                        if(no_Pos) { str[0] += c + cx; }
                        else { str[1] = c; str[2] = cx; }
                    }
                    else if(polar > 0)
                    {
                        string[] pol = Global.PolarToString(wert[0], wert[1], wert[2], nachkomma, polar, einheit);
                        str[Lpos] = pol[1];
                        str[Bpos] = pol[2];
                        str[3] = pol[3];
                    }
                    else
                    {
                        // The zone text is written only for types with the Zone flag.
                        if(zone_) { str[0] = zone.ToString(); }
                        str[Lpos] = Global.ToString(wert[0], nachkomma, 1, true);
                        str[Bpos] = Global.ToString(wert[1], nachkomma, 1, true);
                    }
                    break;
            }
            return str;
        }
    }

    /// <summary>
    /// Transverse Mercator on an ellipsoid, using series in the third flattening n for the meridian
    /// arc. The constructor fixes the origin and the zone layout from a parameter array; Rech then
    /// converts in place, forward or inverse as chosen at construction.
    /// </summary>
    class TMerc
    {
        double a, e2, es2, einse2, sphphiO, lambdaO;
        double FN, FE, kO;
        double ap, bp, cp, dp, ep;
        /// <summary>
        /// Lon_1 and Breit are in degrees: Lon_1 is one central meridian and Breit the spacing
        /// between them. Zon_q and Zon_p map zone number z to the central meridian z * Zon_q +
        /// Zon_p degrees. einheit is the factor from grid units to metres.
        /// </summary>
        double Lon_1, Breit, Zon_q, Zon_p, einheit;
        /// <summary>
        /// Set when the constructor failed; Rech then only reports an error.
        /// </summary>
        bool fehler;
        bool rueckwaerts;

        internal TMerc(ellipsoid ell, double[] parameter, bool rueckwaerts)
        {
            try
            {
                this.rueckwaerts = rueckwaerts;

                a = ell.a;
                e2 = ell.e2;
                einse2 = ell.einse2;
                es2 = ell.es2;
                // n = 1 / (2/f - 1) equals f / (2 - f); ap to ep are the coefficients of the
                // meridian arc length in powers of n up to n^5.
                double n = 1 / (2 / ell.f - 1), nn = n * n, nnn = nn * n, nnnn = nnn * n, nnnnn = nnnn * n;
                ap = a * (1 - n + (5.0 / 4.0) * (nn - nnn) + (81.0 / 64.0) * (nnnn - nnnnn));
                bp = (3.0 / 2.0) * a * (n - nn + (7.0 / 8.0) * (nnn - nnnn) + (55.0 / 64.0) * nnnnn);
                cp = (15.0 / 16.0) * a * (nn - nnn + (3.0 / 4.0) * (nnnn - nnnnn));
                dp = (35.0 / 48.0) * a * (nnn - nnnn + (11.0 / 16.0) * nnnnn);
                ep = (315.0 / 512.0) * a * (nnnn - nnnnn);

                // Expected parameter layout: [0] unit factor, [1] latitude of origin in radians,
                // [2] central meridian in radians or NaN for zone-based use, [3] false easting,
                // [4] false northing, [5] scale factor, [6] to [9] zone layout. A shorter array
                // throws and sets fehler.
                einheit = parameter[0];

                // Meridian arc from the equator to the latitude of origin; both directions measure
                // northings relative to it.
                sphphiO = ap * parameter[1]
                    - bp * Math.Sin(2 * parameter[1])
                    + cp * Math.Sin(4 * parameter[1])
                    - dp * Math.Sin(6 * parameter[1])
                    + ep * Math.Sin(8 * parameter[1]);

                lambdaO = parameter[2];
                FE = parameter[3];
                FN = parameter[4];
                kO = parameter[5];

                Lon_1 = parameter[6];
                Breit = parameter[7];
                Zon_q = parameter[8];
                Zon_p = parameter[9];
            }
            catch
            {
                fehler = true;
            }
        }

        /// <summary>
        /// Converts laenge and breite in place. The inverse takes easting and northing in grid
        /// units and returns longitude and latitude in radians; the forward direction does the
        /// reverse. zone and steuer carry zone text and flags between the parse step and this one.
        /// </summary>
        internal void Rech(ref double laenge, ref double breite, ref double dummy1, ref StringBuilder Fehler, ref StringBuilder zone, ref Steuerung steuer)
        {
            try
            {
                if(fehler) { throw new Exception(); }
                double deltalo;
                // Local copies, so the central meridian and offsets chosen for one call do not
                // change the stored settings.
                double lamdaO = this.lambdaO, xwert = FE, ywert = FN;
                int computezone;
                if(rueckwaerts)
                {
                    // A NaN central meridian means zone-based. The zone comes from the parsed zone
                    // text when QuellZ is set, and zone is then emptied; otherwise it comes from
                    // the millions of the easting, so 32,500,000 gives zone 32 and easting
                    // 500,000. With Zon_q 6 and Zon_p -183, zone 32 gets 9°.
                    if(double.IsNaN(lamdaO))
                    {
                        if((steuer & Steuerung.QuellZ) == Steuerung.QuellZ)
                        {
                            computezone = int.Parse(zone.ToString());
                            zone = new StringBuilder();
                        }
                        else
                        {
                            computezone = (int)(laenge / 1e6);
                            laenge = laenge - (computezone * 1e6);
                        }
                        lamdaO = ((computezone * Zon_q) + Zon_p) * Global.gradrad;
                        Global.LaengeCheck(ref lamdaO);
                    }
                    // QuellS replaces the false northing with 10,000,000.
                    if((steuer & Steuerung.QuellS) == Steuerung.QuellS)
                    {
                        ywert = 1e7;
                    }
                    // m is the meridian arc of the footpoint latitude; the first guess divides it
                    // by a * einse2.
                    double m = sphphiO + ((breite - ywert) * einheit) / kO;
                    double n = a * einse2;
                    double latt0 = m / n;
                    // Eight fixed Newton steps: l1 is the arc at the current latitude and n the
                    // arc's derivative there, so each step adds (m - l1) / n. No convergence test
                    // is made.
                    for(int i = 0; i < 8; i++)
                    {
                        double l1 = ap * latt0 - bp * Math.Sin(2 * latt0) + cp * Math.Sin(4 * latt0) - dp * Math.Sin(6 * latt0) + ep * Math.Sin(8 * latt0);
                        double s = Math.Sin(latt0);
                        double l2 = Math.Sqrt(1 - e2 * s * s);
                        n = (a * einse2) / (l2 * l2 * l2);
                        latt0 += (m - l1) / n;
                    }
                    double t = Math.Sin(latt0);
                    double quaz = Math.Sqrt(1 - e2 * t * t);
                    // nnn is the meridian radius and r the prime vertical radius at the footpoint;
                    // tg is its tangent and eceskq is es2 * cos².
                    double nnn = (a * einse2) / (quaz * quaz * quaz);
                    double r = a / quaz;
                    double rrr = r * r * r, rrrr = rrr * r * r, rrrrr = rrrr * r * r;
                    double cos = Math.Cos(latt0), tg = t / cos, ttg = tg * tg, tttg = ttg * ttg;
                    double eceskq = es2 * cos * cos, eceskqq = eceskq * eceskq, eceskqqq = eceskqq * eceskq, eceskqqqq = eceskqqq * eceskq;
                    // The names run by even powers: dd is d², ddd is d⁴, dddd is d⁶. d is set to 0
                    // below 0.0001 only after these are formed, so the zeroing reaches only the
                    // longitude terms, which all carry a factor d.
                    double d = (laenge - xwert) * einheit, dd = d * d, ddd = dd * dd, dddd = ddd * dd;
                    if(Math.Abs(d) < 0.0001) { d = 0; }
                    double kk = kO * kO, kkk = kk * kO, kkkk = kk * kk;
                    double tp1, tp2, tp3, tp4;
                    tp1 = tg / (2 * nnn * r * kk);
                    tp2 = tg * (5 + 3 * ttg + eceskq - 4 * eceskqq - 9 * ttg * eceskq) / (24 * nnn * rrr * kkkk);
                    tp3 = tg * (61 + 90 * ttg + 46 * eceskq + 45 * tttg - 252 * ttg * eceskq - 3 * eceskqq + 100 * eceskqqq - 66 * ttg * eceskqq - 90 * tttg * eceskq + 88 * eceskqqqq + 225 * tttg * eceskqq + 84 * ttg * eceskqqq - 192 * ttg * eceskqqqq) / (720 * nnn * rrrr * kkk * kkk);
                    tp4 = tg * (1385 + 3633 * ttg + 4095 * tttg + 1575 * tttg * ttg) / (40320 * nnn * rrrrr * kkkk * kkkk);

                    // Latitude series: the footpoint latitude minus terms in d², d⁴, d⁶ and d⁸.
                    breite = latt0 - dd * tp1 + ddd * tp2 - dddd * tp3 + dddd * dd * tp4;


                    tp1 = 1 / (r * cos * kO);
                    tp2 = (1 + 2 * ttg + eceskq) / (6 * rrr * cos * kkk);
                    tp3 = (5 + 6 * eceskq + 28 * ttg - 3 * eceskqq + 8 * ttg * eceskq + 24 * tttg - 4 * eceskqqq + 4 * ttg * eceskqq + 24 * ttg * eceskqqq) / (120 * rrrr * cos * kk * kkk);
                    tp4 = (61 + 662 * ttg + 1320 * tttg + 720 * tttg * ttg) / (5040 * rrrrr * cos * kkk * kkkk);
                    // Longitude offset series in d, d³, d⁵ and d⁷, added to the central meridian
                    // below.
                    deltalo = d * tp1 - dd * d * tp2 + ddd * d * tp3 - dddd * d * tp4;

                    laenge = lamdaO + deltalo;
                    Global.LaengeCheck(ref laenge);
                    Global.BreiteCheck(ref breite);
                }
                else
                {
                    double lon0mer;
                    if(double.IsNaN(lamdaO))
                    {
                        // In the zone-based forward case, the central meridian is the meridian
                        // Lon_1 + k * Breit nearest the point. With Lon_1 3 and Breit 6, 10° gives
                        // floor(10 / 6) = 1 and so 9°.
                        lon0mer = laenge / Global.gradrad;
                        lamdaO = Math.Floor((lon0mer + (Breit / 2) - Lon_1) / Breit) * Breit + Lon_1;
                        // Offset moves to the next meridian on the point's side: 10° with 9°
                        // becomes 15°.
                        if((steuer & Steuerung.Offset) == Steuerung.Offset)
                        {
                            lamdaO = (lon0mer < lamdaO) ? lamdaO - Breit : lamdaO + Breit;
                        }
                        // The zone number is recovered from the meridian: with Zon_q 6 and Zon_p
                        // -183, 9° gives 32. A result below 1 is wrapped by adding 360 / Breit.
                        computezone = Global.Round((lamdaO - Zon_p) / Zon_q);
                        if(computezone < 1) { computezone += (int)(360 / Breit); }
                        lamdaO *= Global.gradrad;
                        Global.LaengeCheck(ref lamdaO);
                        // ZielZ writes the zone as text, and ZielU adds a letter from alphabetk at
                        // index |lat + 80| / 8 truncated, so 50° gives 16. Without ZielZ the zone
                        // goes into the easting as millions, the reverse of the inverse path.
                        if((steuer & Steuerung.ZielZ) == Steuerung.ZielZ)
                        {
                            zone = new StringBuilder(computezone.ToString());
                            if((steuer & Steuerung.ZielU) == Steuerung.ZielU)
                            {
                                zone.Append(Global.alphabetk.Substring((int)(Math.Abs((breite / Global.gradrad) + 80) / 8), 1));
                            }
                        }
                        else
                        {
                            xwert += (computezone * 1e6);
                        }
                    }
                    // With ZielU, a point of negative latitude gets the 10,000,000 false northing.
                    if(((steuer & Steuerung.ZielU) == Steuerung.ZielU) && (breite < 0))
                    {
                        ywert = 1e7;
                    }
                    // For the forward series, delat1, delat2 and delat3 are Δλ², Δλ⁴ and Δλ⁶; a Δλ
                    // under 2E-10 rad is set to 0.
                    deltalo = laenge - lamdaO;
                    Global.LaengeCheck(ref deltalo);
                    if(Math.Abs(deltalo) < 2E-10) { deltalo = 0; }
                    double delat1 = deltalo * deltalo;
                    double delat2 = delat1 * delat1;
                    double delat3 = delat2 * delat1;
                    double Sin = Math.Sin(breite), Cos = Math.Cos(breite), cosq = Cos * Cos;
                    double cosqq = cosq * Cos, cosqqq = cosqq * cosq, cosqqqq = cosqqq * cosq;
                    double tg = Sin / Cos, tgtg = tg * tg;
                    double tgq = tgtg * tgtg, tgqq = tgq * tgtg;
                    double b1 = es2 * cosq, b2 = b1 * b1;
                    double b3 = b2 * b1, b4 = b3 * b1;
                    double quazo = (a) / Math.Sqrt(1 - e2 * Sin * Sin);
                    // distance is the meridian arc to the point; its difference from the origin
                    // arc, scaled by kO, is the northing before the Δλ terms.
                    double distance = ap * breite - bp * Math.Sin(2 * (breite)) + cp * Math.Sin(4 * (breite)) - dp * Math.Sin(6 * (breite)) + ep * Math.Sin(8 * (breite));
                    double ngausy = (distance - sphphiO) * (kO);


                    double b6 = ((quazo) * Sin * Cos * (kO)) / (2);
                    double b8 = ((quazo) * Sin * cosqq * (kO) * (5 - tgtg + 9 * b1 + 4 * b2)) / (24);
                    double b10 = ((quazo) * Sin * cosqqq * (kO) * (61 - 58 * tgtg + tgq + 270 * b1 - 330 * tgtg * b1 + 445 * b2 + 324 * b3 - 680 * tgtg * b2 + 88 * b4 - 600 * tgtg * b3 - 192 * tgtg * b4)) / (720);
                    double b12 = ((quazo) * Sin * cosqqqq * (kO) * (1385 - 3111 * tgtg + 543 * tgq - tgqq)) / (40320);

                    // The metre values are divided by einheit to give grid units.
                    breite = ywert + (ngausy + (delat1) * b6 + (delat2) * b8 + (delat3) * b10 + (delat3) * (delat1) * b12) / (einheit);

                    b6 = ((quazo) * Cos * (kO));
                    b8 = ((quazo) * cosqq * (kO) * (1 - tgtg + b1)) / (6);
                    b10 = ((quazo) * cosqqq * (kO) * (5 - 18 * tgtg + tgq + 14 * b1 - 58 * tgtg * b1 + 13 * b2 + 4 * b3 - 64 * tgtg * b2 - 24 * tgtg * b3)) / (120);
                    b12 = ((quazo) * cosqqqq * (kO) * (61 - 479 * tgtg + 179 * tgq - tgqq)) / (5040);

                    // The easting starts from xwert, which already holds the zone millions when
                    // they were added above.
                    laenge = xwert + (deltalo * b6 + deltalo * delat1 * b8 + delat2 * deltalo * b10 + delat3 * deltalo * b12) / (einheit);

                }

                // More than 9 degrees from the central meridian is reported as a warning, but the
                // result is still kept.
                if(Math.Abs(deltalo) > 9 * Global.gradrad)
                {
                    // deltalo is the longitude offset in both directions: given in the forward
                    // case, computed in the inverse.
                    Fehler.Append(PosTyp.Transverse_Merca.ToString() + "\r\n").AppendFormat(Global.nFEn, "(Lon - Lon_o) = {0} > +- 9°", deltalo / Global.gradrad);
                }
            }
            catch
            {
                // The message tells a constructor failure (Umrechen) from a failure during this
                // call (ParseFehler), such as zone text that is not a number; both coordinates
                // become NaN.
                Fehler.Append(PosTyp.Transverse_Merca.ToString() + "\r\n").Append(fehler ? Global.FehlerStr[(int)Fehlert.Umrechen] : Global.FehlerStr[(int)Fehlert.ParseFehler]);
                laenge = double.NaN;
                breite = double.NaN;
            }
        }

    }
}
