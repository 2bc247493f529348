/*
 * Lets a user calibrate a scanned map image. The picture is shown in a pannable main view, a
 * tenfold zoom and a scaled thumbnail; control points are picked in the zoom to a tenth of a pixel
 * and given typed coordinates. A KooLibWin.Trans.Kart collects the points, computes the
 * transformation and reports residuals. Three shared rectangles tie the views together: pic1srcrec
 * is the main viewport, pic2srcrec the zoom window, and recPic3Pic1 the viewport outline on the
 * thumbnail; every change to them ends in pic1bildSet or pic2bildSet. Calibrations are read from
 * and written to a .CAL text file beside the image, and menu commands batch-process such files in
 * a folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

namespace KartKal
{
	/// <summary>
	/// Main window; all state lives in the fields below and is changed only by the UI event
	/// handlers.
	/// </summary>
	public class FormKartKal : Form
	{
		/// <summary>
		/// Holds what the folder-linking command reads from one .CAL file: the four corner
		/// coordinates, the image path, one neighbour file name per side ("" while unassigned) and,
		/// in daten, every line starting with '#', which is written back unchanged.
		/// </summary>
		internal struct calDat
		{
			internal calPkt TL;

			internal calPkt TR;

			internal calPkt BR;

			internal calPkt BL;

			internal string bilddatei;

			internal string Top;

			internal string Left;

			internal string Right;

			internal string Bottom;

			internal List<string> daten;
		}

		/// <summary>
		/// One corner of a map sheet as read from a corner line: passpunkt from the second comma
		/// field, länge from the third, breite from the fourth.
		/// </summary>
		internal struct calPkt
		{
			internal double länge;

			internal double breite;

			internal byte passpunkt;
		}

		/// <summary>
		/// Folder holding the cursor files Cursor1.cur and Cursor2.cur, taken from the current
		/// directory when the form is created.
		/// </summary>
		private string pfad = Environment.CurrentDirectory;
		/// <summary>
		/// Set once an image is loaded; the main view's mouse handlers do nothing before that.
		/// </summary>
		private bool pic1set;
		/// <summary>
		/// Pixel size of the loaded image, used for all clamping of the viewport and the zoom
		/// window.
		/// </summary>
		private Size bildsize = Size.Empty;
		private string bilddatei;
		/// <summary>
		/// Back buffers for the main view, zoom and thumbnail; pic3origbild keeps the plain
		/// thumbnail so old markers can be erased by copying it back over pic3bild.
		/// </summary>
		private Bitmap pic1bild;
		private Bitmap pic2bild;
		private Bitmap pic3bild;
		private Bitmap pic3origbild;
		/// <summary>
		/// Part of the image, in image pixels, shown in the main view; its size always equals the
		/// picture box, so the view is drawn 1:1.
		/// </summary>
		private Rectangle pic1srcrec;

		private Rectangle pic1dstrec;

		/// <summary>
		/// 20x20 image pixels shown in the 200x200 zoom box, a tenfold magnification; its location
		/// is the window's top-left corner.
		/// </summary>
		private Rectangle pic2srcrec;

		private Rectangle pic2dstrec;

		/// <summary>
		/// True while the right button is held on the main view, which pans the viewport.
		/// </summary>
		private bool pic1down;

		private bool pic2down;

		/// <summary>
		/// Last mouse position during a pan; Point.Empty means the drag has not yet recorded a
		/// start point.
		/// </summary>
		private Point pic1mouseloc = Point.Empty;

		/// <summary>
		/// System and datum in which coordinates are shown and typed; follows the two combo boxes.
		/// </summary>
		private KooLibWin.position anzpos;

		/// <summary>
		/// System and datum of the map itself, written to the '##' line of the .CAL file and given
		/// to the transformation.
		/// </summary>
		private KooLibWin.position kartpos;

		private KooLibWin.Trans.Kart transkart;

		/// <summary>
		/// True when transkart may be used to turn pixels into coordinates; coordinates are shown
		/// under the mouse only while it is set.
		/// </summary>
		private bool kartok;

		/// <summary>
		/// Image position of the point picked in the zoom, in tenths of a pixel; NaN in the first
		/// element means nothing is picked.
		/// </summary>
		private double[] transpkt = new double[2] { double.NaN, double.NaN };

		/// <summary>
		/// Original thumbnail width, used as the length of the thumbnail's longer side for every
		/// loaded image.
		/// </summary>
		private int picbox3orig;

		/// <summary>
		/// Main viewport expressed in thumbnail pixels, drawn as the outline on the thumbnail.
		/// </summary>
		private Rectangle recPic3Pic1;

		/// <summary>
		/// Thumbnail pixels per image pixel.
		/// </summary>
		private double fakPic3;

		/// <summary>
		/// Datum IDs in the same order as the datum combo box items, so an item index maps to an ID
		/// and IndexOf maps an ID back.
		/// </summary>
		private List<int> datums = new List<int>();

		/// <summary>
		/// System IDs in the same order as the system combo box items.
		/// </summary>
		private List<int> systeme = new List<int>();

		/// <summary>
		/// Unsaved calibration changes; checked before another image is loaded and when the window
		/// closes.
		/// </summary>
		private bool geändert;

		private IContainer components;

		private MenuStrip menuStrip1;

		private ToolStripMenuItem bildLadenToolStripMenuItem;

		private Label labelBildKoo;

		private PictureBox pictureBox1;

		private PictureBox pictureBox2;

		private OpenFileDialog openFileDialog1;

		private Label labelNaturKoo;

		private ComboBox comboBoxSys;

		private ComboBox comboBoxDat;

		private Label labelBildKooSel;

		private Label labelKoo1;

		private Label labelKoo2;

		private TextBox textBoxKoo1;

		private TextBox textBoxKoo2;

		private Button buttonSpeich;

		private Label labelVerbesserung;

		private Label labelStat;

		private Button buttonLösch;

		private Button buttonRück;

		private Button buttonVor;

		private Label labelCount;

		private PictureBox pictureBox3;

		private ToolStripMenuItem kalibrierungSpeichernToolStripMenuItem;

		private ToolStripMenuItem verknüpfenToolStripMenuItem;

		private FolderBrowserDialog folderBrowserDialog1;

		private ToolStripMenuItem überToolStripMenuItem;

		private TextBox textBoxKoo4;

		private TextBox textBoxKoo3;

		private Label labelKoo4;

		private Label labelKoo3;

		private ToolStripMenuItem kartengrundlageÄndernToolStripMenuItem;

		private CheckBox checkBoxAktiv;

		private ToolStripMenuItem nH50ToolStripMenuItem;

		private ToolStripMenuItem bereinigenToolStripMenuItem;

		/// <summary>
		/// Neighbour file names read from the corner lines (top, bottom, left, right) and written
		/// back on save; "*" when no .CAL was read.
		/// </summary>
		private string oben = "*";

		private string unten = "*";

		private string links = "*";

		private string rechts = "*";

		/// <summary>
		/// Sets up the drawing buffers for the current box sizes and fills the system and datum
		/// lists.
		/// </summary>
		public FormKartKal()
		{
			InitializeComponent();
			pic1srcrec = new Rectangle(0, 0, pictureBox1.Width, pictureBox1.Height);
			pic1dstrec = new Rectangle(0, 0, pictureBox1.Width, pictureBox1.Height);
			pic1bild = new Bitmap(pictureBox1.Width, pictureBox1.Height);
			// A 20x20 source drawn into the 200x200 zoom box makes each image pixel a 10x10 block;
			// every conversion between zoom and image coordinates multiplies or divides by 10 for
			// this reason.
			pic2srcrec = new Rectangle(0, 0, 20, 20);
			pic2dstrec = new Rectangle(0, 0, pictureBox2.Width, pictureBox2.Height);
			pic2bild = new Bitmap(pictureBox2.Width, pictureBox2.Height);
			// Loads the cursor from the folder in pfad; a missing file makes the Cursor
			// constructor throw.
			pictureBox2.Cursor = new Cursor(pfad + "/Cursor2.cur");
			pictureBox1.Image = pic1bild;
			pictureBox2.Image = pic2bild;
			pic3bild = new Bitmap(pictureBox3.Width, pictureBox3.Height);
			pic3origbild = new Bitmap(pictureBox3.Width, pictureBox3.Height);
			pictureBox3.Image = pic3bild;
			picbox3orig = pictureBox3.Width;
			// Starting scale before any image is loaded; bildLadenToolStripMenuItem_Click replaces
			// it with the image's own scale.
			fakPic3 = (double)pictureBox3.Width / pictureBox1.Width;
			recPic3Pic1 = new Rectangle(0, 0, (int)(pictureBox1.Width * fakPic3), (int)(pictureBox1.Height * fakPic3));
			anzpos = KooLibWin.Position.Get(0);
			anzpos.Datum = 0;
			kartpos = KooLibWin.Position.Get(0);
			kartpos.Datum = 0;
			comboBoxSys.BeginUpdate();
			string[] names = KooLibWin.Position.GetNames();
			// Each name is looked up once so its ID lands at the same index as its combo item.
			foreach (string name in names)
			{
				KooLibWin.position pos = KooLibWin.Position.Get(name);
				systeme.Add(pos.ID);
				comboBoxSys.Items.Add(name);
			}
			comboBoxSys.EndUpdate();
			comboBoxDat.BeginUpdate();
			names = KooLibWin.Datum.GetNames();
			foreach (string name in names)
			{
				KooLibWin.datum dat = KooLibWin.Datum.Get(name);
				datums.Add(dat.ID);
				comboBoxDat.Items.Add(name);
			}
			comboBoxDat.EndUpdate();
			// Selecting the first system last fires comboBoxSys_SelectedIndexChanged, which needs
			// both lists filled to set the datum box and the input labels.
			comboBoxSys.SelectedIndex = 0;
		}

		/// <summary>
		/// The left button only swaps in a cursor while held; the pick happens on release. The
		/// right button starts panning, which pictureBox1_MouseMove carries out.
		/// </summary>
		private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				pictureBox1.Cursor = new Cursor(pfad + "/Cursor1.cur");
			}
			else if (e.Button == MouseButtons.Right)
			{
				pic1down = true;
			}
		}

		private void pictureBox1_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// The cursor loaded at MouseDown is released here.
				Cursor alt = pictureBox1.Cursor;
				pictureBox1.Cursor = Cursors.Cross;
				if (alt != Cursors.Cross) alt.Dispose();
				// Without an image there is nothing to zoom into.
				if (!pic1set)
				{
					return;
				}
				// The click point becomes the top-left of the zoom window, not its centre, and is
				// clamped so the 21-pixel span stays inside the image. Example: in an
				// 800-pixel-wide image a click mapped to X 795 gives 800 - 21 = 779.
				Point pt = Point.Add(pic1srcrec.Location, new Size(e.Location));
				if (pt.X < 0)
				{
					pt.X = 0;
				}
				else if (pt.X + 21 > bildsize.Width)
				{
					pt.X = bildsize.Width - 21;
				}
				if (pt.Y < 0)
				{
					pt.Y = 0;
				}
				else if (pt.Y + 21 > bildsize.Height)
				{
					pt.Y = bildsize.Height - 21;
				}
				pic2srcrec.Location = pt;
				pic2bildSet();
			}
			else if (e.Button == MouseButtons.Right)
			{
				// Clearing the stored position makes the next pan start fresh.
				pic1mouseloc = Point.Empty;
			}
			pic1down = false;
		}

		/// <summary>
		/// Loads an image and reads its .CAL file if present, building the transformation from it,
		/// or else asks for the map's system through FormKarte; then sizes the thumbnail and draws
		/// all views.
		/// </summary>
		private void bildLadenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			FormKarte formKarte;
			// Unsaved changes to the current calibration are offered for saving before they are
			// replaced.
			if (geändert && MessageBox.Show("Geänderte Kalibrirung speichern?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				kalibrierungSpeichernToolStripMenuItem_Click(sender, new EventArgs());
				geändert = false;
			}
			if (openFileDialog1.ShowDialog() != DialogResult.OK)
			{
				// Cancelling keeps the current image and only resets the point selection.
				RefreshPkt(0);
				return;
			}
			geändert = false;
			checkBoxAktiv.Enabled = false;
			// The image is opened only to learn its size; disposing it right away releases the
			// file.
			using (Image bild = Image.FromFile(openFileDialog1.FileName)) bildsize = bild.Size;
			labelStat.Text = "";
			int formwidth;
			// The main view shrinks to an image smaller than it, and a larger image caps it at the
			// form width minus 237 and form height minus 96 pixels. Each resize fires
			// pictureBox1_SizeChanged.
			if (bildsize.Width < pictureBox1.Width)
			{
				pictureBox1.Width = bildsize.Width;
			}
			else
			{
				formwidth = base.Width - 237;
				if (bildsize.Width >= formwidth)
				{
					pictureBox1.Width = formwidth;
				}
			}
			int formheight;
			if (bildsize.Height < pictureBox1.Height)
			{
				pictureBox1.Height = bildsize.Height;
			}
			else
			{
				formheight = base.Height - 96;
				if (bildsize.Height >= formheight)
				{
					pictureBox1.Height = formheight;
				}
			}
			pic1set = true;
			bilddatei = openFileDialog1.FileName;
			base.Text = "KartKal " + bilddatei;
			labelNaturKoo.Text = "";
			bool calok = false;
			oben = "*";
			unten = "*";
			links = "*";
			rechts = "*";
			if (File.Exists(Path.ChangeExtension(bilddatei, ".CAL")))
			{
				string[] tmpTL = new string[4];
				string[] tmpTR = new string[4];
				string[] tmpBR = new string[4];
				string[] tmpBL = new string[4];
				using (StreamReader sr = File.OpenText(Path.ChangeExtension(bilddatei, ".CAL")))
				{
					while (sr.Peek() != -1)
					{
						string zeile = sr.ReadLine();
						// The first character is dropped before splitting, so for a corner line
						// "$GPMTL,1,a,b,n" splits holds GPMTL, 1, a, b, n, and for a "##ID,Datum"
						// line splits[0] still starts with '#'.
						string[] splits = zeile.Substring(1).Split(',');
						if (!zeile.StartsWith("#"))
						{
							if (zeile.StartsWith("$GPMTL"))
							{
								// The corner arrays take the third field at index 2 and the fourth
								// at index 1, the order
								// kalibrierungSpeichernToolStripMenuItem_Click writes them as
								// koo[2] then koo[1]; index 0 and 3 stay null.
								oben = splits[4];
								tmpTL[2] = splits[2];
								tmpTL[1] = splits[3];
							}
							else if (zeile.StartsWith("$GPMTR"))
							{
								rechts = splits[4];
								tmpTR[2] = splits[2];
								tmpTR[1] = splits[3];
							}
							else if (zeile.StartsWith("$GPMBR"))
							{
								unten = splits[4];
								tmpBR[2] = splits[2];
								tmpBR[1] = splits[3];
							}
							else if (zeile.StartsWith("$GPMBL"))
							{
								links = splits[4];
								tmpBL[2] = splits[2];
								tmpBL[1] = splits[3];
							}
						}
						else if (splits[0].StartsWith("#"))
						{
							// A "##" line sets the map system and datum and starts a new
							// transformation; control point lines are taken only after it, and any
							// parse failure abandons the rest of the file.
							try
							{
								kartpos = KooLibWin.Position.Get(int.Parse(splits[0].Substring(1)));
								kartpos.Datum = int.Parse(splits[1]);
								transkart = new KooLibWin.Trans.Kart(kartpos);
								calok = true;
							}
							catch
							{
								calok = false;
								break;
							}
						}
						else if (calok)
						{
							if (splits.Length == 4)
							{
								transkart.Add(new double[2]
								{
									KooLibWin.Global.Parse(splits[0]),
									KooLibWin.Global.Parse(splits[1])
								}, new string[4]
								{
									"",
									splits[2],
									splits[3],
									"0"
								}, kartpos);
							}
							else if (splits.Length == 8)
							{
								KooLibWin.position tmpPKt = KooLibWin.Position.Get(int.Parse(splits[6]));
								tmpPKt.Datum = int.Parse(splits[7]);
								transkart.Add(new double[2]
								{
									KooLibWin.Global.Parse(splits[0]),
									KooLibWin.Global.Parse(splits[1])
								}, new string[4]
								{
									splits[2],
									splits[3],
									splits[4],
									splits[5]
								}, tmpPKt);
							}
						}
					}
				}
				// Corner coordinates are taken in system 0 with datum 0, the same system the save
				// routine converts the corners into.
				KooLibWin.position tmpPosKt = KooLibWin.Position.Get(0);
				tmpPosKt.Datum = 0;
				if (calok)
				{
					// Corners join as active only when fewer than two control points were read,
					// otherwise inactive. Example: a file with the corner lines and one point
					// gives count 1, so all corners are active.
					calok = transkart.ParaRech();
					bool eckenAktiv = transkart.count < 2;
					// The display switches to the map's own system and datum.
					comboBoxSys.SelectedIndex = systeme.IndexOf(kartpos.ID);
					comboBoxDat.SelectedIndex = datums.IndexOf(kartpos.Datum);
					// Add returning true means the corner was accepted, so its flag is the last
					// entry in aktiv.
					if (!string.IsNullOrEmpty(tmpTL[1]) && !string.IsNullOrEmpty(tmpTL[2]) && transkart.Add(new double[2], tmpTL, tmpPosKt))
					{
						transkart.aktiv[transkart.count - 1] = eckenAktiv;
					}
					if (!string.IsNullOrEmpty(tmpTR[1]) && !string.IsNullOrEmpty(tmpTR[2]) && transkart.Add(new double[2]
					{
						bildsize.Width - 1,
						0.0
					}, tmpTR, tmpPosKt))
					{
						transkart.aktiv[transkart.count - 1] = eckenAktiv;
					}
					if (!string.IsNullOrEmpty(tmpBL[1]) && !string.IsNullOrEmpty(tmpBL[2]) && transkart.Add(new double[2]
					{
						0.0,
						bildsize.Height - 1
					}, tmpBL, tmpPosKt))
					{
						transkart.aktiv[transkart.count - 1] = eckenAktiv;
					}
					if (!string.IsNullOrEmpty(tmpBR[1]) && !string.IsNullOrEmpty(tmpBR[2]) && transkart.Add(new double[2]
					{
						bildsize.Width - 1,
						bildsize.Height - 1
					}, tmpBR, tmpPosKt))
					{
						transkart.aktiv[transkart.count - 1] = eckenAktiv;
					}
					// Parameters are recomputed so the corner flags take effect.
					transkart.ParaRech();
					labelStat.Text = "Passpunkte: " + transkart.aktcount;
					kartok = true;
				}
				// Reached when the file had no usable header or ParaRech failed: the map system is
				// asked for again and a new transformation replaces the one read, so control
				// points from the file are dropped and only the corners are added.
				if (!calok)
				{
					formKarte = new FormKarte();
					formKarte.ShowDialog();
					kartpos = formKarte.kartpos;
					comboBoxSys.SelectedItem = formKarte.sys;
					if (formKarte.dat != "")
					{
						comboBoxDat.SelectedItem = formKarte.dat;
					}
					transkart = new KooLibWin.Trans.Kart(kartpos);
					formKarte.Dispose();
					// Setting calok keeps the no-file branch below from asking a second time.
					calok = true;
					if (!string.IsNullOrEmpty(tmpTL[1]) && !string.IsNullOrEmpty(tmpTL[2]))
					{
						transkart.Add(new double[2], tmpTL, tmpPosKt);
					}
					if (!string.IsNullOrEmpty(tmpTR[1]) && !string.IsNullOrEmpty(tmpTR[2]))
					{
						transkart.Add(new double[2]
						{
							bildsize.Width - 1,
							0.0
						}, tmpTR, tmpPosKt);
					}
					if (!string.IsNullOrEmpty(tmpBL[1]) && !string.IsNullOrEmpty(tmpBL[2]))
					{
						transkart.Add(new double[2]
						{
							0.0,
							bildsize.Height - 1
						}, tmpBL, tmpPosKt);
					}
					if (!string.IsNullOrEmpty(tmpBR[1]) && !string.IsNullOrEmpty(tmpBR[2]))
					{
						transkart.Add(new double[2]
						{
							bildsize.Width - 1,
							bildsize.Height - 1
						}, tmpBR, tmpPosKt);
					}
					labelStat.Text = "Passpunkte: " + transkart.aktcount;
					kartok = true;
				}
			}
			// With no .CAL file the transformation starts empty and kartok stays false until two
			// points are stored.
			if (!calok)
			{
				formKarte = new FormKarte();
				formKarte.ShowDialog();
				kartpos = formKarte.kartpos;
				comboBoxSys.SelectedItem = formKarte.sys;
				if (formKarte.dat != "")
				{
					comboBoxDat.SelectedItem = formKarte.dat;
				}
				transkart = new KooLibWin.Trans.Kart(kartpos);
				formKarte.Dispose();
				kartok = false;
			}
			// Both views start at the image's top-left corner.
			pic1srcrec.Location = new Point(0, 0);
			pic2srcrec.Location = new Point(0, 0);
			Graphics g = Graphics.FromImage(pic3bild);
			// The thumbnail keeps the image's aspect ratio with its longer side equal to
			// picbox3orig. Example: a 1000x2000 image with picbox3orig 200 gives a 100x200
			// thumbnail and fakPic3 0.1.
			if (bildsize.Width < bildsize.Height)
			{
				formwidth = picbox3orig;
				formheight = bildsize.Width * formwidth / bildsize.Height;
				fakPic3 = (double)picbox3orig / bildsize.Height;
			}
			else
			{
				formheight = picbox3orig;
				formwidth = bildsize.Height * formheight / bildsize.Width;
				fakPic3 = (double)picbox3orig / bildsize.Width;
			}
			pictureBox3.Width = formheight;
			pictureBox3.Height = formwidth;
			using (Image bild = Image.FromFile(bilddatei)) g.DrawImage(bild, new Rectangle(0, 0, formheight, formwidth), new Rectangle(0, 0, bildsize.Width, bildsize.Height), GraphicsUnit.Pixel);
			g.Dispose();
			// The plain thumbnail is kept so pic1bildSet can erase old markers by redrawing it.
			pic3origbild = new Bitmap(pic3bild);
			pictureBox3.Image = pic3bild;
			// The viewport outline is rescaled to the new factor before the views are drawn.
			recPic3Pic1 = new Rectangle(0, 0, (int)(pictureBox1.Width * fakPic3), (int)(pictureBox1.Height * fakPic3));
			pic1bildSet();
			pic2bildSet();
			RefreshPkt(0);
		}

		/// <summary>
		/// Redraws the main view from the image file at pic1srcrec with a red circle around each
		/// stored point, then restores the plain thumbnail and draws the viewport outline and point
		/// dots on it. recPic3Pic1's position is derived from pic1srcrec only here, so every
		/// viewport change must end with this call.
		/// </summary>
		private void pic1bildSet()
		{
			if (bilddatei == null)
			{
				return;
			}
			Graphics g = Graphics.FromImage(pic1bild);
			using (Image bild = Image.FromFile(bilddatei)) g.DrawImage(bild, pic1dstrec, pic1srcrec, GraphicsUnit.Pixel);
			Pen p = new Pen(Color.Red, 4f);
			if (transkart.count > 0)
			{
				foreach (double[] pl in transkart.xy)
				{
					// Points are in image pixels; subtracting the viewport origin gives box
					// pixels, and the -10 offset centres the 20-pixel circle.
					g.DrawEllipse(p, (int)(pl[0] - pic1srcrec.X) - 10, (int)(pl[1] - pic1srcrec.Y) - 10, 20, 20);
				}
			}
			pictureBox1.Image = pic1bild;
			g = Graphics.FromImage(pic3bild);
			g.DrawImage(pic3origbild, 0, 0);
			p.Width = 1f;
			// Example: a viewport at X 950 with fakPic3 0.1 puts the outline at thumbnail X 95.
			recPic3Pic1.X = (int)(pic1srcrec.X * fakPic3);
			recPic3Pic1.Y = (int)(pic1srcrec.Y * fakPic3);
			g.DrawRectangle(p, recPic3Pic1);
			if (transkart.count > 0)
			{
				foreach (double[] pl in transkart.xy)
				{
					g.FillEllipse(Brushes.Red, (int)(pl[0] * fakPic3) - 4, (int)(pl[1] * fakPic3) - 4, 8, 8);
				}
			}
			pictureBox3.Image = pic3bild;
			g.Dispose();
			p.Dispose();
		}

		/// <summary>
		/// Redraws the zoom window from the image file, a violet circle for the picked point and
		/// red ones for stored points. Image positions become zoom pixels by subtracting
		/// pic2srcrec's origin and multiplying by 10, so a point at X 105.7 with the window at 100
		/// is drawn around zoom X 57.
		/// </summary>
		private void pic2bildSet()
		{
			if (bilddatei == null)
			{
				return;
			}
			Graphics g = Graphics.FromImage(pic2bild);
			// Nearest-neighbour scaling keeps each image pixel a sharp 10x10 block instead of
			// blending neighbours.
			g.InterpolationMode = InterpolationMode.NearestNeighbor;
			using (Image bild = Image.FromFile(bilddatei)) g.DrawImage(bild, pic2dstrec, pic2srcrec, GraphicsUnit.Pixel);
			Pen p1 = new Pen(Color.Violet, 4f);
			if (!double.IsNaN(transpkt[0]))
			{
				g.DrawEllipse(p1, (int)((transpkt[0] - pic2srcrec.X) * 10.0) - 5, (int)((transpkt[1] - pic2srcrec.Y) * 10.0) - 5, 10, 10);
			}
			if (transkart.count > 0)
			{
				p1.Color = Color.Red;
				foreach (double[] pl in transkart.xy)
				{
					g.DrawEllipse(p1, (int)((pl[0] - pic2srcrec.X) * 10.0 - 5.0), (int)((pl[1] - pic2srcrec.Y) * 10.0 - 5.0), 10, 10);
				}
			}
			pictureBox2.Image = pic2bild;
			g.Dispose();
			p1.Dispose();
		}

		private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
		{
			if (!pic1set)
			{
				return;
			}
			// Box coordinates plus the viewport origin give image pixels, printed as five-digit
			// numbers after the X and Y prefixes.
			labelBildKoo.Text = (pic1srcrec.X + e.X).ToString("X = 00000") + " " + (pic1srcrec.Y + e.Y).ToString("Y = 00000");
			if (kartok)
			{
				string[] pt = transkart.Rech(new double[2]
				{
					pic1srcrec.X + e.X,
					pic1srcrec.Y + e.Y
				}, anzpos);
				// KartGeoz results show four parts, all other types three.
				if (anzpos.Typ == KooLibWin.PosTyp.KartGeoz)
				{
					labelNaturKoo.Text = pt[0] + " " + pt[1] + " " + pt[2] + " " + pt[3];
				}
				else
				{
					labelNaturKoo.Text = pt[0] + " " + pt[1] + " " + pt[2];
				}
			}
			// Panning follows; the first move after the right button goes down only records the
			// position.
			if (!pic1down)
			{
				return;
			}
			if (pic1mouseloc == Point.Empty)
			{
				pic1mouseloc = e.Location;
				return;
			}
			// The viewport moves opposite to the mouse so the image follows the drag. Example:
			// viewport X 300, last mouse X 100, now 110 gives 300 - 10 = 290.
			Point tmpPt = Point.Subtract(pic1mouseloc, new Size(e.Location));
			tmpPt = Point.Add(pic1srcrec.Location, new Size(tmpPt));
			pic1mouseloc = e.Location;
			if (tmpPt.X >= 0)
			{
				pic1srcrec.X = tmpPt.X;
			}
			else
			{
				pic1srcrec.X = 0;
			}
			if (tmpPt.Y >= 0)
			{
				pic1srcrec.Y = tmpPt.Y;
			}
			else
			{
				pic1srcrec.Y = 0;
			}
			// Keeps the viewport's far edge inside the image.
			if (pic1srcrec.X + pic1srcrec.Width + 1 > bildsize.Width)
			{
				pic1srcrec.X = bildsize.Width - pic1srcrec.Width;
			}
			if (pic1srcrec.Y + pic1srcrec.Height + 1 > bildsize.Height)
			{
				pic1srcrec.Y = bildsize.Height - pic1srcrec.Height;
			}
			pic1bildSet();
		}

		/// <summary>
		/// Keeps the main view 1:1: the viewport and buffer take the new box size while the origin
		/// is kept, and the thumbnail outline is resized. A zero width, as when the window is
		/// minimised, is skipped.
		/// </summary>
		private void pictureBox1_SizeChanged(object sender, EventArgs e)
		{
			if (pictureBox1.Width != 0)
			{
				pic1srcrec = new Rectangle(pic1srcrec.X, pic1srcrec.Y, pictureBox1.Width, pictureBox1.Height);
				pic1dstrec = new Rectangle(0, 0, pictureBox1.Width, pictureBox1.Height);
				pic1bild = new Bitmap(pictureBox1.Width, pictureBox1.Height);
				recPic3Pic1.Width = (int)(pictureBox1.Width * fakPic3);
				recPic3Pic1.Height = (int)(pictureBox1.Height * fakPic3);
				pic1bildSet();
			}
		}

		/// <summary>
		/// Shows the image position under the cursor: the label gets rounded whole pixels, the
		/// transformation the unrounded tenths. Example: window X 100 and mouse X 57 label 106 but
		/// transform 105.7.
		/// </summary>
		private void pictureBox2_MouseMove(object sender, MouseEventArgs e)
		{
			labelBildKoo.Text = (pic2srcrec.X + (int)Math.Round(e.X / 10.0)).ToString("X = 00000") + " " + (pic2srcrec.Y + (int)Math.Round(e.Y / 10.0)).ToString("Y = 00000");
			if (kartok)
			{
				string[] pt = transkart.Rech(new double[2]
				{
					pic2srcrec.X + e.X / 10.0,
					pic2srcrec.Y + e.Y / 10.0
				}, anzpos);
				if (anzpos.Typ == KooLibWin.PosTyp.KartGeoz)
				{
					labelNaturKoo.Text = pt[0] + " " + pt[1] + " " + pt[2] + " " + pt[3];
				}
				else
				{
					labelNaturKoo.Text = pt[0] + " " + pt[1] + " " + pt[2];
				}
			}
		}

		/// <summary>
		/// Switches the display and entry system. A datum of int.MaxValue shows the datum box and
		/// applies its selection; any other datum selects that datum in the box, which fires
		/// comboBoxDat_SelectedIndexChanged. The input boxes are then labelled from the system's
		/// Bezeichnungen.
		/// </summary>
		private void comboBoxSys_SelectedIndexChanged(object sender, EventArgs e)
		{
			anzpos = KooLibWin.Position.Get(comboBoxSys.SelectedItem.ToString());
			if (anzpos.Datum == int.MaxValue)
			{
				comboBoxDat.Visible = true;
				if (comboBoxDat.SelectedIndex == -1)
				{
					comboBoxDat.SelectedIndex = 0;
				}
				else
				{
					anzpos.Datum = KooLibWin.Datum.Get(comboBoxDat.SelectedItem.ToString()).ID;
				}
				// The Zone flag adds a first input (zone, or the system's own label). no_Pos makes
				// the whole coordinate a single string in box 1.
				if ((anzpos.Typ & KooLibWin.PosTyp.Zone) == KooLibWin.PosTyp.Zone)
				{
					if (anzpos.Bezeichnungen[0] == "")
					{
						labelKoo1.Text = "Zone";
					}
					else
					{
						labelKoo1.Text = anzpos.Bezeichnungen[0];
					}
					textBoxKoo1.Visible = true;
				}
				else
				{
					labelKoo1.Text = "";
					textBoxKoo1.Visible = false;
					textBoxKoo1.Text = "";
				}
			}
			else
			{
				comboBoxDat.SelectedIndex = datums.IndexOf(anzpos.Datum);
			}
			if ((anzpos.Typ & KooLibWin.PosTyp.Zone) == KooLibWin.PosTyp.Zone)
			{
				if (anzpos.Bezeichnungen[0] == "")
				{
					labelKoo1.Text = "Zone";
				}
				else
				{
					labelKoo1.Text = anzpos.Bezeichnungen[0];
				}
				textBoxKoo1.Visible = true;
			}
			else
			{
				labelKoo1.Text = "";
				textBoxKoo1.Visible = false;
			}
			// no_Pos overrides the zone setup above, so box 1 takes the whole coordinate string
			// even without the Zone flag.
			if ((anzpos.Typ & KooLibWin.PosTyp.no_Pos) == KooLibWin.PosTyp.no_Pos)
			{
				if (anzpos.Bezeichnungen[0] == "")
				{
					labelKoo1.Text = "Koo.string";
				}
				else
				{
					labelKoo1.Text = anzpos.Bezeichnungen[0];
				}
				textBoxKoo1.Visible = true;
				labelKoo2.Text = "";
				textBoxKoo2.Visible = false;
				textBoxKoo2.Text = "";
				labelKoo3.Text = "";
				textBoxKoo3.Visible = false;
				textBoxKoo3.Text = "";
			}
			else
			{
				labelKoo2.Text = anzpos.Bezeichnungen[1];
				labelKoo3.Text = anzpos.Bezeichnungen[2];
				textBoxKoo2.Visible = true;
				textBoxKoo3.Visible = true;
			}
			// Box 4 is shown only for KartGeoz; otherwise it is hidden and set to "0", the same
			// default RefreshPkt and the pick handler use.
			if (anzpos.Typ == KooLibWin.PosTyp.KartGeoz)
			{
				labelKoo4.Text = anzpos.Bezeichnungen[3];
				textBoxKoo4.Visible = true;
			}
			else
			{
				labelKoo4.Text = "";
				textBoxKoo4.Visible = false;
				textBoxKoo4.Text = "0";
			}
		}

		/// <summary>
		/// Keeps anzpos.Datum in step with the datum box; -1 occurs while the box has no selection
		/// and is ignored.
		/// </summary>
		private void comboBoxDat_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (comboBoxDat.SelectedIndex != -1)
			{
				anzpos.Datum = datums[comboBoxDat.SelectedIndex];
			}
		}

		/// <summary>
		/// Only a left press arms the pick, so a release after a press with another button does
		/// nothing.
		/// </summary>
		private void pictureBox2_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				pic2down = true;
			}
			else
			{
				pic2down = false;
			}
		}

		/// <summary>
		/// Picks the point under the cursor in tenths of a pixel, stores it in transpkt and opens
		/// the input boxes. When a transformation is usable the boxes are prefilled with its result
		/// in the display system, otherwise cleared.
		/// </summary>
		private void pictureBox2_MouseUp(object sender, MouseEventArgs e)
		{
			if (pic2down)
			{
				labelBildKooSel.Text = "X = " + KooLibWin.Global.ToString(pic2srcrec.X + e.X / 10.0, 1, 5, true) + " Y = " + KooLibWin.Global.ToString(pic2srcrec.Y + e.Y / 10.0, 1, 5, true);
				transpkt = new double[2]
				{
					pic2srcrec.X + e.X / 10.0,
					pic2srcrec.Y + e.Y / 10.0
				};
				labelVerbesserung.Text = "";
				buttonSpeich.Enabled = true;
				textBoxKoo1.Enabled = true;
				textBoxKoo2.Enabled = true;
				textBoxKoo3.Enabled = true;
				textBoxKoo4.Enabled = true;
				// The activity box refers to a stored point and stays disabled while a new one is
				// being entered.
				checkBoxAktiv.Enabled = false;
				if (kartok)
				{
					string[] pt = transkart.Rech(new double[2]
					{
						transpkt[0],
						transpkt[1]
					}, anzpos);
					textBoxKoo1.Text = pt[0];
					textBoxKoo2.Text = pt[1];
					textBoxKoo3.Text = pt[2];
					textBoxKoo4.Text = pt[3];
				}
				else
				{
					textBoxKoo1.Text = "";
					textBoxKoo2.Text = "";
					textBoxKoo3.Text = "";
					textBoxKoo4.Text = "0";
				}
				// Both views are redrawn so the violet marker appears in the zoom.
				pic2bildSet();
				pic1bildSet();
			}
			pic2down = false;
		}

		/// <summary>
		/// Stores the picked point with the typed coordinates in the display system; on success the
		/// residuals stored for the new point are shown and the entry boxes lock until the next
		/// pick. Whether or not Add succeeds, the pick is cleared and the calibration marked
		/// changed.
		/// </summary>
		private void buttonSpeich_Click(object sender, EventArgs e)
		{
			if (double.IsNaN(transpkt[0]))
			{
				MessageBox.Show("Erst Punkt auswählen");
			}
			else
			{
				// The message appears when every visible box is empty.
				if (!textBoxKoo1.Visible | (textBoxKoo1.Text.Length == 0) && !textBoxKoo2.Visible | (textBoxKoo2.Text.Length == 0) && !textBoxKoo3.Visible | (textBoxKoo3.Text.Length == 0) && !textBoxKoo4.Visible | (textBoxKoo4.Text.Length == 0))
				{
					MessageBox.Show("Erst Koordinate eingeben");
					return;
				}
				else if (transkart.Add(transpkt, new string[4]
				{
					textBoxKoo1.Text,
					textBoxKoo2.Text,
					textBoxKoo3.Text,
					textBoxKoo4.Text
				}, anzpos))
				{
					int index = transkart.count - 1;
					labelVerbesserung.Text = "vx = " + KooLibWin.Global.ToString(transkart.v[index, 0], 2, 1, true) + " vy = " + KooLibWin.Global.ToString(transkart.v[index, 1], 2, 1, true);
					buttonSpeich.Enabled = false;
					textBoxKoo1.Enabled = false;
					textBoxKoo2.Enabled = false;
					textBoxKoo3.Enabled = false;
					textBoxKoo4.Enabled = false;
					// The transformation counts as usable from the second stored point on: index 1
					// means two points.
					kartok = index > 0;
					// labelCount now holds the new point's number, so the navigation buttons
					// continue from it.
					labelCount.Text = transkart.count.ToString();
					labelStat.Text = "Passpunkte: " + transkart.aktcount;
					pic1bildSet();
				}
				else
				{
					MessageBox.Show("Fehler");
				}
				transpkt = new double[2] { double.NaN, double.NaN };
				geändert = true;
			}
		}

		/// <summary>
		/// labelCount holds the 1-based number of the point on display, 0 for none; that point is
		/// removed and the selection reset.
		/// </summary>
		private void buttonLösch_Click(object sender, EventArgs e)
		{
			if (int.TryParse(labelCount.Text, out var index) && index != 0)
			{
				transkart.RemoveAt(index - 1);
				RefreshPkt(0);
				geändert = true;
				checkBoxAktiv.Enabled = false;
				buttonSpeich.Enabled = false;
				textBoxKoo1.Enabled = false;
				textBoxKoo2.Enabled = false;
				textBoxKoo3.Enabled = false;
				textBoxKoo4.Enabled = false;
			}
		}

		/// <summary>
		/// Steps to the previous point; at point 1 or with none shown nothing happens, so stepping
		/// back only works after a forward step.
		/// </summary>
		private void buttonRück_Click(object sender, EventArgs e)
		{
			if (int.TryParse(labelCount.Text, out var index) && index >= 2)
			{
				RefreshPkt(index - 1);
				checkBoxAktiv.Enabled = true;
				buttonSpeich.Enabled = false;
				textBoxKoo1.Enabled = false;
				textBoxKoo2.Enabled = false;
				textBoxKoo3.Enabled = false;
				textBoxKoo4.Enabled = false;
			}
		}

		private void buttonVor_Click(object sender, EventArgs e)
		{
			if (int.TryParse(labelCount.Text, out var index))
			{
				// RefreshPkt ignores numbers above count, so stepping forward past the last point
				// leaves the display unchanged. With no point shown there is nothing to switch.
				RefreshPkt(index + 1);
				checkBoxAktiv.Enabled = labelCount.Text != "0";
				buttonSpeich.Enabled = false;
				textBoxKoo1.Enabled = false;
				textBoxKoo2.Enabled = false;
				textBoxKoo3.Enabled = false;
				textBoxKoo4.Enabled = false;
			}
		}

		/// <summary>
		/// Shows stored point number index (1-based) in every view and input box, or with 0 clears
		/// the pick. Nothing happens while kartok is false, and numbers outside 0..count are
		/// ignored.
		/// </summary>
		private void RefreshPkt(int index)
		{
			if (!kartok)
			{
				return;
			}
			if (index == 0)
			{
				transpkt = new double[2] { double.NaN, double.NaN };
				pic2bildSet();
				labelBildKooSel.Text = "";
				textBoxKoo1.Text = "";
				textBoxKoo2.Text = "";
				textBoxKoo3.Text = "";
				textBoxKoo4.Text = "0";
				labelCount.Text = "0";
				labelVerbesserung.Text = "";
				labelStat.Text = "Passpunkte: " + transkart.aktcount;
				checkBoxAktiv.Enabled = false;
			}
			else
			{
				if (index > transkart.count || index < 0)
				{
					return;
				}
				labelCount.Text = index.ToString();
				index--;
				labelBildKooSel.Text = "X = " + KooLibWin.Global.ToString(transkart.xy[index][0], 1, 5, true) + " Y = " + KooLibWin.Global.ToString(transkart.xy[index][1], 1, 5, true);
				transpkt = new double[2]
				{
					transkart.xy[index][0],
					transkart.xy[index][1]
				};
				// Selecting the point's system and datum fires comboBoxSys_SelectedIndexChanged,
				// which relabels and may clear the input boxes, so the stored strings are written
				// after it.
				comboBoxSys.SelectedIndex = systeme.IndexOf(transkart.XYpos[index].ID);
				comboBoxDat.SelectedIndex = datums.IndexOf(transkart.XYpos[index].Datum);
				textBoxKoo1.Text = transkart.sXYl[index][0];
				textBoxKoo2.Text = transkart.sXYl[index][1];
				textBoxKoo3.Text = transkart.sXYl[index][2];
				textBoxKoo4.Text = transkart.sXYl[index][3];
				labelVerbesserung.Text = "vx = " + KooLibWin.Global.ToString(transkart.v[index, 0], 2, 1, true) + " vy = " + KooLibWin.Global.ToString(transkart.v[index, 1], 2, 1, true);
				// The zoom window is placed so the point sits ten pixels in, then clamped like a
				// click. Example: a point at X 5 gives -5, clamped to 0.
				pic2srcrec.X = (int)(transkart.xy[index][0] - 10.0);
				if (pic2srcrec.X < 0)
				{
					pic2srcrec.X = 0;
				}
				else if (pic2srcrec.X + 21 > bildsize.Width)
				{
					pic2srcrec.X = bildsize.Width - 21;
				}
				pic2srcrec.Y = (int)(transkart.xy[index][1] - 10.0);
				if (pic2srcrec.Y < 0)
				{
					pic2srcrec.Y = 0;
				}
				else if (pic2srcrec.Y + 21 > bildsize.Height)
				{
					pic2srcrec.Y = bildsize.Height - 21;
				}
				// The main viewport is centred on the point and clamped one pixel inside the far
				// edge.
				pic1srcrec.X = (int)(transkart.xy[index][0] - pic1srcrec.Width / 2.0);
				if (pic1srcrec.X < 0)
				{
					pic1srcrec.X = 0;
				}
				else if (pic1srcrec.X + pic1srcrec.Width + 1 > bildsize.Width)
				{
					pic1srcrec.X = bildsize.Width - pic1srcrec.Width - 1;
				}
				pic1srcrec.Y = (int)(transkart.xy[index][1] - pic1srcrec.Height / 2.0);
				if (pic1srcrec.Y < 0)
				{
					pic1srcrec.Y = 0;
				}
				else if (pic1srcrec.Y + pic1srcrec.Height + 1 > bildsize.Height)
				{
					pic1srcrec.Y = bildsize.Height - pic1srcrec.Height - 1;
				}
				// checkBoxAktiv_CheckedChanged fires here, but labelCount already names this point
				// and the box matches its aktiv flag, so nothing is recomputed.
				checkBoxAktiv.Checked = transkart.aktiv[index];
				labelStat.Text = "Passpunkte: " + transkart.aktcount;
				pic2bildSet();
				pic1bildSet();
			}
		}

		/// <summary>
		/// Draws a preview outline of the viewport centred on the cursor straight onto the control
		/// over the buffered thumbnail; nothing is stored, so the next move or
		/// pictureBox3_MouseLeave paints over it.
		/// </summary>
		private void pictureBox3_MouseMove(object sender, MouseEventArgs e)
		{
			Graphics g = pictureBox3.CreateGraphics();
			g.DrawImage(pic3bild, 0, 0);
			g.DrawRectangle(Pens.Black, e.X - recPic3Pic1.Width / 2, e.Y - recPic3Pic1.Height / 2, recPic3Pic1.Width, recPic3Pic1.Height);
			g.Dispose();
		}

		/// <summary>
		/// Centres the main viewport on the clicked thumbnail point. Example: fakPic3 0.1 and an
		/// outline 50 wide, a click at X 120 gives (120 - 25) / 0.1 = 950 image pixels; the same
		/// clamps as panning follow.
		/// </summary>
		private void pictureBox3_MouseClick(object sender, MouseEventArgs e)
		{
			Point pt = new Point((int)((e.X - recPic3Pic1.Width / 2) / fakPic3), (int)((e.Y - recPic3Pic1.Height / 2) / fakPic3));
			if (pt.X >= 0)
			{
				pic1srcrec.X = pt.X;
			}
			else
			{
				pic1srcrec.X = 0;
			}
			if (pt.Y >= 0)
			{
				pic1srcrec.Y = pt.Y;
			}
			else
			{
				pic1srcrec.Y = 0;
			}
			if (pic1srcrec.X + pic1srcrec.Width + 1 > bildsize.Width)
			{
				pic1srcrec.X = bildsize.Width - pic1srcrec.Width;
			}
			if (pic1srcrec.Y + pic1srcrec.Height + 1 > bildsize.Height)
			{
				pic1srcrec.Y = bildsize.Height - pic1srcrec.Height;
			}
			pic1bildSet();
		}

		private void pictureBox3_MouseLeave(object sender, EventArgs e)
		{
			Graphics g = pictureBox3.CreateGraphics();
			g.DrawImage(pic3bild, 0, 0);
			g.Dispose();
		}

		/// <summary>
		/// Writes the .CAL file beside the image: a $GPMAP line with the image name, the four
		/// corners transformed into system 0 with datum 0 in the order top-left, top-right,
		/// bottom-right, bottom-left, each with its neighbour name, the '##' map system line, and
		/// one eight-field '#' line per active point. Inactive points are not written. Any
		/// exception ends in the failure message and leaves geändert set.
		/// </summary>
		private void kalibrierungSpeichernToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				KooLibWin.position phi = KooLibWin.Position.Get(0);
				phi.Datum = 0;
				string ss = Path.ChangeExtension(bilddatei, ".CAL");
				using (StreamWriter sw = File.CreateText(ss))
				{
					sw.WriteLine("$GPMAP,{0}*", Path.GetFileName(bilddatei));
					// koo[2] is written before koo[1], the order bildLadenToolStripMenuItem_Click
					// reads back into index 2 and 1.
					string[] koo = transkart.Rech(new double[2], phi);
					sw.WriteLine("$GPMTL,1,{0},{1},{2}", koo[2].Trim(), koo[1].Trim(), oben);
					koo = transkart.Rech(new double[2]
					{
						bildsize.Width - 1,
						0.0
					}, phi);
					sw.WriteLine("$GPMTR,1,{0},{1},{2}", koo[2].Trim(), koo[1].Trim(), rechts);
					koo = transkart.Rech(new double[2]
					{
						bildsize.Width - 1,
						bildsize.Height - 1
					}, phi);
					sw.WriteLine("$GPMBR,1,{0},{1},{2}", koo[2].Trim(), koo[1].Trim(), unten);
					koo = transkart.Rech(new double[2]
					{
						0.0,
						bildsize.Height - 1
					}, phi);
					sw.WriteLine("$GPMBL,1,{0},{1},{2}", koo[2].Trim(), koo[1].Trim(), links);
					sw.WriteLine("##{0},{1}", kartpos.ID.ToString(), kartpos.Datum.ToString());
					for (ushort i = 0; i != transkart.count; i++)
					{
						if (transkart.aktiv[i])
						{
							// Pixel positions are formatted with KooLibWin.Global.nFEn; the last
							// two fields record the system and datum the strings were entered in.
							sw.WriteLine("#{0},{1},{2},{3},{4},{5},{6},{7}", transkart.xy[i][0].ToString(KooLibWin.Global.nFEn), transkart.xy[i][1].ToString(KooLibWin.Global.nFEn), transkart.sXYl[i][0], transkart.sXYl[i][1], transkart.sXYl[i][2], transkart.sXYl[i][3], transkart.XYpos[i].ID, transkart.XYpos[i].Datum);
						}
					}
				}
				MessageBox.Show("Kalibrierungsdatei gespeichert");
				geändert = false;
			}
			catch
			{
				MessageBox.Show("Kalibrierungsdatei nicht gespeichert");
			}
		}

		/// <summary>
		/// Links map sheets in a chosen folder: every .CAL file with an image line and all four
		/// corners is read, each sheet is matched to its nearest neighbour on each side, and all
		/// sheets read are rewritten with the neighbour names in their corner lines. The overall
		/// bounding box goes with the list to FormAnsicht.
		/// </summary>
		private void verknüpfenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (folderBrowserDialog1.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			List<calDat> kartList = new List<calDat>();
			// Bounding box of all sheets: west and east from the left and right corners' länge,
			// north and south from the top and bottom corners' breite.
			double maxbreite = double.MinValue;
			double maxlänge = double.MinValue;
			double minbreite = double.MaxValue;
			double minlänge = double.MaxValue;
			string[] files = Directory.GetFiles(folderBrowserDialog1.SelectedPath);
			foreach (string name in files)
			{
				// Any file name ending in "cal", in any case, is read.
				if (name.ToLower().EndsWith("cal"))
				{
					calDat tmpcal = default(calDat);
					tmpcal.daten = new List<string>();
					bool bilddateigef = false;
					bool tlok = false;
					bool trok = false;
					bool brok = false;
					bool blok = false;
					using (StreamReader sr = File.OpenText(name))
					{
						while (sr.Peek() != -1)
						{
							string tmpstr = sr.ReadLine();
							// Lines starting with '#' (the map system line and control points) are
							// kept verbatim for rewriting.
							if (tmpstr.StartsWith("#"))
							{
								tmpcal.daten.Add(tmpstr);
								continue;
							}
							string[] splits = tmpstr.Split(',');
							if (splits[0].StartsWith("$GPMAP"))
							{
								tmpcal.bilddatei = Path.Combine(Path.GetDirectoryName(name), splits[1].TrimEnd('*'));
								bilddateigef = true;
							}
							else if (splits.Length == 5)
							{
								if (splits[0].StartsWith("$GPMTL"))
								{
									tmpcal.TL.passpunkt = byte.Parse(splits[1]);
									tmpcal.TL.länge = KooLibWin.Global.Parse(splits[2]);
									if (tmpcal.TL.länge < minlänge)
									{
										minlänge = tmpcal.TL.länge;
									}
									tmpcal.TL.breite = KooLibWin.Global.Parse(splits[3]);
									if (tmpcal.TL.breite > maxbreite)
									{
										maxbreite = tmpcal.TL.breite;
									}
									tmpcal.Top = "";
									tlok = true;
								}
								if (splits[0].StartsWith("$GPMTR"))
								{
									tmpcal.TR.passpunkt = byte.Parse(splits[1]);
									tmpcal.TR.länge = KooLibWin.Global.Parse(splits[2]);
									if (tmpcal.TR.länge > maxlänge)
									{
										maxlänge = tmpcal.TR.länge;
									}
									tmpcal.TR.breite = KooLibWin.Global.Parse(splits[3]);
									if (tmpcal.TR.breite > maxbreite)
									{
										maxbreite = tmpcal.TR.breite;
									}
									tmpcal.Right = "";
									trok = true;
								}
								if (splits[0].StartsWith("$GPMBL"))
								{
									tmpcal.BL.passpunkt = byte.Parse(splits[1]);
									tmpcal.BL.länge = KooLibWin.Global.Parse(splits[2]);
									if (tmpcal.BL.länge < minlänge)
									{
										minlänge = tmpcal.BL.länge;
									}
									tmpcal.BL.breite = KooLibWin.Global.Parse(splits[3]);
									if (tmpcal.BL.breite < minbreite)
									{
										minbreite = tmpcal.BL.breite;
									}
									tmpcal.Left = "";
									blok = true;
								}
								if (splits[0].StartsWith("$GPMBR"))
								{
									tmpcal.BR.passpunkt = byte.Parse(splits[1]);
									tmpcal.BR.länge = KooLibWin.Global.Parse(splits[2]);
									if (tmpcal.BR.länge > maxlänge)
									{
										maxlänge = tmpcal.BR.länge;
									}
									tmpcal.BR.breite = KooLibWin.Global.Parse(splits[3]);
									if (tmpcal.BR.breite < minbreite)
									{
										minbreite = tmpcal.BR.breite;
									}
									tmpcal.Bottom = "";
									brok = true;
								}
							}
						}
					}
					// Sheets missing the image line or a corner are left out and their files are
					// not rewritten.
					if (bilddateigef && tlok && trok && blok && brok)
					{
						kartList.Add(tmpcal);
					}
				}
			}
			if (kartList.Count < 2)
			{
				MessageBox.Show("Es müssen mindestens 2 lesbare Dateien mit der Endung .cal im Ordner liegen!");
				return;
			}
			// For each side still unlinked, candidates are sheets whose opposite side is unlinked,
			// that lie beyond that side and straddle its centre; the one whose facing edge centre
			// is nearest by squared distance wins. Links are set on both sheets, so a paired side
			// is skipped later.
			for (int i = 0; i < kartList.Count; i++)
			{
				double ctrlänge = (kartList[i].TR.länge + kartList[i].BR.länge) / 2.0;
				double ctrbreite = (kartList[i].TR.breite + kartList[i].BR.breite) / 2.0;
				int tmpindex = -1;
				double mindist = double.MaxValue;
				// A right neighbour must have both top corners further east than this sheet's and
				// span its right-edge centre in breite. Example: a right-edge centre at breite
				// 50.25 accepts a sheet running from 50.0 to 50.5.
				if (kartList[i].Right == "")
				{
					for (int k = 0; k < kartList.Count; k++)
					{
						if (i == k || !(kartList[k].Left == "") || !(kartList[k].TL.breite > ctrbreite) || !(kartList[k].TR.länge > kartList[i].TR.länge) || !(kartList[k].TL.länge > kartList[i].TL.länge) || !(kartList[k].BL.breite < ctrbreite))
						{
							continue;
						}
						double kctrlänge = (kartList[k].TL.länge + kartList[k].BL.länge) / 2.0;
						double kctrbreite = (kartList[k].TL.breite + kartList[k].BL.breite) / 2.0;
						double tmpdist = Math.Pow(ctrlänge - kctrlänge, 2.0) + Math.Pow(ctrbreite - kctrbreite, 2.0);
						if (tmpdist < mindist)
						{
							mindist = tmpdist;
							tmpindex = k;
						}
					}
					if (tmpindex > -1)
					{
						// calDat is a struct, so the list hands out copies; each change is made on
						// a copy and stored back by index.
						calDat value = kartList[tmpindex];
						value.Left = Path.GetFileName(kartList[i].bilddatei);
						kartList[tmpindex] = value;
						value = kartList[i];
						value.Right = Path.GetFileName(kartList[tmpindex].bilddatei);
						kartList[i] = value;
					}
				}
				// A left neighbour mirrors the right case: both top corners further west and
				// spanning the left-edge centre in breite.
				if (kartList[i].Left == "")
				{
					ctrlänge = (kartList[i].TL.länge + kartList[i].BL.länge) / 2.0;
					ctrbreite = (kartList[i].TL.breite + kartList[i].BL.breite) / 2.0;
					tmpindex = -1;
					mindist = double.MaxValue;
					for (int k = 0; k < kartList.Count; k++)
					{
						if (i == k || !(kartList[k].Right == "") || !(kartList[k].TR.breite > ctrbreite) || !(kartList[k].TL.länge < kartList[i].TL.länge) || !(kartList[k].TR.länge < kartList[i].TR.länge) || !(kartList[k].BR.breite < ctrbreite))
						{
							continue;
						}
						double kctrlänge = (kartList[k].TR.länge + kartList[k].BR.länge) / 2.0;
						double kctrbreite = (kartList[k].TR.breite + kartList[k].BR.breite) / 2.0;
						double tmpdist = Math.Pow(ctrlänge - kctrlänge, 2.0) + Math.Pow(ctrbreite - kctrbreite, 2.0);
						if (tmpdist < mindist)
						{
							mindist = tmpdist;
							tmpindex = k;
						}
					}
					if (tmpindex > -1)
					{
						calDat value = kartList[tmpindex];
						value.Right = Path.GetFileName(kartList[i].bilddatei);
						kartList[tmpindex] = value;
						value = kartList[i];
						value.Left = Path.GetFileName(kartList[tmpindex].bilddatei);
						kartList[i] = value;
					}
				}
				// A top neighbour must span this sheet's top-edge centre in länge and have both
				// right corners further north.
				if (kartList[i].Top == "")
				{
					ctrlänge = (kartList[i].TL.länge + kartList[i].TR.länge) / 2.0;
					ctrbreite = (kartList[i].TL.breite + kartList[i].TR.breite) / 2.0;
					tmpindex = -1;
					mindist = double.MaxValue;
					for (int k = 0; k < kartList.Count; k++)
					{
						if (i == k || !(kartList[k].Bottom == "") || !(kartList[k].BR.länge > ctrlänge) || !(kartList[k].TR.breite > kartList[i].TR.breite) || !(kartList[k].BR.breite > kartList[i].BR.breite) || !(kartList[k].BL.länge < ctrlänge))
						{
							continue;
						}
						double kctrlänge = (kartList[k].BL.länge + kartList[k].BR.länge) / 2.0;
						double kctrbreite = (kartList[k].BL.breite + kartList[k].BR.breite) / 2.0;
						double tmpdist = Math.Pow(ctrlänge - kctrlänge, 2.0) + Math.Pow(ctrbreite - kctrbreite, 2.0);
						if (tmpdist < mindist)
						{
							mindist = tmpdist;
							tmpindex = k;
						}
					}
					if (tmpindex > -1)
					{
						calDat value = kartList[tmpindex];
						value.Bottom = Path.GetFileName(kartList[i].bilddatei);
						kartList[tmpindex] = value;
						value = kartList[i];
						value.Top = Path.GetFileName(kartList[tmpindex].bilddatei);
						kartList[i] = value;
					}
				}
				// A bottom neighbour mirrors the top case: spanning the bottom-edge centre with
				// both right corners further south.
				if (kartList[i].Bottom == "")
				{
					ctrlänge = (kartList[i].BL.länge + kartList[i].BR.länge) / 2.0;
					ctrbreite = (kartList[i].BL.breite + kartList[i].BR.breite) / 2.0;
					tmpindex = -1;
					mindist = double.MaxValue;
					for (int k = 0; k < kartList.Count; k++)
					{
						if (i == k || !(kartList[k].Top == "") || !(kartList[k].TR.länge > ctrlänge) || !(kartList[k].BR.breite < kartList[i].BR.breite) || !(kartList[k].TR.breite < kartList[i].TR.breite) || !(kartList[k].TL.länge < ctrlänge))
						{
							continue;
						}
						double kctrlänge = (kartList[k].TL.länge + kartList[k].TR.länge) / 2.0;
						double kctrbreite = (kartList[k].TL.breite + kartList[k].TR.breite) / 2.0;
						double tmpdist = Math.Pow(ctrlänge - kctrlänge, 2.0) + Math.Pow(ctrbreite - kctrbreite, 2.0);
						if (tmpdist < mindist)
						{
							mindist = tmpdist;
							tmpindex = k;
						}
					}
					if (tmpindex > -1)
					{
						calDat value = kartList[tmpindex];
						value.Top = Path.GetFileName(kartList[i].bilddatei);
						kartList[tmpindex] = value;
						value = kartList[i];
						value.Bottom = Path.GetFileName(kartList[tmpindex].bilddatei);
						kartList[i] = value;
					}
				}
			}
			// Files are rewritten with corner values in nFEn format and a trailing '*', followed
			// by the kept '#' lines.
			foreach (calDat cDat in kartList)
			{
				using (StreamWriter sw = File.CreateText(Path.ChangeExtension(cDat.bilddatei, ".CAL")))
				{
					sw.WriteLine("$GPMAP,{0}*", Path.GetFileName(cDat.bilddatei));
					sw.WriteLine("$GPMTL,{0},{1},{2},{3}*", cDat.TL.passpunkt.ToString(), cDat.TL.länge.ToString(KooLibWin.Global.nFEn), cDat.TL.breite.ToString(KooLibWin.Global.nFEn), cDat.Top);
					sw.WriteLine("$GPMTR,{0},{1},{2},{3}*", cDat.TR.passpunkt.ToString(), cDat.TR.länge.ToString(KooLibWin.Global.nFEn), cDat.TR.breite.ToString(KooLibWin.Global.nFEn), cDat.Right);
					sw.WriteLine("$GPMBR,{0},{1},{2},{3}*", cDat.BR.passpunkt.ToString(), cDat.BR.länge.ToString(KooLibWin.Global.nFEn), cDat.BR.breite.ToString(KooLibWin.Global.nFEn), cDat.Bottom);
					sw.WriteLine("$GPMBL,{0},{1},{2},{3}*", cDat.BL.passpunkt.ToString(), cDat.BL.länge.ToString(KooLibWin.Global.nFEn), cDat.BL.breite.ToString(KooLibWin.Global.nFEn), cDat.Left);
					foreach (string dat in cDat.daten)
					{
						sw.WriteLine(dat);
					}
				}
			}
			FormAnsicht formAnsicht = new FormAnsicht(minlänge, minbreite, maxlänge, maxbreite, kartList);
			formAnsicht.ShowDialog();
			formAnsicht.Dispose();
		}

		private void überToolStripMenuItem_Click(object sender, EventArgs e)
		{
			MessageBox.Show("Mit diesem Programm können Kalibrierungen von\r\nKarten für das Programm: Kompass \r\ndurchgeführt werden.\r\nEs wurde von Max Mustermann zur\r\nfreien Verwendung geschrieben.\r\nBenutzung auf eigenes Risiko.\r\nVersion 1.2");
		}

		/// <summary>
		/// Changes the map's system and datum for the loaded image; the dialog opens with the
		/// current values, and the existing transformation receives the new system through
		/// KartPosChange instead of being rebuilt.
		/// </summary>
		private void kartengrundlageÄndernToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (pic1set)
			{
				FormKarte formKarte = new FormKarte(kartpos.Datum, kartpos.ID);
				formKarte.ShowDialog();
				kartpos = formKarte.kartpos;
				comboBoxSys.SelectedItem = formKarte.sys;
				if (formKarte.dat != "")
				{
					comboBoxDat.SelectedItem = formKarte.dat;
				}
				transkart.KartPosChange(kartpos);
				formKarte.Dispose();
				geändert = true;
			}
		}

		/// <summary>
		/// Offers to save unsaved changes; closing goes ahead either way.
		/// </summary>
		private void FormKartKal_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (geändert && MessageBox.Show("Geänderte Kalibrirung speichern?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				kalibrierungSpeichernToolStripMenuItem_Click(sender, new EventArgs());
			}
		}

		/// <summary>
		/// Toggles whether the displayed point takes part in the calculation. The Enabled test
		/// keeps it from acting while no stored point is shown (labelCount 0) or a new point is
		/// being entered. When ParaRech succeeds the point is redisplayed with its new residuals.
		/// </summary>
		private void checkBoxAktiv_CheckedChanged(object sender, EventArgs e)
		{
			if (checkBoxAktiv.Enabled && int.TryParse(labelCount.Text, out var index))
			{
				int ct = index - 1;
				if (transkart.aktiv[ct] != checkBoxAktiv.Checked)
				{
					transkart.aktiv[ct] = checkBoxAktiv.Checked;
					geändert = true;
					if (transkart.ParaRech())
					{
						RefreshPkt(ct + 1);
					}
				}
			}
		}

		/// <summary>
		/// Converts text calibration files whose names end in "kalibrierung.txt" into .CAL files.
		/// The map system is chosen once for all of them; each file is read by a small state
		/// machine for the image name and the north and east values of the top-left and
		/// bottom-right corners.
		/// </summary>
		private void nH50ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (folderBrowserDialog1.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			KooLibWin.position phi = KooLibWin.Position.Get(0);
			phi.Datum = 0;
			FormKarte formKarte = new FormKarte();
			formKarte.ShowDialog();
			KooLibWin.position phi2 = formKarte.kartpos;
			formKarte.Dispose();
			string fehler = "";
			string[] files = Directory.GetFiles(folderBrowserDialog1.SelectedPath);
			foreach (string name in files)
			{
				if (!name.ToLower().EndsWith("kalibrierung.txt"))
				{
					continue;
				}
				// zustand steps through image name, top-left heading, north, east, bottom-right
				// heading, north, east; reading stops at 7.
				byte zustand = 0;
				int xmax = 0;
				int ymax = 0;
				string bildDat = "";
				string folPath = Path.GetDirectoryName(name);
				string kRand = "";
				string xKart = "";
				string xTra = "";
				KooLibWin.Trans.Kart trKart = new KooLibWin.Trans.Kart(phi2);
				using (StreamReader sr = File.OpenText(name))
				{
					while (zustand < 7 && sr.Peek() != -1)
					{
						string line = sr.ReadLine();
						switch (zustand)
						{
						case 0:
							if (line.StartsWith("Karte:"))
							{
								kRand = line.Substring(6).Trim();
								// The image is looked for as .bmp, .gif and .jpg in that order,
								// and its last pixel indices become the bottom-right position. If
								// none exists the state stays 0 and later "Karte:" lines are
								// tried.
								if (File.Exists(bildDat = Path.Combine(folPath, kRand + ".bmp")))
								{
									kRand = "$GPMAP," + kRand + ".bmp*";
									Size tmpSz;
									using (Image bild = Image.FromFile(bildDat)) tmpSz = bild.Size;
									xmax = tmpSz.Width - 1;
									ymax = tmpSz.Height - 1;
									zustand++;
								}
								else if (File.Exists(bildDat = Path.Combine(folPath, kRand + ".gif")))
								{
									kRand = "$GPMAP," + kRand + ".gif*";
									Size tmpSz;
									using (Image bild = Image.FromFile(bildDat)) tmpSz = bild.Size;
									xmax = tmpSz.Width - 1;
									ymax = tmpSz.Height - 1;
									zustand++;
								}
								else if (File.Exists(bildDat = Path.Combine(folPath, kRand + ".jpg")))
								{
									kRand = "$GPMAP," + kRand + ".jpg*";
									Size tmpSz;
									using (Image bild = Image.FromFile(bildDat)) tmpSz = bild.Size;
									xmax = tmpSz.Width - 1;
									ymax = tmpSz.Height - 1;
									zustand++;
								}
							}
							break;
						case 1:
							if (line.StartsWith("Koordinaten oben links:"))
							{
								zustand++;
							}
							break;
						case 2:
						{
							// The number is the text before "Nord"; a marker at the very start of
							// the line is not accepted.
							int index = line.IndexOf("Nord");
							if (index > 0)
							{
								xKart = KooLibWin.Global.ToString(KooLibWin.Global.Parse(line.Substring(0, index)), 7, 0, true);
								zustand++;
							}
							break;
						}
						case 3:
						{
							int index = line.IndexOf("Ost");
							if (index > 0)
							{
								xTra = KooLibWin.Global.ToString(KooLibWin.Global.Parse(line.Substring(0, index)), 7, 0, true);
								// Top-left is pixel (0, 0); north goes to position 1, east to 2
								// and "0" to the fourth, entered in system 0 with datum 0.
								trKart.Add(new double[2], new string[4] { "", xKart, xTra, "0" }, phi);
								xTra = xKart = "";
								zustand++;
							}
							break;
						}
						case 4:
							if (line.StartsWith("Koordinaten unten rechts:"))
							{
								zustand++;
							}
							break;
						case 5:
						{
							int index = line.IndexOf("Nord");
							if (index > 0)
							{
								xKart = KooLibWin.Global.ToString(KooLibWin.Global.Parse(line.Substring(0, index)), 7, 0, true);
								zustand++;
							}
							break;
						}
						case 6:
						{
							int index = line.IndexOf("Ost");
							if (index > 0)
							{
								xTra = KooLibWin.Global.ToString(KooLibWin.Global.Parse(line.Substring(0, index)), 7, 0, true);
								trKart.Add(new double[2]
								{
									xmax,
									ymax
								}, new string[4] { "", xKart, xTra, "0" }, phi);
								xTra = xKart = "";
								zustand++;
							}
							break;
						}
						}
					}
				}
				// Only a file that yielded both corners is written; its name is collected for the
				// final message.
				if (trKart.count == 2)
				{
					fehler = fehler + name + "\r\n";
				}
				if (trKart.count == 2)
				{
					using (StreamWriter sw = File.CreateText(Path.ChangeExtension(bildDat, ".CAL")))
					{
						sw.WriteLine(kRand);
						// The two read corners come from their stored strings and the other two
						// from the two-point transformation, each written as position 2 then
						// position 1.
						sw.WriteLine("$GPMTL,1,{0},{1},*", trKart.sXYl[0][2], trKart.sXYl[0][1]);
						string[] tmpstr = trKart.Rech(new double[2] { xmax, 0.0 }, phi);
						sw.WriteLine("$GPMTR,1,{0},{1},*", tmpstr[2].Trim(), tmpstr[1].Trim());
						sw.WriteLine("$GPMBR,1,{0},{1},*", trKart.sXYl[1][2], trKart.sXYl[1][1]);
						tmpstr = trKart.Rech(new double[2] { 0.0, ymax }, phi);
						sw.WriteLine("$GPMBL,1,{0},{1},*", tmpstr[2].Trim(), tmpstr[1].Trim());
						// The '##' line carries the system chosen in FormKarte.
						sw.WriteLine("##{0},{1}", phi2.ID, phi2.Datum);
					}
				}
			}
			MessageBox.Show("Die Dateien:\r\n" + fehler + "wurden umgewandelt");
		}

		/// <summary>
		/// Strips every .CAL file in a folder down to its '$' lines, dropping the '##' system line
		/// and all '#' control points; the line list is cleared after each file.
		/// </summary>
		private void bereinigenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
			{
				List<string> zeilen = new List<string>();
				string[] files = Directory.GetFiles(folderBrowserDialog1.SelectedPath);
				foreach (string name in files)
				{
					if (!name.ToLower().EndsWith("cal"))
					{
						continue;
					}
					using (StreamReader sr = File.OpenText(name))
					{
						while (sr.Peek() != -1)
						{
							string tmpstr = sr.ReadLine();
							if (tmpstr.StartsWith("$"))
							{
								zeilen.Add(tmpstr);
							}
						}
					}
					using (StreamWriter sw = File.CreateText(name))
					{
						foreach (string zeilinh in zeilen)
						{
							sw.WriteLine(zeilinh);
						}
					}
					zeilen.Clear();
				}
				MessageBox.Show("Alle gefundenen Dateien bereinigt");
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: creates the controls and menu, sets their positions and anchors, and
		/// wires every event handler used above. The main view is anchored on all sides, so
		/// resizing the maximised window fires pictureBox1_SizeChanged.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KartKal.FormKartKal));
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.bildLadenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.kalibrierungSpeichernToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.verknüpfenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.kartengrundlageÄndernToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.nH50ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.überToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.labelBildKoo = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.labelNaturKoo = new System.Windows.Forms.Label();
			this.comboBoxSys = new System.Windows.Forms.ComboBox();
			this.comboBoxDat = new System.Windows.Forms.ComboBox();
			this.labelBildKooSel = new System.Windows.Forms.Label();
			this.labelKoo1 = new System.Windows.Forms.Label();
			this.labelKoo2 = new System.Windows.Forms.Label();
			this.textBoxKoo1 = new System.Windows.Forms.TextBox();
			this.textBoxKoo2 = new System.Windows.Forms.TextBox();
			this.buttonSpeich = new System.Windows.Forms.Button();
			this.labelVerbesserung = new System.Windows.Forms.Label();
			this.labelStat = new System.Windows.Forms.Label();
			this.buttonLösch = new System.Windows.Forms.Button();
			this.buttonRück = new System.Windows.Forms.Button();
			this.buttonVor = new System.Windows.Forms.Button();
			this.labelCount = new System.Windows.Forms.Label();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.textBoxKoo4 = new System.Windows.Forms.TextBox();
			this.textBoxKoo3 = new System.Windows.Forms.TextBox();
			this.labelKoo4 = new System.Windows.Forms.Label();
			this.labelKoo3 = new System.Windows.Forms.Label();
			this.checkBoxAktiv = new System.Windows.Forms.CheckBox();
			this.bereinigenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.menuStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			base.SuspendLayout();
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[7] { this.bildLadenToolStripMenuItem, this.kalibrierungSpeichernToolStripMenuItem, this.kartengrundlageÄndernToolStripMenuItem, this.nH50ToolStripMenuItem, this.verknüpfenToolStripMenuItem, this.bereinigenToolStripMenuItem, this.überToolStripMenuItem });
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.ShowItemToolTips = true;
			this.menuStrip1.Size = new System.Drawing.Size(724, 24);
			this.menuStrip1.TabIndex = 0;
			this.menuStrip1.Text = "menuStrip1";
			this.bildLadenToolStripMenuItem.AutoToolTip = true;
			this.bildLadenToolStripMenuItem.Name = "bildLadenToolStripMenuItem";
			this.bildLadenToolStripMenuItem.Size = new System.Drawing.Size(64, 20);
			this.bildLadenToolStripMenuItem.Text = "Bild laden";
			this.bildLadenToolStripMenuItem.ToolTipText = "Kartengrafik im Format .bmp, .jpg oder .gif laden\r\nFalls eine .cal Datei vorhanden ist, wird versucht diese mit einzulesen.";
			this.bildLadenToolStripMenuItem.Click += new System.EventHandler(bildLadenToolStripMenuItem_Click);
			this.kalibrierungSpeichernToolStripMenuItem.AutoToolTip = true;
			this.kalibrierungSpeichernToolStripMenuItem.Name = "kalibrierungSpeichernToolStripMenuItem";
			this.kalibrierungSpeichernToolStripMenuItem.Size = new System.Drawing.Size(124, 20);
			this.kalibrierungSpeichernToolStripMenuItem.Text = "Kalibrierung speichern";
			this.kalibrierungSpeichernToolStripMenuItem.ToolTipText = resources.GetString("kalibrierungSpeichernToolStripMenuItem.ToolTipText");
			this.kalibrierungSpeichernToolStripMenuItem.Click += new System.EventHandler(kalibrierungSpeichernToolStripMenuItem_Click);
			this.verknüpfenToolStripMenuItem.AutoToolTip = true;
			this.verknüpfenToolStripMenuItem.Name = "verknüpfenToolStripMenuItem";
			this.verknüpfenToolStripMenuItem.Size = new System.Drawing.Size(109, 20);
			this.verknüpfenToolStripMenuItem.Text = "Karten verknüpfen";
			this.verknüpfenToolStripMenuItem.ToolTipText = "Verknüpft alle Karten mit Kalibrierung im ausgewählten Ordner.\r\nAm Besten erst anwenden wenn alle Karten kalibriert sind.";
			this.verknüpfenToolStripMenuItem.Click += new System.EventHandler(verknüpfenToolStripMenuItem_Click);
			this.kartengrundlageÄndernToolStripMenuItem.AutoToolTip = true;
			this.kartengrundlageÄndernToolStripMenuItem.Name = "kartengrundlageÄndernToolStripMenuItem";
			this.kartengrundlageÄndernToolStripMenuItem.Size = new System.Drawing.Size(136, 20);
			this.kartengrundlageÄndernToolStripMenuItem.Text = "Kartengrundlage ändern";
			this.kartengrundlageÄndernToolStripMenuItem.ToolTipText = "ändert das System und Datum, für die Transformation.\r\nDie bisherigen Daten werden beim Aufrufen angezeigt.";
			this.kartengrundlageÄndernToolStripMenuItem.Click += new System.EventHandler(kartengrundlageÄndernToolStripMenuItem_Click);
			this.nH50ToolStripMenuItem.AutoToolTip = true;
			this.nH50ToolStripMenuItem.Name = "nH50ToolStripMenuItem";
			this.nH50ToolStripMenuItem.Size = new System.Drawing.Size(139, 20);
			this.nH50ToolStripMenuItem.Text = "NH-TopTrans umwandeln";
			this.nH50ToolStripMenuItem.ToolTipText = resources.GetString("nH50ToolStripMenuItem.ToolTipText");
			this.nH50ToolStripMenuItem.Click += new System.EventHandler(nH50ToolStripMenuItem_Click);
			this.überToolStripMenuItem.Name = "überToolStripMenuItem";
			this.überToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
			this.überToolStripMenuItem.Text = "über";
			this.überToolStripMenuItem.Click += new System.EventHandler(überToolStripMenuItem_Click);
			this.labelBildKoo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelBildKoo.Location = new System.Drawing.Point(-3, 24);
			this.labelBildKoo.Name = "labelBildKoo";
			this.labelBildKoo.Size = new System.Drawing.Size(168, 23);
			this.labelBildKoo.TabIndex = 1;
			this.labelBildKoo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.pictureBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom;
			this.pictureBox1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.pictureBox1.Cursor = System.Windows.Forms.Cursors.Cross;
			this.pictureBox1.Location = new System.Drawing.Point(9, 53);
			this.pictureBox1.Margin = new System.Windows.Forms.Padding(0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(495, 646);
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(pictureBox1_MouseDown);
			this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(pictureBox1_MouseMove);
			this.pictureBox1.MouseUp += new System.Windows.Forms.MouseEventHandler(pictureBox1_MouseUp);
			this.pictureBox1.SizeChanged += new System.EventHandler(pictureBox1_SizeChanged);
			this.pictureBox2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.pictureBox2.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.pictureBox2.Cursor = System.Windows.Forms.Cursors.Cross;
			this.pictureBox2.Location = new System.Drawing.Point(515, 53);
			this.pictureBox2.Margin = new System.Windows.Forms.Padding(0);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(200, 200);
			this.pictureBox2.TabIndex = 3;
			this.pictureBox2.TabStop = false;
			this.pictureBox2.MouseDown += new System.Windows.Forms.MouseEventHandler(pictureBox2_MouseDown);
			this.pictureBox2.MouseMove += new System.Windows.Forms.MouseEventHandler(pictureBox2_MouseMove);
			this.pictureBox2.MouseUp += new System.Windows.Forms.MouseEventHandler(pictureBox2_MouseUp);
			this.openFileDialog1.FileName = "openFileDialog1";
			this.openFileDialog1.Filter = "bmp,jpg,gif|*.bmp;*.jpg;*.gif";
			this.labelNaturKoo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelNaturKoo.Location = new System.Drawing.Point(171, 24);
			this.labelNaturKoo.Name = "labelNaturKoo";
			this.labelNaturKoo.Size = new System.Drawing.Size(210, 23);
			this.labelNaturKoo.TabIndex = 4;
			this.labelNaturKoo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.comboBoxSys.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSys.FormattingEnabled = true;
			this.comboBoxSys.Location = new System.Drawing.Point(387, 24);
			this.comboBoxSys.Name = "comboBoxSys";
			this.comboBoxSys.Size = new System.Drawing.Size(155, 21);
			this.comboBoxSys.TabIndex = 5;
			this.comboBoxSys.SelectedIndexChanged += new System.EventHandler(comboBoxSys_SelectedIndexChanged);
			this.comboBoxDat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDat.FormattingEnabled = true;
			this.comboBoxDat.Location = new System.Drawing.Point(548, 24);
			this.comboBoxDat.Name = "comboBoxDat";
			this.comboBoxDat.Size = new System.Drawing.Size(155, 21);
			this.comboBoxDat.TabIndex = 6;
			this.comboBoxDat.SelectedIndexChanged += new System.EventHandler(comboBoxDat_SelectedIndexChanged);
			this.labelBildKooSel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.labelBildKooSel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelBildKooSel.Location = new System.Drawing.Point(515, 253);
			this.labelBildKooSel.Name = "labelBildKooSel";
			this.labelBildKooSel.Size = new System.Drawing.Size(200, 23);
			this.labelBildKooSel.TabIndex = 7;
			this.labelBildKooSel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labelKoo1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.labelKoo1.Location = new System.Drawing.Point(515, 276);
			this.labelKoo1.Margin = new System.Windows.Forms.Padding(0);
			this.labelKoo1.Name = "labelKoo1";
			this.labelKoo1.Size = new System.Drawing.Size(76, 23);
			this.labelKoo1.TabIndex = 8;
			this.labelKoo1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelKoo2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.labelKoo2.Location = new System.Drawing.Point(515, 299);
			this.labelKoo2.Margin = new System.Windows.Forms.Padding(0);
			this.labelKoo2.Name = "labelKoo2";
			this.labelKoo2.Size = new System.Drawing.Size(76, 23);
			this.labelKoo2.TabIndex = 9;
			this.labelKoo2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.textBoxKoo1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBoxKoo1.Enabled = false;
			this.textBoxKoo1.Location = new System.Drawing.Point(594, 278);
			this.textBoxKoo1.Name = "textBoxKoo1";
			this.textBoxKoo1.Size = new System.Drawing.Size(121, 20);
			this.textBoxKoo1.TabIndex = 11;
			this.textBoxKoo2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBoxKoo2.Enabled = false;
			this.textBoxKoo2.Location = new System.Drawing.Point(594, 301);
			this.textBoxKoo2.Name = "textBoxKoo2";
			this.textBoxKoo2.Size = new System.Drawing.Size(121, 20);
			this.textBoxKoo2.TabIndex = 12;
			this.buttonSpeich.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.buttonSpeich.Enabled = false;
			this.buttonSpeich.Location = new System.Drawing.Point(515, 393);
			this.buttonSpeich.Name = "buttonSpeich";
			this.buttonSpeich.Size = new System.Drawing.Size(200, 21);
			this.buttonSpeich.TabIndex = 16;
			this.buttonSpeich.Text = "speichern";
			this.buttonSpeich.UseVisualStyleBackColor = true;
			this.buttonSpeich.Click += new System.EventHandler(buttonSpeich_Click);
			this.labelVerbesserung.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.labelVerbesserung.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelVerbesserung.Location = new System.Drawing.Point(515, 367);
			this.labelVerbesserung.Name = "labelVerbesserung";
			this.labelVerbesserung.Size = new System.Drawing.Size(200, 23);
			this.labelVerbesserung.TabIndex = 17;
			this.labelVerbesserung.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labelStat.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.labelStat.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelStat.Location = new System.Drawing.Point(515, 471);
			this.labelStat.Name = "labelStat";
			this.labelStat.Size = new System.Drawing.Size(200, 23);
			this.labelStat.TabIndex = 18;
			this.labelStat.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.buttonLösch.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.buttonLösch.Location = new System.Drawing.Point(515, 420);
			this.buttonLösch.Name = "buttonLösch";
			this.buttonLösch.Size = new System.Drawing.Size(103, 21);
			this.buttonLösch.TabIndex = 19;
			this.buttonLösch.Text = "löschen";
			this.buttonLösch.UseVisualStyleBackColor = true;
			this.buttonLösch.Click += new System.EventHandler(buttonLösch_Click);
			this.buttonRück.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.buttonRück.Location = new System.Drawing.Point(515, 447);
			this.buttonRück.Name = "buttonRück";
			this.buttonRück.Size = new System.Drawing.Size(75, 21);
			this.buttonRück.TabIndex = 20;
			this.buttonRück.Text = "<<<";
			this.buttonRück.UseVisualStyleBackColor = true;
			this.buttonRück.Click += new System.EventHandler(buttonRück_Click);
			this.buttonVor.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.buttonVor.Location = new System.Drawing.Point(640, 447);
			this.buttonVor.Name = "buttonVor";
			this.buttonVor.Size = new System.Drawing.Size(75, 21);
			this.buttonVor.TabIndex = 21;
			this.buttonVor.Text = ">>>";
			this.buttonVor.UseVisualStyleBackColor = true;
			this.buttonVor.Click += new System.EventHandler(buttonVor_Click);
			this.labelCount.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.labelCount.Location = new System.Drawing.Point(596, 446);
			this.labelCount.Name = "labelCount";
			this.labelCount.Size = new System.Drawing.Size(35, 23);
			this.labelCount.TabIndex = 22;
			this.labelCount.Text = "0";
			this.labelCount.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.pictureBox3.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.pictureBox3.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.pictureBox3.Cursor = System.Windows.Forms.Cursors.Cross;
			this.pictureBox3.Location = new System.Drawing.Point(515, 499);
			this.pictureBox3.Margin = new System.Windows.Forms.Padding(0);
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.Size = new System.Drawing.Size(200, 200);
			this.pictureBox3.TabIndex = 23;
			this.pictureBox3.TabStop = false;
			this.pictureBox3.MouseLeave += new System.EventHandler(pictureBox3_MouseLeave);
			this.pictureBox3.MouseMove += new System.Windows.Forms.MouseEventHandler(pictureBox3_MouseMove);
			this.pictureBox3.MouseClick += new System.Windows.Forms.MouseEventHandler(pictureBox3_MouseClick);
			this.folderBrowserDialog1.Description = "Ordner mit Karten auswählen";
			this.folderBrowserDialog1.ShowNewFolderButton = false;
			this.textBoxKoo4.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBoxKoo4.Enabled = false;
			this.textBoxKoo4.Location = new System.Drawing.Point(594, 346);
			this.textBoxKoo4.Name = "textBoxKoo4";
			this.textBoxKoo4.Size = new System.Drawing.Size(121, 20);
			this.textBoxKoo4.TabIndex = 27;
			this.textBoxKoo3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.textBoxKoo3.Enabled = false;
			this.textBoxKoo3.Location = new System.Drawing.Point(594, 324);
			this.textBoxKoo3.Name = "textBoxKoo3";
			this.textBoxKoo3.Size = new System.Drawing.Size(121, 20);
			this.textBoxKoo3.TabIndex = 26;
			this.labelKoo4.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.labelKoo4.Location = new System.Drawing.Point(515, 344);
			this.labelKoo4.Margin = new System.Windows.Forms.Padding(0);
			this.labelKoo4.Name = "labelKoo4";
			this.labelKoo4.Size = new System.Drawing.Size(76, 23);
			this.labelKoo4.TabIndex = 25;
			this.labelKoo4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelKoo3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.labelKoo3.Location = new System.Drawing.Point(515, 321);
			this.labelKoo3.Margin = new System.Windows.Forms.Padding(0);
			this.labelKoo3.Name = "labelKoo3";
			this.labelKoo3.Size = new System.Drawing.Size(76, 23);
			this.labelKoo3.TabIndex = 24;
			this.labelKoo3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.checkBoxAktiv.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.checkBoxAktiv.AutoSize = true;
			this.checkBoxAktiv.Enabled = false;
			this.checkBoxAktiv.Location = new System.Drawing.Point(635, 423);
			this.checkBoxAktiv.Name = "checkBoxAktiv";
			this.checkBoxAktiv.Size = new System.Drawing.Size(50, 17);
			this.checkBoxAktiv.TabIndex = 28;
			this.checkBoxAktiv.Text = "Aktiv";
			this.checkBoxAktiv.UseVisualStyleBackColor = true;
			this.checkBoxAktiv.CheckedChanged += new System.EventHandler(checkBoxAktiv_CheckedChanged);
			this.bereinigenToolStripMenuItem.AutoToolTip = true;
			this.bereinigenToolStripMenuItem.Name = "bereinigenToolStripMenuItem";
			this.bereinigenToolStripMenuItem.Size = new System.Drawing.Size(69, 20);
			this.bereinigenToolStripMenuItem.Text = "bereinigen";
			this.bereinigenToolStripMenuItem.ToolTipText = "Vorsicht!\r\nEntfernt sämtliche Passpunkte aus den .cal Dateien";
			this.bereinigenToolStripMenuItem.Click += new System.EventHandler(bereinigenToolStripMenuItem_Click);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(724, 708);
			base.Controls.Add(this.checkBoxAktiv);
			base.Controls.Add(this.textBoxKoo4);
			base.Controls.Add(this.textBoxKoo3);
			base.Controls.Add(this.labelKoo4);
			base.Controls.Add(this.labelKoo3);
			base.Controls.Add(this.pictureBox3);
			base.Controls.Add(this.labelCount);
			base.Controls.Add(this.buttonVor);
			base.Controls.Add(this.buttonRück);
			base.Controls.Add(this.buttonLösch);
			base.Controls.Add(this.labelStat);
			base.Controls.Add(this.labelVerbesserung);
			base.Controls.Add(this.buttonSpeich);
			base.Controls.Add(this.textBoxKoo2);
			base.Controls.Add(this.textBoxKoo1);
			base.Controls.Add(this.labelKoo2);
			base.Controls.Add(this.labelKoo1);
			base.Controls.Add(this.labelBildKooSel);
			base.Controls.Add(this.comboBoxDat);
			base.Controls.Add(this.comboBoxSys);
			base.Controls.Add(this.labelNaturKoo);
			base.Controls.Add(this.pictureBox2);
			base.Controls.Add(this.pictureBox1);
			base.Controls.Add(this.labelBildKoo);
			base.Controls.Add(this.menuStrip1);
			base.MainMenuStrip = this.menuStrip1;
			base.Name = "FormKartKal";
			this.Text = "KartKal";
			base.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			base.FormClosing += new System.Windows.Forms.FormClosingEventHandler(FormKartKal_FormClosing);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
