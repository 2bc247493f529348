/*
 * Provides the library's shared numeric helpers: angle constants and unit factors, number parsing
 * and formatting that do not depend on the user's culture, and conversion of angle text in several
 * units to radians and back. PolarParse and PolarToString build on Parse, WinkelParse, ToString
 * and WinkelToString to move between typed polar observations and rectangular x, y, z. Datum and
 * Position scan two binary files under Global.Programmpfad, and Position can also append to its
 * file. Every record in both files starts with a flag byte and a length-prefixed name. geoZent
 * converts in place through ref parameters between geodetic longitude, latitude and height and
 * geocentric Cartesian coordinates, and it reports failures into a StringBuilder supplied by the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;

namespace KooLibWin
{
    /// <summary>
    /// Index in Global.FehlerStr
    /// </summary>
    internal enum Fehlert
    {
        /// <summary>
        /// Values are indexes into Global.FehlerStr: 0 selects the point calculation message and 2
        /// the initialisation message. Index 1 has no member here; geoZent uses it directly as a
        /// format string.
        /// </summary>
        ParseFehler = 0,
        Umrechen = 2
    }

    /// <summary>
    /// sämtliche Konstanten, Dezimaltrennzeichen⁺, Fehlermeldungen
    /// <br />ausgelagerte Funktionen
    /// </summary>
    public static class Global
    {
        public const double PI = Math.PI;
        /// <summary>
        /// A quarter turn serves as the latitude bound in BreiteCheck and as the default zenith
        /// angle (horizontal sight) in PolarParse.
        /// </summary>
        public const double PI_Halbe = PI / 2.0;
        public const double PI_Viert = PI / 4.0;
        public const double Zwei_PI = 2.0 * PI;
        /// <summary>
        /// Each of these factors turns degrees, gon or mil into radians, because 180°, 200 gon and
        /// 3200 mil each equal PI.
        /// </summary>
        public const double gradrad = PI / 180.0;
        public const double gonrad = PI / 200.0;
        public const double milrad = PI / 3200.0;
        /// <summary>
        /// These decimal copies of the factors let WinkelParse add degrees, minutes and seconds in
        /// decimal arithmetic and convert to double only once, at the end.
        /// </summary>
        public readonly static decimal grad_rad = 0.0174532925199432957692369077M;
        internal readonly static decimal gon_rad = 0.0157079632679489661923132169M;
        internal readonly static decimal mil_rad = 0.0009817477042468103870195761M;

        /// <summary>
        /// Programmpfad
        /// </summary>
        public static string Programmpfad = Environment.CurrentDirectory;
        /// <summary>
        /// = CultureInfo("en-US",false).NumberFormat
        /// </summary>
        public static NumberFormatInfo nFEn = new CultureInfo("en-US", false).NumberFormat;
        /// <summary>
        /// Liste von Fehlermeldungen
        /// </summary>
        internal static string[] FehlerStr ={ "Rechenfehler in Punkt\r\n", "max Iterationen bei {0}!\r\n",
"Rechenfehler in Initialisierung\r\n" };
        /// <summary>
        /// Ziffern A bis Z ohne I und O 
        /// </summary>
        internal static string alphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ";
        /// <summary>
        /// Ziffern C bis X ohne E und O 
        /// </summary>
        internal static string alphabetk = "CDEFGHJKLMNPQRSTUVWXX";
        /// <summary>
        /// The sixteen compass points run clockwise from north. Entry k stands for k·π/8 rad
        /// (k·22.5°). WinkelParse returns the angle for an entry's index, and WinkelToString picks
        /// the entry nearest to an angle.
        /// </summary>
        public static string[] kompass ={ "N", "NNO", "NO", "ONO", "O", "OSO", "SO", "SSO", "S", "SSW", "SW", "WSW", "W", "WNW", "NW", "NNW" };

        /// <summary>
        /// Rundet Fließkommazahl zur nächsten Ganzzahl
        /// </summary>
        /// <param name="input">Eingabe</param>
        /// <returns>0.5 wird hochgerundet</returns>
        public static int Round(double input)
        {
            // Adding 0.5 before Floor rounds halves toward positive infinity, so 2.5 becomes 3 and
            // -2.5 becomes -2.
            return (int)Math.Floor(input + 0.5);
        }

        /// <summary>
        /// Rundet Fließkommazahl kaufmännisch auf bestimmte Nachkommastelle
        /// </summary>
        /// <param name="input">Eingabe</param>
        /// <param name="NachKomma">Nachkommastelle, positiv Nachkomma, 0 Ganzzahl, negativ nächste Zehnerpotenz darüber.</param>
        /// <returns>0.5 wird hochgerundet</returns>
        public static double Round(double input, int NachKomma)
        {
            // The value is scaled by 10^NachKomma, rounded half-up with Floor and scaled back.
            // Examples: 1.25 with 1 gives Floor(12.5 + 0.5) / 10 = 1.3; -1.25 with 1 gives
            // Floor(-12) / 10 = -1.2; 1234 with -2 gives Floor(12.34 + 0.5) · 100 = 1200.
            return Math.Floor(input * Math.Pow(10, NachKomma) + 0.5) / Math.Pow(10, NachKomma);
        } 

		/// <summary>
		/// Clamps a latitude in radians to [-PI/2, PI/2]. Values beyond a pole are cut off, not
		/// reflected. NaN passes through unchanged because both comparisons are false for it.
		/// </summary>
		internal static void BreiteCheck(ref double breite)		// Breite -PI/2 - PI/2
		{
	        if (breite > PI_Halbe)
            {
                breite = PI_Halbe;
            }
            else if (breite < -PI_Halbe)
            {
                breite = -PI_Halbe;
            }
		}

        /// <summary>
        /// Brings a longitude in radians into [-PI, PI] with a single shift of 2π and then clamps
        /// whatever is still outside. Example: 7 rad becomes 7 − 2π ≈ 0.717, while 10 rad becomes ≈
        /// 3.717 and is then clamped to PI.
        /// </summary>
        internal static void LaengeCheck(ref double laenge)
        {
            if (laenge > PI)
            {
                laenge = laenge - Zwei_PI;
            }
            else if (laenge < -PI)
            {
                laenge = laenge + Zwei_PI;
            }

            // Only one wrap is applied above, so any input beyond ±3π ends up on a bound instead
            // of being wrapped further.
            if (laenge > PI)
            {
                laenge = PI;
            }
            else if (laenge < -PI)
            {
                laenge = -PI;
            }
        }

        /// <summary>
        /// Ausgabe von x, y, s und zwei Winkel nach den Angaben des Nutzers
        /// </summary>
        /// <param name="x">x-Ordinate</param>
        /// <param name="y">y-Ordinate</param>
        /// <param name="z">z-Ordinate</param>
        /// <param name="nachKomma">Nachkomma je nach Elektronischen Tachymeter</param>
        /// <param name="polar">Polar-Koordinaten von x, y, z</param>
        /// <param name="einheit">Wert für Ausgabe der Winkel</param>
        /// <returns>Ausgabe in einem String[4]</returns>
        public static string[] PolarToString(double x, double y, double z, int nachKomma, byte polar, GeodEinheit einheit)
        {
            // Slot 0 is never filled. Slots 1 to 3 hold the distance, the azimuth and the third
            // value (a zenith angle or a height). A polar value other than 1, 2 or 3 returns four
            // empty strings.
            string[] StrA = { "", "", "", "" };

            switch (polar)
            {
                // Mode 1 gives slope distance, azimuth and zenith angle. The azimuth is Atan2(y,
                // x), so it is measured from the x axis toward the y axis and then moved into [0,
                // 2π).
                case 1:
                    double s = Math.Sqrt(x * x + y * y + z * z);
                    double alpha = Math.Atan2(y, x);
                    if (alpha < 0)
                        alpha += PI * 2.0;
                    // Acos measures the zenith angle from the vertical and gives a value in [0,
                    // π].
                    double zens = Math.Acos(z / s);
                    if (zens < 0)
                        zens += PI * 2.0;
                    // The distance is rounded to nachKomma digits. WinkelToString derives each
                    // angle's digit count from nachKomma and s, so an angle is shown about as
                    // finely as a nachKomma-digit shift at range s.
                    StrA[1] = ToString(s, nachKomma, 1, true);
                    StrA[2] = WinkelToString(alpha, nachKomma, s, einheit, true, true, true);
                    StrA[3] = WinkelToString(zens, nachKomma, s, einheit, true, true, true);
                    break;
                // Mode 2 uses the slope distance as mode 1 does, but the third slot shows z itself
                // instead of a zenith angle.
                case 2:
                    s = Math.Sqrt(x * x + y * y + z * z);
                    alpha = Math.Atan2(y, x);
                    if (alpha < 0)
                        alpha += PI * 2.0;
                    StrA[1] = ToString(s, nachKomma, 1, true);
                    StrA[3] = ToString(z, nachKomma, 1, true);
                    StrA[2] = WinkelToString(alpha, nachKomma, s, einheit, true, true, true);
                    break;
                // Mode 3 takes the horizontal distance from x and y alone, with z as the height.
                // It is the inverse of mode 3 in PolarParse.
                case 3:
                    s = Math.Sqrt(x * x + y * y);
                    alpha = Math.Atan2(y, x);
                    if (alpha < 0)
                        alpha += Zwei_PI;
                    StrA[1] = ToString(s, nachKomma, 1, true);
                    StrA[3] = ToString(z, nachKomma, 1, true);
                    StrA[2] = WinkelToString(alpha, nachKomma, s, einheit, true, true, true);
                    break;

            }

            return StrA;

        }

        /// <summary>
        /// Eingabe nach den Angaben des Nutzers
        /// </summary>
        /// <param name="input1">1. Wert x-Ordinate</param>
        /// <param name="input2">2. Wert y-Ordinate/Azimut</param>
        /// <param name="input3">3. Wert z-Ordinate/Zenit/Höhe</param>
        /// <param name="polar">Polar-Koordinaten von x, y, z</param>
        /// <param name="einheit">Wert für Ausgabe der Winkel</param>
        /// <returns>x, y, z in rechtwinkligen Koordinaten im Array[3]</returns>
        public static double[] PolarParse(string input1, string input2, string input3, byte polar, GeodEinheit einheit)
        {
            // The array starts as zeros, so a polar value other than 1, 2 or 3 returns (0, 0, 0).
            double[] array = { 0, 0, 0 };
            double x, y, z, sin;

            try
            {
                switch (polar)
                {
                    case 1:     //Polar beliebige Länge, Azi, Zenit
                        // Parse returns 0 for unreadable text and WinkelParse returns NaN, neither
                        // by throwing. Bad input therefore mostly shows up as 0 or NaN in the
                        // result and does not reach the catch block.
                        x = (double)Parse(input1);
                        y = WinkelParse(input2, einheit);

                        // An empty third field stands for a horizontal sight at zenith π/2, so sin
                        // is 1 and z comes out practically 0.
                        if (input3 == "")
                        {
                            z = PI_Halbe;
                        }
                        else
                        {
                            z = WinkelParse(input3, einheit);
                        }
                        sin = Math.Sin(z);

                        // Spherical to rectangular: the horizontal part x·sin(zenith) is split by
                        // the azimuth, and the vertical part is x·cos(zenith). Example: distance
                        // 10, azimuth 0 and zenith π/2 give about (10, 0, 0).
                        array[0] = x * sin * Math.Cos(y);
                        array[1] = x * sin * Math.Sin(y);
                        array[2] = x * Math.Cos(z);
                        break;
                    case 2:     //Strecke, Azi, Höhe
                        // Mode 2 takes a slope distance and a height difference, and it reduces
                        // the distance to horizontal before splitting it by the azimuth.
                        x = Parse(input1);
                        y = WinkelParse(input2, einheit);

                        if (input3 == "")
                        {
                            array[2] = 0;
                        }
                        else
                        {
                            array[2] = Parse(input3);
                        }

                        // Pythagoras: slope 5 with height 3 gives horizontal 4, so azimuth 0
                        // yields (4, 0, 3). A height larger than the distance makes the root NaN.
                        x = Math.Sqrt(x * x - array[2] * array[2]);

                        array[0] = x * Math.Cos(y);
                        array[1] = x * Math.Sin(y);
                        break;
                    case 3:     //Strecke reduziert, Azi, Höhe
                        // Mode 3 takes the distance as already horizontal, so it applies no
                        // reduction and stores the given height as z.
                        x = Parse(input1);
                        y = WinkelParse(input2, einheit);

                        if (input3 == "")
                        {
                            array[2] = 0;
                        }
                        else
                        {
                            array[2] = Parse(input3);
                        }

                        array[0] = x * Math.Cos(y);
                        array[1] = x * Math.Sin(y);
                        break;
                }
                return array;
            }
            catch
            {
                // Any exception during the conversion returns three NaN values instead of a
                // partial result.
                return new double[] { double.NaN, double.NaN, double.NaN };
            }
        }

        /// <summary>
        /// String in Fließkommazahl parsen	Punkt oder Komma
        /// </summary>
        /// <param name="input">string in double umwandeln</param>
        /// <returns>double</returns>
        public static double Parse(string input)		// beliebiger String Punkt oder Komma
        {
            try
            {
                // Trims the text, turns each comma into a point and removes spaces, then parses
                // with the en-US format, so "3,5" and "3.5" both give 3.5. Text with both
                // separators, such as "1,234.5", becomes "1.234.5" and fails. Any failure, null
                // input included, yields 0, which cannot be told apart from a real zero.
                return double.Parse(input.Trim().Replace(',', '.').Replace(" ", ""), nFEn);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// String in decimal parsen
        /// </summary>
        /// <param name="input">string in decimal umwandeln</param>
        /// <returns>decimal</returns>
        public static decimal DecParse(string input)		// beliebiger String Punkt oder Komma
        {
            try
            {
                // Uses the same comma and space handling as Parse but returns a decimal and does
                // not call Trim. Any failure yields 0.
                return decimal.Parse(input.Replace(',', '.').Replace(" ", ""), nFEn);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// double in String mit n Nachkomma	runden nach Nachkommastelle, ggfs. Pseudotrunkation
        /// </summary>
        /// <param name="input">Fließkommazahl</param>
        /// <param name="nachKomma">Nachkommastelle</param>
        /// <returns>String</returns>
        public static string ToString(double input, int nachKomma, int vorkomma, bool mitnull)                           // runden nach Nachkommastelle
        {
            // NaN skips the rounding and is returned as the NaN text of the current culture.
            if (double.IsNaN(input))    // NaN
            {
                return double.NaN.ToString();
            }
            // Rounding first with the half-up rule fixes the value, so the format string below
            // only lays out digits that already exist.
            input = Round(input, nachKomma);
            // Builds the pattern for the integer part: 16 optional digits, then at least vorkomma
            // mandatory digits. vorkomma 1 leaves "################0"; vorkomma 2 pads it to
            // "################00", so 5 prints as "05", as minutes and seconds need.
            string vork = "################0".PadRight(vorkomma + 16, '0');
            // A negative digit count means rounding to tens, hundreds and so on. That value is
            // then printed with the default en-US format.
            if (nachKomma < 0)
            {
                return input.ToString(nFEn);
            }
            // The decimal part is "." padded to nachKomma + 1 characters, with '0' to keep
            // trailing zeros or '#' to drop them. Example: 5.4321 with nachKomma 2, vorkomma 2 and
            // mitnull true gives "05.43"; with mitnull false, 5.4 gives "05.4".
            return input.ToString(vork + ".".PadRight(nachKomma + 1, mitnull ? '0' : '#'), nFEn);
        }

        /// <summary>
        /// Winkeleingabe wird nach Einheit ausgewertet
        /// </summary>
        /// <param name="input">Winkel in einer der Winkeleinheiten als String</param>
        /// <param name="einheit">Winkeleinheiten</param>
        /// <returns></returns>
        public static double WinkelParse(string input, GeodEinheit einheit)
        {
            decimal wink;
            int emz, pkt;
            StringBuilder cm;
            string[] einh;
            List<string> strCol;
            try
            {
                // Compass mode is checked before any other unit. The text, with spaces removed and
                // in upper case, is looked up in kompass, and its index times π/8 is returned. An
                // unknown name has index -1 and so gives -π/8.
                if ((einheit & GeodEinheit.Kompass) == GeodEinheit.Kompass)
                {
                    return Array.IndexOf(kompass, input.Replace(" ", "").ToUpper()) * Math.PI / 8;
                }
                else
                {
                    wink = 0;
                    // The sign comes from the whole text: any '-', 'W', 'w', 'S' or 's' anywhere
                    // in it makes the result negative.
                    emz = (input.IndexOfAny(new char[] { '-', 'W', 'w', 'S', 's' }) > -1 ? -1 : 1);         //	Eingabe durchsuchen
                    cm = new StringBuilder();

                    // Keeps digits, maps both '.' and ',' to '.', and turns every other character
                    // into a separator, so marks such as °, ' and " split the text into numeric
                    // parts.
                    foreach (char a in input)
                    {
                        if (char.IsDigit(a))
                            cm.Append(a);
                        else if (a == '.' || a == ',')
                            cm.Append('.');
                        else
                            cm.Append(' ');
                    }
                    einh = cm.ToString().Split(' ');
                    strCol = new List<string>(einh);
                    // Runs of separators leave empty entries. Removing them means only real
                    // numeric parts are counted.
                    strCol.RemoveAll(string.IsNullOrEmpty);
                    einh = strCol.ToArray();

                    //	Schneller Parser ohne Berechnung
                    if (einh.Length == 3)
                    {
                        // Three parts are always read as degrees, minutes and seconds, whatever
                        // unit is selected. Example: "12°30'36" gives the parts 12, 30 and 36, and
                        // 12 + 30/60 + 36/3600 = 12.51°, which is then turned into radians.
                        // Degrees and minutes must be whole numbers; otherwise int.Parse throws
                        // and NaN is returned.
                        wink = DecParse(einh[2]) / 3600;
                        wink += (decimal)int.Parse(einh[1]) / 60;
                        wink += int.Parse(einh[0]);
                        wink *= grad_rad;
                    }
                    else if (einh.Length == 2 && ((einheit & GeodEinheit.GradMin) == GeodEinheit.GradMin))
                    {
                        // Two parts are accepted only when GradMin is set: whole degrees and
                        // decimal minutes, so "12 30.5" gives 12 + 30.5/60 ≈ 12.5083°. With any
                        // other unit, two parts return NaN.
                        wink = DecParse(einh[1]) / 60;
                        wink += int.Parse(einh[0]);
                        wink *= grad_rad;
                    }
                    else if (einh.Length == 1)
                    {
                        // Masking keeps only the unit flags, so separator flags set alongside do
                        // not affect the match. A combination of two unit flags matches no case
                        // and returns NaN.
                        switch (einheit & (GeodEinheit.Grad | GeodEinheit.GradMin | GeodEinheit.GradMinSek | GeodEinheit.Rad |
                            GeodEinheit.Gon | GeodEinheit.Mil | GeodEinheit.Kompass))
                        {
                            case GeodEinheit.Grad:
                                wink = DecParse(einh[0]) * grad_rad;
                                break;
                            case GeodEinheit.Gon:
                                wink = DecParse(einh[0]) * gon_rad;
                                break;
                            case GeodEinheit.Rad:
                                // Radian text is taken as it is.
                                wink = DecParse(einh[0]);
                                break;
                            case GeodEinheit.Mil:
                                wink = DecParse(einh[0]) * mil_rad;
                                break;
                            case GeodEinheit.GradMin:
                                // Without separators, the last two digits before the decimal point
                                // are minutes. Example: in "12345.5" the point is at index 5, so
                                // the minutes are "45.5" and the degrees "123", giving 123 +
                                // 45.5/60. Fewer than three integer digits make Substring or
                                // int.Parse throw, and the result is NaN.
                                pkt = einh[0].IndexOf('.');         //	aneinandergeklebt 12345 = 123°45'
                                if (pkt == -1)
                                    pkt = einh[0].Length;
                                wink = DecParse(einh[0].Substring(pkt - 2)) / 60;
                                wink += int.Parse(einh[0].Substring(0, pkt - 2));
                                wink *= grad_rad;
                                break;
                            case GeodEinheit.GradMinSek:
                                // Here the last two integer digits are seconds and the two before
                                // them minutes. Example: "12345" gives seconds 45, minutes 23 and
                                // degrees 1, that is 1°23'45". At least five integer digits are
                                // needed.
                                pkt = einh[0].IndexOf('.');         //	aneinandergeklebt 12345 = 1°23'45"
                                if (pkt == -1)
                                    pkt = einh[0].Length;
                                wink = DecParse(einh[0].Substring(pkt - 2)) / 3600;
                                wink += (decimal)int.Parse(einh[0].Substring(pkt - 4, 2)) / 60;
                                wink += int.Parse(einh[0].Substring(0, pkt - 4));
                                wink *= grad_rad;
                                break;
                            default:
                                return double.NaN;
                        }
                    }
                    else
                    {
                        return double.NaN;
                    }
                    // The sign found earlier is applied only here, after all parts have been added
                    // as positive values. The decimal product is then cast to double.
                    return (double)(wink * emz);
                }


            }
            catch
            {
                // Any exception, such as a fractional minute part or a Substring that is too
                // short, returns NaN.
                return double.NaN;
            }
        }

        /// <summary>
        /// Ausgabe von Winkeln in verschiedene Formen zulässig für Ausgabe eines Punktes nach PolarParse
        /// </summary>
        /// <param name="input">Winkel in Radian</param>
        /// <param name="nachKomma">Nachkommastelle</param>
        /// <param name="s">Strecke für Einheit Art nach Datei</param>
        /// <param name="einheit">WinkelEinheiten</param>
        /// <param name="polar">für Angabe der Winkel aus rechtwinkligen Koordinaten wird Winkel zwischen 0 und 2π</param>
        /// <param name="komplett">neg. bei GradMinSek</param>
        /// <param name="mitnull">bei false keine Nullen bei NachKomma</param>
        /// <returns></returns>
        public static string WinkelToString(double input, int nachKomma, double s, GeodEinheit einheit,
            bool polar, bool komplett, bool mitnull)
        {
            try
            {
                // The default separators are a space after degrees and after minutes and nothing
                // after seconds. Only non-polar output may replace them.
                string[] pk = { " ", " ", "" };		//	Punkt der Einheit
                string str = "";

                if (polar)
                {
                    // Polar angles are brought into [0, 2π): negative values are raised by whole
                    // turns, then % removes extra turns. Because the else branch is skipped, no
                    // minus sign can be printed.
                    while (input < 0)
                    {
                        input += Zwei_PI;
                    }
                    input = input % (Zwei_PI);
                }
                else
                {
                    // Separator styles are checked in this order, so Doppelpkt wins over Einheit,
                    // Einheit over Slash, and Slash over Zusammen when several flags are set.
                    if ((einheit & GeodEinheit.Doppelpkt) == GeodEinheit.Doppelpkt)
                    {
                        pk = new string[] { ":", ":", "" };
                    }
                    else if ((einheit & GeodEinheit.Einheit) == GeodEinheit.Einheit)
                    {
                        pk = new string[] { "°", "'", "\"" };
                    }
                    else if ((einheit & GeodEinheit.Slash) == GeodEinheit.Slash)
                    {
                        pk = new string[] { "/", "/", "/" };
                    }
                    else if ((einheit & GeodEinheit.Zusammen) == GeodEinheit.Zusammen)
                    {
                        pk = new string[] { "", "", "" };
                    }

                    // Only the magnitude is formatted. A leading minus is written only when
                    // komplett is true; otherwise the sign is lost.
                    if (input < 0)
                    {
                        input *= -1;
                        if (komplett)
                            str += "-";
                    }
                }
                // Masked the same way as in WinkelParse. An einheit with no unit flag, or with
                // several, matches no case and returns str, which then holds at most the minus
                // sign.
                switch (einheit & (GeodEinheit.Grad | GeodEinheit.GradMin | GeodEinheit.GradMinSek | GeodEinheit.Rad |
                    GeodEinheit.Gon | GeodEinheit.Mil | GeodEinheit.Kompass))
                {
                    case GeodEinheit.Grad:
                        if (polar)
                        {
                            // The digit count comes from the angle step that moves a point by
                            // 10^-nachKomma at range s. Example: nachKomma 3 and s 100 give
                            // 0.001/100 = 1e-5 rad = 5.73e-4°; Log10 is ≈ -3.24 and Floor gives
                            // -4, so 4 decimals of a degree.
                            double manSek = Math.Pow(10, -nachKomma) / s / gradrad;       //  wenn nachkommastellen kleiner sekunden, dann 3600 weglassen
                            nachKomma = 0 - (int)Math.Floor(Math.Log10(manSek));
                        }
                        else
                        {
                            // A non-polar angle instead adds fixed digits to the requested count:
                            // 6 for degrees and gon, 7 for radians, 4 for minutes and 2 for
                            // seconds.
                            nachKomma += 6;
                        }
                        str += ToString(input / gradrad, nachKomma, 1, mitnull);
                        break;
                    case GeodEinheit.Rad:
                        if (polar)
                        {
                            // Radians need no unit factor, so the step is simply 10^-nachKomma /
                            // s.
                            double manSek = Math.Pow(10, -nachKomma) / s;       //  wenn nachkommastellen kleiner sekunden, dann 3600 weglassen
                            nachKomma = 0 - (int)Math.Floor(Math.Log10(manSek));
                        }
                        else
                        {
                            nachKomma += 7;
                        }
                        str += ToString(input, nachKomma, 1, mitnull);
                        break;
                    case GeodEinheit.Gon:
                        if (polar)
                        {
                            double manSek = Math.Pow(10, -nachKomma) / s / gonrad;
                            nachKomma = 0 - (int)Math.Floor(Math.Log10(manSek));
                        }
                        else
                        {
                            nachKomma += 6;
                        }
                        str += ToString(input / gonrad, nachKomma, 1, mitnull);
                        break;
                    case GeodEinheit.Mil:
                        // Mil always derives its digits from s, even when polar is false, so every
                        // call needs a meaningful distance.
                        double manSec = Math.Pow(10, -nachKomma) / s / milrad;
                        nachKomma = 0 - (int)Math.Floor(Math.Log10(manSec));
                        str += ToString(input / milrad, nachKomma, 1, mitnull);
                        break;
                    case GeodEinheit.GradMin:
                        if (polar)
                        {
                            // The step is multiplied by 60 and so expressed in minutes, because
                            // the value rounded below is a count of minutes.
                            double manSek = Math.Pow(10, -nachKomma) / s / gradrad * 60;        // Millimeter
                            nachKomma = 0 - (int)Math.Floor(Math.Log10(manSek));
                        }
                        else
                        {
                            nachKomma += 4;
                        }
                        // Rounding the total minutes before splitting lets a carry reach the
                        // degrees. Example: 12.999999° with 2 decimals gives 780.00 minutes, which
                        // prints as 13 and 00.00, not 12 and 60.00.
                        input = Round(input / gradrad * 60, nachKomma);
                        // einh is the minute part, from 0 up to just under 60, and winkl holds the
                        // whole degrees. Example: 12.5125° is 750.75 minutes, giving 12 and 30.75.
                        double einh = input % 60;
                        int winkl = (int)((input - einh) / 60);

                        str = str + winkl.ToString() + pk[0];
                        // With vorkomma 2, minutes always print with at least two integer digits.
                        str = str + ToString(einh, nachKomma, 2, mitnull) + pk[1];

                        break;
                    case GeodEinheit.GradMinSek:
                        if (polar)
                        {
                            double manSek = Math.Pow(10, -nachKomma) / s / gradrad * 3600;
                            nachKomma = 0 - (int)Math.Floor(Math.Log10(manSek));
                        }
                        else
                        {
                            nachKomma += 2;
                        }
                        // Seconds follow the same scheme: the total seconds are rounded, then
                        // split by 60 twice. Example: 1.5° non-polar with nachKomma 0 uses 2
                        // decimals and 5400 seconds, giving 1, 30 and 00.00, which prints as
                        // 1°30'00.00" in the Einheit style.
                        input = Round(input / gradrad * 3600, nachKomma);
                        einh = input % 60; input = (input - einh) / 60;
                        int minuten = (int)(input % 60);
                        int grad = (int)((input - minuten) / 60);

                        str = str + grad.ToString() + pk[0];
                        // Minutes always take two digits; seconds take two integer digits plus the
                        // decimals.
                        str = str + minuten.ToString("00") + pk[1];
                        str = str + ToString(einh, nachKomma, 2, mitnull) + pk[2];

                        break;
                    case GeodEinheit.Kompass:
                        // Adding half a sector (π/16) before dividing by 2π/16 makes each point
                        // cover ±11.25° around its direction, and % 16 folds the top end back to
                        // N. Example: π/2 gives (9π/16)/(2π)·16 = 4.5, truncated to 4, which is
                        // "O".
                        str += kompass[(int)((input + Math.PI / 16) / 2 / Math.PI * 16 % 16)];

                        break;
                }
                return str;
            }
            catch
            {
                // Any exception yields the text of NaN.
                return double.NaN.ToString();
            }
        }
    }

    /// <summary>
    /// Oberklasse für Transformationen,
    /// Eingabe und Ausführung durch Datei,
    /// Öffnen des Steuerungsfensters
    /// </summary>
    public static class Datum
    {
        /// <summary>
        /// Pfad und Dateiname der Datenbank für Transformationen
        /// </summary>
        public readonly static string datei = Path.Combine(Global.Programmpfad, "KooFind.dat");

        /// <summary>
        /// Zugriff auf die Datenbank an einer ID
        /// </summary>
        /// <param name="ID">Identifikationsnummer der Eingabe</param>
        /// <returns><c>datum</c> Werte aus der Datei, leer bei Fehler</returns>
        public static datum Get(int ID)                     // Werte aus Datei
        {
            // Records are scanned in file order. Each has a flag byte that is skipped unread, a
            // length-prefixed name, the ID, and then a fixed 80-byte body of three ints, four
            // floats and seven doubles (12 + 16 + 56). The first record with a matching ID is
            // returned, whatever its flag.
            try
            {
                datum posit;
                posit = new datum();

                using (FileStream strom = new FileStream(datei,
                    FileMode.Open, FileAccess.Read))
                {
                    BinaryReader bin = new BinaryReader(strom);

                    // PeekChar returns -1 at the end of the stream. A missing ID, a missing file
                    // or a short read all end in the empty datum returned at the bottom.
                    while (bin.PeekChar() != -1)         // nach EOF
                    {
                        // Steps over the one-byte flag that GetNames reads with ReadBoolean.
                        strom.Position++;
                        bin.ReadString();               //	Name, Typ string
                        if (bin.ReadInt32() == ID)       //	ID
                        {
                            posit.ID = ID;
                            posit.Ellipsoid = bin.ReadInt32();//	Ellipsoidnummer
                            posit.ZielDatum = bin.ReadInt32();//	Zieldatum
                            posit.bereich = new float[4];
                            for (int i = 0; i < 4; i++)
                            {
                                posit.bereich[i] = bin.ReadSingle();	//	Grenzen des Gebietes
                            }
                            posit.dx = bin.ReadDouble();
                            posit.dy = bin.ReadDouble();
                            posit.dz = bin.ReadDouble();
                            posit.rx = bin.ReadDouble();
                            posit.ry = bin.ReadDouble();
                            posit.rz = bin.ReadDouble();
                            posit.m = bin.ReadDouble();
                            return posit;
                        }
                        else
                        {
                            // On a mismatch, skipping the 80-byte body lands on the next record's
                            // flag byte.
                            strom.Position = 80 + strom.Position;       //	zum Anfang der nächsten Eingabe
                        }
                    }
                    bin.Close();
                }
            }
            catch
            { }
            return new datum();
        }

        /// <summary>
        /// Zugriff auf die Datenbank an einer ID
        /// </summary>
        /// <param name="name">Grundlage für die Identifikationsnummer der Eingabe</param>
        /// <returns><c>datum</c> Werte aus der Datei, leer bei Fehler</returns>
        public static datum Get(string name)                //  Name ist Eingabe
        {
            // Scans the same way as Get(int) but matches the name with ordinal string equality.
            // The ID is then read from the record instead of being taken from the argument.
            try
            {
                datum posit;
                posit = new datum();

                using (FileStream strom = new FileStream(datei,
                    FileMode.Open, FileAccess.Read))
                {
                    BinaryReader bin = new BinaryReader(strom);

                    while (bin.PeekChar() != -1)         // nach EOF
                    {
                        strom.Position++;
                        if (bin.ReadString() == name)   //	Name, Typ string
                        {
                            posit.ID = bin.ReadInt32();      //	ID
                            posit.Ellipsoid = bin.ReadInt32();//	Ellipsoidnummer
                            posit.ZielDatum = bin.ReadInt32();//	Zieldatum
                            posit.bereich = new float[4];
                            for (int i = 0; i < 4; i++)
                            {
                                posit.bereich[i] = bin.ReadSingle();	//	Grenzen des Gebietes
                            }
                            posit.dx = bin.ReadDouble();
                            posit.dy = bin.ReadDouble();
                            posit.dz = bin.ReadDouble();
                            posit.rx = bin.ReadDouble();
                            posit.ry = bin.ReadDouble();
                            posit.rz = bin.ReadDouble();
                            posit.m = bin.ReadDouble();
                            return posit;
                        }
                        else
                        {
                            // On a mismatch the ID and body are skipped together: 4 + 80 = 84
                            // bytes.
                            strom.Position = 84 + strom.Position;       //	zum Anfang der nächsten Eingabe
                        }
                    }
                    bin.Close();
                }
            }
            catch
            { }
            return new datum();
        }

        /// <summary>
        /// alle Namen aus der Datei
        /// </summary>
        /// <returns>Namen der Eingaben</returns>
        public static string[] GetNames()         // alle Namen aus Datei
        {
            // Lists, in file order, the names of records whose flag is false. Each next position
            // is the point after the name plus 84 bytes for the ID and body.
            try
            {
                List<string> names = new List<string>();
                using (FileStream strom = new FileStream(datei,
                    FileMode.Open, FileAccess.Read))
                {
                    BinaryReader bin = new BinaryReader(strom);
                    for (long pos = strom.Position; pos < strom.Length; pos = strom.Position + 84)
                    {
                        strom.Position = pos;
                        if (!bin.ReadBoolean())
                        {
                            names.Add(bin.ReadString());    //	Name
                        }
                        else
                        {
                            bin.ReadString();
                        }
                    }
                    bin.Close();
                }
                return names.ToArray();
            }
            catch
            {
                // On any file error a one-element array holding an error text is returned. A
                // caller sees it in place of real names.
                return new string[] { "Dateifehler" };
            }
        }
    }

    /// <summary>
    /// Oberklasse für die Ausgangspunkte,
    /// Eingabe und Ausführung durch die Datei,
    /// Öffnen des Steuerungsfensters
    /// </summary>
    public static class Position
    {
        /// <summary>
        /// Pfad und Dateiname der Datenbank der Ausgangspunkte
        /// </summary>
        public readonly static string datei = Path.Combine(Global.Programmpfad, "KooFind.sys");

        /// <summary>
        /// Zugriff auf die Datenbank an einer ID
        /// </summary>
        /// <param name="ID">Identifikationsnummer der Eingabe</param>
        /// <returns><c>position</c> Werte aus der Datei, leer bei Fehler</returns>
        public static position Get(int ID)                     // Werte aus Datei
        {
            // Records in this file vary in length: flag byte, name, ID, an int giving the byte
            // count of the rest, then type, datum, four label strings, four floats and any number
            // of doubles up to that count. A matching ID returns the record; any other is skipped
            // by that count.
            try
            {
                position posit;
                posit = new position();

                using (FileStream strom = new FileStream(datei,
                    FileMode.Open, FileAccess.Read))
                {
                    BinaryReader bin = new BinaryReader(strom);
                    while (bin.PeekChar() != -1)         // nach EOF
                    {
                        strom.Position++;
                        bin.ReadString();               //  Name
                        if (bin.ReadInt32() == ID)       //	ID
                        {
                            posit.ID = ID;              //   ID = Name.GetHashCode
                            // end is the absolute position where this record stops, counted from
                            // just after the length field. It bounds the loop that reads doubles
                            // below.
                            long end = bin.ReadInt32() + strom.Position;  //	Länge der Teildaten in Bytes
                            posit.Typ = (PosTyp)bin.ReadInt32();
                            posit.Datum = bin.ReadInt32();
                            
                            posit.Bezeichnungen = new string[4];
                            for (int i = 0; i < 4; i++)
                            {
                                posit.Bezeichnungen[i] = bin.ReadString();
                            }
                            posit.bereich = new float[4];
                            for (int i = 0; i < 4; i++)
                            {
                                posit.bereich[i] = bin.ReadSingle();
                            }
                            // Every byte left before end is read as a double, so the length of
                            // Parameter follows from the stored count: (count − 24 − label bytes)
                            // / 8.
                            List<double> doubs = new List<double>();
                            // A record may hold no parameters at all.
                            while (strom.Position < end)
                            {
                                doubs.Add(bin.ReadDouble());
                            }
                            posit.Parameter = doubs.ToArray();
                            
                            return posit;
                        }
                        else
                        {
                            // The length field sits right after the ID, so adding it to the
                            // position reached after reading it lands on the next record's flag
                            // byte.
                            strom.Position = bin.ReadInt32() + strom.Position;       //	zum Anfang der nächsten Eingabe
                        }
                    }
                    bin.Close();
                }
            }
            catch
            { }
            return new position();
        }

        /// <summary>
        /// Zugriff auf die Datenbank an einer ID
        /// </summary>
        /// <param name="name">Grundlage für die Identifikationsnummer der Eingabe</param>
        /// <returns><c>position</c> Werte aus der Datei, leer bei Fehler</returns>
        public static position Get(string name)                //  Name ist Eingabe
        {
            // Uses the same layout as Get(int) but matches by name. The stored ID is copied into
            // the result.
            try
            {
                position posit;
                posit = new position();

                using (FileStream strom = new FileStream(datei,
                    FileMode.Open, FileAccess.Read))
                {
                    BinaryReader bin = new BinaryReader(strom);

                    while (bin.PeekChar() != -1)         // nach EOF
                    {
                        strom.Position++;
                        if (bin.ReadString() == name)   //	Name
                        {
                            posit.ID = bin.ReadInt32();      //	ID
                            long end = bin.ReadInt32() + strom.Position;  //	End für Berechnung
                            posit.Typ = (PosTyp)bin.ReadInt32();
                            posit.Datum = bin.ReadInt32();

                            posit.Bezeichnungen = new string[4];
                            for (int i = 0; i < 4; i++)
                            {
                                posit.Bezeichnungen[i] = bin.ReadString();
                            }
                            posit.bereich = new float[4];
                            for (int i = 0; i < 4; i++)
                            {
                                posit.bereich[i] = bin.ReadSingle();
                            }
                            List<double> doubs = new List<double>();
                            while (strom.Position < end)
                            {
                                doubs.Add(bin.ReadDouble());
                            }
                            posit.Parameter = doubs.ToArray();

                            return posit;
                        }
                        else
                        {
                            // On a mismatch the ID has to be read past before the length field can
                            // be used to skip the record.
                            bin.ReadInt32();                            //	ID
                            strom.Position = bin.ReadInt32() + strom.Position;       //	zum Anfang der nächsten Eingabe
                        }
                    }
                    bin.Close();
                }
            }
            catch
            { }
            return new position();
        }

        /// <summary>
        /// alle Namen aus der Datei
        /// </summary>
        /// <returns>Namen der Eingaben</returns>
        public static string[] GetNames()         // alle Namen aus Datei
        {
            try
            {
                List<string> names = new List<string>();
                using (FileStream strom = new FileStream(datei,
                    FileMode.Open, FileAccess.Read))
                {
                    BinaryReader bin = new BinaryReader(strom);
                    // The increment reads each record's length field after the loop body has read
                    // the flag, name and ID, so the next pos is the start of the following record.
                    for (long pos = strom.Position; pos < strom.Length; pos = bin.ReadInt32() + strom.Position)
                    {
                        strom.Position = pos;
                        if (!bin.ReadBoolean()){
                            names.Add(bin.ReadString());    //	Name
                        }else{
                            bin.ReadString();
                        }
                        bin.ReadInt32();      //	ID
                    }
                    bin.Close();
                }
                return names.ToArray();
            }
            catch
            {
                return new string[] { "Dateifehler" };
            }
        }

        /// <summary>
        /// Ausgangspunkt einfügen
        /// </summary>
        /// <param name="posit">Ausgangspunkt</param>
        /// <param name="name">Name</param>
        /// <returns>ob Fehlermeldung für gleichen Namen vergeben ist.</returns>
        public static bool Add(position posit, string name)
        {
            // Appends one record in the layout the readers expect. It returns false if the trimmed
            // name is already listed by GetNames, or if any step throws, for example when
            // Bezeichnungen, bereich or Parameter is null or too short; otherwise it returns true.
            try
            {
                name = name.Trim();
                // Throwing sends the duplicate case to the catch and its false result. Records
                // flagged as deleted are missing from GetNames, so their names can be added again.
                if (Array.IndexOf(GetNames(), name) != -1)
                {
                    throw new Exception();
                }

                using (FileStream strom = new FileStream(datei, FileMode.Append, FileAccess.Write))
                {
                    BinaryWriter bin = new BinaryWriter(strom);

                    bin.Write(false);    //  gelöscht?
                    bin.Write(name);
                    // The ID is the name's GetHashCode, the value that Get(int) later compares
                    // against.
                    bin.Write(name.GetHashCode());    //   id

                    // 24 bytes cover Typ, Datum and the four floats, plus 8 for each double. The
                    // encoded label sizes are added in the next loop.
                    int end = 24 + 8 * posit.Parameter.Length;    //   Länge der Teildaten in Bytes
                    long pos = strom.Position;
                    // Each label is written at the same spot only to measure its encoded size
                    // (length prefix plus bytes), and the position is reset each time. The record
                    // data written afterwards starts at that spot and is longer than any single
                    // label, so it overwrites those bytes.
                    for (int i = 0; i < 4; i++)
                    {
                        bin.Write(posit.Bezeichnungen[i]);
                        end += (int)(strom.Position - pos);
                        strom.Position = pos;
                    }

                    // The length field goes just before the data it counts, which is where the
                    // readers take their end position from.
                    bin.Write(end);
                    bin.Write((int)posit.Typ);
                    bin.Write(posit.Datum);
                    
                    for (int i = 0; i < 4; i++)
                    {
                        bin.Write(posit.Bezeichnungen[i]);
                    }
                    for (int i = 0; i < 4; i++)
                    {
                        bin.Write(posit.bereich[i]);// Werte
                    }
                    for (int i = 0; i < posit.Parameter.Length; i++)
                    {
                        bin.Write(posit.Parameter[i]);// Werte
                    }
                    bin.Close();
                }//using
                return true;
            }
            catch
            {
                return false;
            }

        }

    }

    /// <summary>
    /// The direction is fixed at construction: forward from longitude, latitude (radians) and
    /// ellipsoidal height to geocentric X, Y, Z, or backward when rueckwaerts is true. Values go in
    /// and come out through the same three ref parameters.
    /// </summary>
    internal class geoZent
    {
        
        double geoZent_a;
        double geoZent_b;
        double geoZent_e2;
        double e2_2_e2;
        double einse2;

        bool rueckwaerts;
        /// <summary>
        /// This text is written to Fehler before each message this converter reports.
        /// </summary>
        string name = "geozentKart_geod\r\n";

        internal geoZent(ellipsoid ell, bool rueckwaerts)
        {
            this.rueckwaerts = rueckwaerts;
            geoZent_a = ell.a;
            geoZent_b = ell.b;
            geoZent_e2 = ell.e2;
            // e2(2 − e2) is computed once here for the backward start estimate.
            e2_2_e2 = geoZent_e2 * (2 - geoZent_e2);
            einse2 = ell.einse2;
        }

        internal void Rech(ref double laenge, ref double breite, ref double hoehe,
            ref StringBuilder Fehler, ref StringBuilder zone, ref Steuerung steuer)       // geozentr. Koord. Berechnung
        {
            try
            {
                if (rueckwaerts)
                {
                    // eps limits the change per step, and maxiter caps the loop at 30 passes.
                    double eps = 1e-13;
                    double eps2 = eps * eps;
                    double maxiter = 30.0;
                    double x = laenge;
                    double y = breite;
                    double z = hoehe;
                    double x2 = x * x;
                    double y2 = y * y;
                    // a is the distance from the axis and b the distance from the centre. c and e
                    // below are the sine and cosine of the geocentric latitude.
                    double a = Math.Sqrt(x2 + y2);
                    double b = Math.Sqrt(x2 + y2 + z * z);

                    // Near the axis Atan2 gives no useful direction, so the longitude is set to 0.
                    if (a / geoZent_a < eps)
                    {
                        laenge = 0.0;
                        if (b / geoZent_a < eps)
                        {
                            breite = Global.PI_Halbe;
                            hoehe = -geoZent_b;
                        }
                    }
                    else
                        laenge = Math.Atan2(y, x);

                    double c = z / b;
                    double e = a / b;
                    double e2 = e * e;
                    // c2 and s2 start as the cosine and sine of a first latitude estimate. tda =
                    // 1/√(1 − e2(2 − e2)·cos²) rescales the geocentric direction toward the
                    // ellipse.
                    double tda = 1.0 / Math.Sqrt(1.0 - e2_2_e2 * e2);
                    double c2 = e * (1 - geoZent_e2) * tda;
                    double s2 = c * tda;

                    int count = 0;
                    double du;
                    while (true)
                    {
                        // Each pass computes the radius of curvature n for the current latitude
                        // and the height from it, then a corrected direction (s, t). du = sin(new
                        // − old) measures how far the estimate moved.
                        double W = 1 - geoZent_e2 * s2 * s2;
                        double n = geoZent_a / Math.Sqrt(W);
                        // The height along the normal is P·cosφ + Z·sinφ − a·√W, since n·W equals
                        // a·√W.
                        hoehe = a * c2 + z * s2 - n * W;
                        double h = (geoZent_e2 * n) / (n + hoehe);
                        tda = 1.0 / Math.Sqrt(1.0 - h * (2 - h) * e2);
                        double s = e * (1.0 - h) * tda;
                        double t = c * tda;
                        du = t * c2 - s * s2;
                        c2 = s;
                        s2 = t;
                        // The loop stops once the squared change is at most eps² (a change of
                        // 1e-13 rad or less) or the cap is reached. NaN makes the comparison
                        // false, so it also stops the loop.
                        if (!(du * du > eps2))
                            break;
                        if (count++ >= maxiter)
                            break;
                    }
                    // Reaching the cap appends the iteration message, with the last change |du|
                    // formatted in en-US. The last estimate is still returned.
                    if (count >= maxiter)
                    {
                        Fehler.Append(name).AppendFormat(Global.nFEn, Global.FehlerStr[1], Math.Sqrt(du * du));
                    }
                    // Using the absolute cosine keeps the latitude in [-π/2, π/2]. Both angles
                    // then pass through the shared range checks.
                    breite = Math.Atan(s2 / Math.Abs(c2));
                    Global.BreiteCheck(ref breite);
                    Global.LaengeCheck(ref laenge);
                }
                else
                {
                    // Forward: N = a/√(1 − e2·sin²φ). X and Y use (N + h)·cosφ split by longitude,
                    // and Z uses (N·einse2 + h)·sinφ. Example: φ = 0, λ = 0 and h = 0 give X = a,
                    // Y = 0, Z = 0.
                    double sinLat = Math.Sin(breite);
                    double cosLat = Math.Cos(breite);
                    double sin2 = sinLat * sinLat;
                    double tda = geoZent_a / Math.Sqrt(1.0 - geoZent_e2 * sin2);
                    double tn = ((tda + hoehe) * cosLat) * Math.Cos(laenge);
                    double te = ((tda + hoehe) * cosLat) * Math.Sin(laenge);
                    // hoehe is overwritten only after tn and te have used its input value.
                    hoehe = (tda * einse2 + hoehe) * sinLat;
                    // The results replace the inputs: laenge now holds X, breite Y and hoehe Z, so
                    // callers must read them as Cartesian after the call.
                    laenge = tn;
                    breite = te;
                }
            }
            catch
            {
                // Any exception appends the point error text after the converter name and sets all
                // three values to NaN.
                Fehler.Append(name).Append(Global.FehlerStr[0]);
                laenge = double.NaN;
                breite = double.NaN;
                hoehe = double.NaN;
            }
        }

    }
}
