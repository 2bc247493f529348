using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KooLibWin.Tests
{
    /// <summary>Runs a test that writes into the shipped databases and puts them back afterwards.</summary>
    internal static class Dateien
    {
        internal static void Gesichert(Action test)
        {
            string[] namen = { Position.datei, Datum.datei, Ellipsoid.datei };
            byte[][] alt = Array.ConvertAll(namen, File.ReadAllBytes);
            try { test(); }
            finally { for (int i = 0; i < namen.Length; i++) File.WriteAllBytes(namen[i], alt[i]); }
        }

        /// <summary>Appends a record to KooFind.dat (or writes it in front), deleted or not.</summary>
        internal static void DatumSchreiben(string name, int id, float[] bereich, bool geloescht, bool vorn)
        {
            byte[] alt = File.ReadAllBytes(Datum.datei);
            using (BinaryWriter w = new BinaryWriter(File.Create(Datum.datei)))
            {
                if (!vorn) w.Write(alt);
                w.Write(geloescht); w.Write(name); w.Write(id); w.Write(0); w.Write(0);
                foreach (float f in bereich) w.Write(f);
                for (int i = 0; i < 7; i++) w.Write(0.0);
                if (vorn) w.Write(alt);
            }
        }
    }
}
