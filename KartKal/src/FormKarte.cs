/*
 * A dialog for choosing the basis of a map: a reference system and a datum, taken from the
 * KooLibWin lists. On load it fills two drop-down lists by name and keeps matching ID lists, so a
 * chosen index maps back to a library entry. Choosing a system sets kartpos and moves the datum
 * list to that system's datum. Choosing a datum then overwrites kartpos.Datum. The caller reads
 * sys, dat and kartpos after the OK button closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using KooLibWin;

namespace KartKal
{
    /// <summary>
    /// Formular zur Eingabe der Grundlagen einer Wcs-Karte.
    /// </summary>
    public class FormKarte : Form
    {
        private IContainer components;
        private Button buttonÜber;
        private ComboBox comboBoxKartSys;
        private ComboBox comboBoxKartDat;

        /// <summary>
        /// These hold IDs in the same order as the combo box items, so index i here and
        /// SelectedIndex i name the same entry, and IndexOf turns an ID into a list position.
        /// </summary>
        private List<int> datums = new List<int>();
        private List<int> systeme = new List<int>();
        /// <summary>
        /// Ausgewähltes Referenzsystem (position.Name)
        /// </summary>
        public string sys = "";
        /// <summary>
        /// Ausgewähltes Datum (datum.Name)
        /// </summary>
        public string dat = "";
        /// <summary>
        /// Ausgewähltes Referenzsystem in allen Details.
        /// </summary>
        public position kartpos;
        /// <summary>
        /// int.MaxValue means no preset; only the two-argument constructor replaces these values.
        /// </summary>
        private int dati = int.MaxValue;
        private int sysi = int.MaxValue;

        /// <summary>
        /// Standardkonstruktor.
        /// </summary>
        public FormKarte()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Konstruktor mit Voreinstellungen.
        /// </summary>
        /// <param name="dati">ID des einzustellenden Datum</param>
        /// <param name="sysi">ID des einzustellenden Referenzsystem.</param>
        public FormKarte(int dati, int sysi)
        {
            // The presets are only stored here; the Load handler applies them once the form is
            // shown.
            this.dati = dati;
            this.sysi = sysi;
            InitializeComponent();
        }

        private void FormKarte_Load(object sender, EventArgs e)
        {
            // kartpos starts with entry 0 and datum 0, so it has a value before any selection
            // event replaces it.
            kartpos = Position.Get(0);
            kartpos.Datum = 0;
            comboBoxKartSys.BeginUpdate();
            string[] sarr = Position.GetNames();
            foreach (string s in sarr)
            {
                position pos = Position.Get(s);
                // Only systems that Trans.Kart can hold as plain easting/northing are listed:
                // zone-field, geographic, local and geocentric entries are skipped.
                if ((pos.Typ & PosTyp.Zone)!=PosTyp.Zone &&
                    (pos.Typ & PosTyp.Geodaet)!=PosTyp.Geodaet &&
                    (pos.Typ & PosTyp.dathei)!=PosTyp.dathei &&
                    (pos.Typ & PosTyp.proj)!=PosTyp.proj &&
                    (pos.Typ & PosTyp.LokalKart) != PosTyp.LokalKart &&
                    (pos.Typ & PosTyp.mobile) != PosTyp.mobile &&
                    pos.Typ!=PosTyp.KartGeoz
                    )
                {
                    systeme.Add(pos.ID);
                    comboBoxKartSys.Items.Add(s);
                }
            }
            comboBoxKartSys.EndUpdate();

            comboBoxKartDat.BeginUpdate();
            sarr = Datum.GetNames();
            foreach (string s in sarr)
            {
                datum da = Datum.Get(s);
                datums.Add(da.ID);
                comboBoxKartDat.Items.Add(s);
            }
            comboBoxKartDat.EndUpdate();

            // Setting SelectedIndex raises the system change handler, which sets kartpos, sys and
            // the datum list. For example, if sysi sits at position 2 in systeme, item 2 is
            // selected. A preset that isn't listed gives -1 and leaves no system selected.
            if (sysi < int.MaxValue) comboBoxKartSys.SelectedIndex = systeme.IndexOf(sysi);
            else comboBoxKartSys.SelectedIndex = 0;
            // This runs after the system is set, so a preset datum replaces the system's own
            // datum. Its change handler then writes kartpos.Datum and dat.
            if (dati < int.MaxValue) comboBoxKartDat.SelectedIndex = datums.IndexOf(dati);
        }

        private void comboBoxKartSys_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The system is fetched again by its shown name, which replaces kartpos and discards
            // any datum chosen earlier.
            kartpos = Position.Get(comboBoxKartSys.SelectedItem.ToString());
            // int.MaxValue means the system names no usual datum, so the first listed datum is
            // taken, also when it is shown already and no change event comes. A datum that isn't
            // listed gives -1 and clears the selection.
            if (kartpos.Datum == int.MaxValue) { comboBoxKartDat.SelectedIndex = 0; kartpos.Datum = datums[0]; }
            else comboBoxKartDat.SelectedIndex = datums.IndexOf(kartpos.Datum);
            sys = comboBoxKartSys.SelectedItem.ToString();
        }

        private void comboBoxKartDat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The index is -1 when the system's datum isn't listed. Then kartpos.Datum keeps the
            // system's value and dat keeps its last value.
            if (comboBoxKartDat.SelectedIndex != -1)
            {
                // Looking the datum up by name gives the same ID as datums[SelectedIndex], because
                // both lists were filled in the same order.
                kartpos.Datum = Datum.Get(comboBoxKartDat.SelectedItem.ToString()).ID;
                dat = comboBoxKartDat.SelectedItem.ToString();
            }
        }

        #region Vom Designer generierter Code

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base call also disposes the form's child controls.
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonÜber = new System.Windows.Forms.Button();
            this.comboBoxKartSys = new System.Windows.Forms.ComboBox();
            this.comboBoxKartDat = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // buttonÜber
            // 
            this.buttonÜber.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonÜber.Location = new System.Drawing.Point(12, 66);
            this.buttonÜber.Name = "buttonÜber";
            this.buttonÜber.Size = new System.Drawing.Size(189, 23);
            this.buttonÜber.TabIndex = 0;
            this.buttonÜber.Text = "übernehmen";
            this.buttonÜber.UseVisualStyleBackColor = true;
            // 
            // comboBoxKartSys
            // 
            this.comboBoxKartSys.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxKartSys.FormattingEnabled = true;
            this.comboBoxKartSys.Location = new System.Drawing.Point(12, 12);
            this.comboBoxKartSys.Name = "comboBoxKartSys";
            this.comboBoxKartSys.Size = new System.Drawing.Size(189, 21);
            this.comboBoxKartSys.TabIndex = 1;
            this.comboBoxKartSys.SelectedIndexChanged += new System.EventHandler(this.comboBoxKartSys_SelectedIndexChanged);
            // 
            // comboBoxKartDat
            // 
            this.comboBoxKartDat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxKartDat.FormattingEnabled = true;
            this.comboBoxKartDat.Location = new System.Drawing.Point(12, 39);
            this.comboBoxKartDat.Name = "comboBoxKartDat";
            this.comboBoxKartDat.Size = new System.Drawing.Size(189, 21);
            this.comboBoxKartDat.TabIndex = 2;
            this.comboBoxKartDat.SelectedIndexChanged += new System.EventHandler(this.comboBoxKartDat_SelectedIndexChanged);
            // 
            // FormKarte
            // 
            this.AcceptButton = this.buttonÜber;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(213, 102);
            this.Controls.Add(this.comboBoxKartDat);
            this.Controls.Add(this.comboBoxKartSys);
            this.Controls.Add(this.buttonÜber);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormKarte";
            this.Text = "Kartengrundlage";
            this.Load += new System.EventHandler(this.FormKarte_Load);
            this.ResumeLayout(false);

        }

        #endregion
        #endregion
    }
}
