/*
 * Declares the enums and structs shared by the projection classes: flag sets for angle formats,
 * position types and calculation control, plus records for ellipsoids, datums and positions.
 */
using System;

namespace KooLibWin
{
    /// <summary>
    /// Every member except Georef (0) is a separate bit.
    /// </summary>
    [Flags()]
    public enum GeodEinheit
    {
        Georef = 0,
        Grad = 1,
        GradMin = 2,
        GradMinSek = 4,
        Rad = 8,
        Gon = 0x10,
        Mil = 0x20,
        Kompass = 0x40,
        NOSW = 0x80,
        NESW = 0x100,
        Einheit = 0x200,
        Zusammen = 0x400,
        Doppelpkt = 0x800,
        Slash = 0x1000,
        WertKenn = 0x2000
    }

    /// <summary>
    /// Members 0x0 to 0x6 are consecutive numbers that overlap in the low three bits (InvTrans 0x3
    /// equals Geodaet | Projiziert), so they form one small code rather than separate flags. From
    /// 0x8 upward each member is a single bit. The projection classes use these names as headings
    /// in error messages.
    /// </summary>
    [Flags()]
    public enum PosTyp
    {
        KartGeoz = 0x0,
        Geodaet = 0x1,
        Projiziert = 0x2,
        InvTrans = 0x3,
        Trans = 0x4,
        InvTransWinkel = 0x5,
        InvTransWinkel_Inception = 0x6,
        Zone = 0x8,
        no_Pos = 0x10,
        LNY_BEX = 0x20,
        no_hZ = 0x40,
        SdHzV = 0x80,
        SdHzh = 0x100,
        HdHzh = 0x200,
        Transverse_Merca = 0x400,
        Cassini_Soldner = 0x800,
        Lamb_Az_Equ_Area = 0x1000,
        Swissgrid = 0x2000,
        Krovak_occ = 0x4000,
        Lamb_Conf_Coni = 0x8000,
        Obliqu_Stereogra = 0x10000,
        Polar_Stereogra = 0x20000,
        Südhalbkugel = 0x40000,
        Universal = 0x80000,
        MGRS = 0x100000,
        LokalKart = 0x200000,
        dathei = 0x400000,
        proj = 0x800000,
        mobile = 0x1000000
    }

    /// <summary>
    /// OStereo reads a, e, e2 and einse2 from this struct; PolarStereo reads a, f and e.
    /// </summary>
    public struct ellipsoid
    {
        public int ID;
        public double a;
        public double b;
        public double f;
        public double e;
        public double e2;
        public double einse2;
        public double es2;
    }

    public struct datum
    {
        public int ID;
        public int Ellipsoid;
        public float[] bereich;
        public double dx;
        public double dy;
        public double dz;
        public double rx;
        public double ry;
        public double rz;
        public double m;
        public int ZielDatum;
    }

    public struct position
    {
        public int ID;
        public PosTyp Typ;
        public string[] Bezeichnungen;
        public float[] bereich;
        public int Datum;
        public double[] Parameter;
    }

    /// <summary>
    /// PolarStereo tests QuellS to treat grid input as southern, and ZielU to check latitude limits
    /// and write a zone letter.
    /// </summary>
    [Flags()]
    public enum Steuerung
    {
        None = 0,
        QuellZ = 1,
        ZielZ = 2,
        Offset = 4,
        QuellS = 8,
        ZielU = 16
    }
}
