/*
 * Runs the example program's Main against the shipped databases with the console redirected. It
 * checks the printed lines of two conversions and the messages for a system or datum name that is
 * not in the database.
 */
using System;
using System.IO;
using Xunit;

namespace KooLibWin.Tests
{
    /// <summary>The library's example: one coordinate from the command line into another system.</summary>
    public class BeispielTests
    {
        static string Lauf(params string[] args)
        {
            // Console.Out is put back in finally, so a Main that throws still leaves later tests
            // writing to the real console. The exit code is ignored and only the captured text is
            // checked.
            TextWriter alt = Console.Out;
            StringWriter aus = new StringWriter();
            Console.SetOut(aus);
            try { KooLibWin.Beispiel.Program.Main(args); }
            finally { Console.SetOut(alt); }
            return aus.ToString();
        }

        [Fact]
        public void WGS84_Grad_nach_Gauss_Krueger_und_falscher_Name()
        {
            string aus = Lauf("Geographisch Grad", "WGS84", "Gauß-Krüger 3°", "DHDN", "50.5", "9.5");
            Assert.Contains("Rechtswert: 3535548.7", aus);
            Assert.Contains("Hochwert: 5596143.8", aus);
            // on the ellipsoid: the given height of 500 m is not used
            Assert.Contains("X: 4177659.857", Lauf("Geographisch Grad", "WGS84", "Geozentrisch XYZ", "WGS84", "48.137", "11.575", "500"));
            Assert.Contains("steht nicht in der Datenbank", Lauf("Geographisch Grad", "WGS84", "Gaus-Krüger", "DHDN", "50.5", "9.5"));
            Assert.Contains("Datum \"WGS 84\"", Lauf("Geographisch Grad", "WGS 84", "UTM", "WGS84", "50.5", "9.5"));
        }
    }
}
