/*
 * Builds the KartKal main form and checks that its system and datum combo boxes list exactly the
 * names from the shipped databases, with eight systems and the first one selected. It also checks
 * that looking up each system by name and by ID gives the same type, datum, labels, range and
 * parameters.
 */
using System.Linq;
using System.Windows.Forms;
using KartKal;
using Xunit;

namespace KooLibWin.Tests
{
    /// <summary>KartKal starts: its lists hold every system and datum of the shipped databases.</summary>
    public class StartTests
    {
        [Fact]
        public void Hauptfenster_mit_Listen()
        {
            using (FormKartKal f = new FormKartKal())
            {
                // A missing control name gives null, and the test then fails on first use.
                ComboBox sys = (ComboBox)f.Controls["comboBoxSys"], dat = (ComboBox)f.Controls["comboBoxDat"];
                Assert.Equal(Position.GetNames(), sys.Items.Cast<string>());
                Assert.Equal(Datum.GetNames(), dat.Items.Cast<string>());
                Assert.Equal(8, sys.Items.Count);
                Assert.Equal(0, sys.SelectedIndex);
            }
        }

        [Fact]
        public void System_nach_Name_und_ID_gleich()
        {
            foreach (string n in Position.GetNames())
            {
                // b is looked up through a's ID, so the name-to-ID path is exercised.
                position a = Position.Get(n), b = Position.Get(a.ID);
                Assert.Equal(a.Typ, b.Typ);
                Assert.Equal(a.Datum, b.Datum);
                Assert.Equal(a.Bezeichnungen, b.Bezeichnungen);
                Assert.Equal(a.bereich, b.bereich);
                Assert.Equal(a.Parameter, b.Parameter);
            }
        }
    }
}
