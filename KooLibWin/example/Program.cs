using System;

namespace KooLibWin.Beispiel
{
    /// <summary>
    /// Rechnet eine Koordinate von einem benannten System und Datum in ein anderes um.
    /// Aufruf: Beispiel QuellSystem QuellDatum ZielSystem ZielDatum [Zone] Wert1 Wert2 [Wert3]
    /// Die Werte stehen in den Feldern, die das Quellsystem bezeichnet (geographisch: Breite, Länge).
    /// Gerechnet wird auf dem Ellipsoid: eine Höhe wird nicht verwendet, ein geozentrischer Punkt
    /// (X Y Z) wird auf das Ellipsoid gelegt.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 6)
            {
                Console.WriteLine("Aufruf: Beispiel QuellSystem QuellDatum ZielSystem ZielDatum [Zone] Wert1 Wert2 [Wert3]\n" +
                    "Gerechnet wird auf dem Ellipsoid: eine Höhe wird nicht verwendet, ein geozentrischer Punkt (X Y Z) wird auf das Ellipsoid gelegt.");
                return 2;
            }
            position quelle, ziel;
            if (!Suchen(args[0], args[1], out quelle) || !Suchen(args[2], args[3], out ziel))
                return 1;

            // Die Eingabefelder wie im Programm: Zone, zwei Werte, Höhe.
            string[] ein = { "", "", "", "0" };
            int erstes = args.Length >= 8 ? 0 : 1;
            for (int i = 4; i < args.Length && erstes + i - 4 < 4; i++)
                ein[erstes + i - 4] = args[i];

            // Über geographische Koordinaten im Datum der Quelle, damit das Ziel als Text ausgegeben wird.
            // Dieser zweite Schritt beginnt mit der Höhe 0, daher liegt der Punkt auf dem Ellipsoid.
            position geo = Position.Get(0);
            geo.Datum = quelle.Datum;
            double[] laengeBreite;
            string fehler = new Rech(quelle, geo).Punkt(ein, out laengeBreite);
            string[] aus;
            fehler += new Rech(geo, ziel).Punkt(laengeBreite, out aus, false, 3);

            for (int i = 0; i < 4; i++)
                if (aus[i] != "")
                    Console.WriteLine("{0}: {1}", ziel.Bezeichnungen[i] == "" ? "Zone" : ziel.Bezeichnungen[i], aus[i].Trim());
            if (fehler != "")
                Console.WriteLine(fehler);
            return 0;
        }

        static bool Suchen(string system, string datumName, out position pos)
        {
            pos = Position.Get(system);
            if (Array.IndexOf(Position.GetNames(), system) < 0)
            {
                Console.WriteLine("Das System \"{0}\" steht nicht in der Datenbank.", system);
                return false;
            }
            if (Array.IndexOf(Datum.GetNames(), datumName) < 0)
            {
                Console.WriteLine("Das Datum \"{0}\" steht nicht in der Datenbank.", datumName);
                return false;
            }
            pos.Datum = Datum.Get(datumName).ID;
            return true;
        }
    }
}
