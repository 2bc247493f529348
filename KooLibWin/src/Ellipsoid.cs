using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace KooLibWin
{
    /// <summary>
    /// Ellipsoid records in KooFind.ell: a flag byte, a length-prefixed name, an Int32 ID, and 7
    /// doubles. On any failure or no match, an empty ellipsoid is returned.
    /// </summary>
    public static class Ellipsoid
    {
        public static readonly string datei = Path.Combine(Global.Programmpfad, "KooFind.ell");

        /// <summary>
        /// Information von Datenbank über den Ellipsoiden ziehen nach ID
        /// </summary>
        /// <param name="ID">ID des Ellipsoiden</param>
        /// <returns></returns>
        public static ellipsoid Get(int ID)
        {
            try
            {
                ellipsoid ell = new ellipsoid();
                using (FileStream File = new FileStream(datei, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader br = new BinaryReader(File);
                    // PeekChar decodes a character. At end of stream it returns -1 and ends the
                    // scan.
                    while (br.PeekChar() != -1)
                    {
                        File.Position++;   //varCheck
                        br.ReadString();   //Name 
                        if (br.ReadInt32() == ID)  //Position
                        {
                            ell.ID = ID;
                            ell.a = br.ReadDouble(); //a
                            ell.b = br.ReadDouble(); //b
                            ell.f = br.ReadDouble(); //f
                            ell.e2 = br.ReadDouble(); //e2
                            ell.e = br.ReadDouble(); //e1
                            ell.einse2 = br.ReadDouble(); //einse2
                            ell.es2 = br.ReadDouble(); //eseinse2
                            return ell;
                        }
                        // The ID has already been read, so only the 7 doubles (56 bytes) are
                        // skipped.
                        File.Position += (7 * 8); //alles was rest eingelesen werden muss: alles
                    }
                    br.Close();
                }
            }
            catch { }
            return new ellipsoid();
        }

        /// <summary>
        /// Information von Datenbank über den Ellipsoiden ziehen nach Name
        /// </summary>
        /// <param name="name">Name des Ellipsoiden</param>
        /// <returns></returns>
        public static ellipsoid Get(string name)
        {
            try
            {
                ellipsoid ell = new ellipsoid();
                using (FileStream File = new FileStream(datei, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader br = new BinaryReader(File);
                    while (br.PeekChar() != -1)
                    {
                        File.Position++;   //varCheck
                        if (br.ReadString() == name)    //Name kommt nach varCheck
                        {
                            ell.ID = br.ReadInt32();    //Position
                            ell.a = br.ReadDouble(); //a
                            ell.b = br.ReadDouble(); //b
                            ell.f = br.ReadDouble(); //f
                            ell.e2 = br.ReadDouble(); //e2
                            ell.e = br.ReadDouble(); //e1
                            ell.einse2 = br.ReadDouble(); //einse2
                            ell.es2 = br.ReadDouble(); //eseinse2
                            return ell;
                        }
                        // When the name does not match, the ID and the 7 doubles (60 bytes) are
                        // skipped.
                        File.Position += (4 + 7 * 8); //alles was rest eingelesen werden muss: alles
                    }
                    br.Close();
                }
            }
            catch { }
            return new ellipsoid();
        }

        /// <summary>
        /// Alle ellipsoiden aus der Datenbank lesen
        /// </summary>
        /// <returns>Namen aller Ellipsoiden in der Datenbank</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", 
			Justification = "Reviewed. Suppression is OK here.")]
        public static string[] GetNames()
        {
            try
            {
                List<String> neunamen = new List<String>();
                using (FileStream File = new FileStream(datei, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader br = new BinaryReader(File);
                    // The step adds 60 bytes after the name has been read: 4 for the ID and 56 for
                    // the doubles.
                    for (long pos = File.Position; pos < File.Length; pos = File.Position + 60)
                    {
                        File.Position = pos;
                        // Only records whose flag byte is false are listed.
                        if (!br.ReadBoolean()) //varCheck (false -> kein Bereich)
                        {
                            neunamen.Add(br.ReadString());
                        }
                        else
                            br.ReadString();
                    }
                    br.Close();
                }
                return neunamen.ToArray();
            }
            catch { return new string[] { "Dateifehler" } ; }
        }
    }
}
