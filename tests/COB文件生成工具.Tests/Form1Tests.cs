/*
 * Drives a shown Form1 through its own controls: each test writes small GMB scenes into a fresh
 * temp folder, loads them by answering the open-file dialog from a timer, clicks buttons, then
 * checks the status label, the checked list or the .cob written beside the scene. Dialogs are
 * modal, so Answer must be armed before the click that opens one. Its WinForms timer still ticks
 * inside the dialog's message loop. Face numbers run on across objects in file order, so in
 * LoadScene Box01 owns faces 0 to 11, real_desk 12, lamp 13 and Box02 14 to 25.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace COB文件生成工具.Tests
{
	public class Form1Tests : IDisposable
	{
		private readonly Form1 form = new Form1();

		private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

		public Form1Tests()
		{
			// Showing the form creates its handles, which Type and the dialogs need.
			this.form.Show();
		}

		public void Dispose()
		{
			this.form.Dispose();
			// Recursive, because generated .cob files sit beside the GMB files.
			Directory.Delete(this.dir, true);
		}

		private T Get<T>(string name) where T : Control
		{
			// Searches nested containers too; a missing name throws on the index.
			return (T)this.form.Controls.Find(name, true)[0];
		}

		// Writes a GMB file in the layout ReadGMBDate reads: the textures, one shader, then each object's vertices (x y z triples) and faces (vertex index triples).
		private string Gmb(string[] textures, params (string name, float[] v, int[] f)[] objects)
		{
			// The name is the current file count, so each call gets a new number (0.GMB, 1.GMB, …)
			// even after .cob files are added.
			string path = Path.Combine(this.dir, Directory.GetFiles(this.dir).Length + ".GMB");
			using (BinaryWriter w = new BinaryWriter(File.Create(path)))
			{
				// Strings are an int length and raw ASCII bytes, not BinaryWriter's own length
				// prefix.
				Action<string> text = s => { w.Write(s.Length); w.Write(Encoding.ASCII.GetBytes(s)); };
				w.Write(Encoding.ASCII.GetBytes("GMDL V1.00"));
				w.Write(textures.Length);
				Array.ForEach(textures, text);
				// One shader: an int 0, the first texture's name, a byte 1, a blend string and
				// 0.5; WriteGMC later shows these as Texture 0, TwoSide 1, Blend and Opaque.
				w.Write(1);
				w.Write(0);
				text(textures[0]);
				w.Write((byte)1);
				text("ONE ZERO ADD");
				w.Write(0.5f);
				// Object count, a zero dummy count, then totals of vertices and faces, each array
				// holding three numbers per entry.
				w.Write(objects.Length);
				w.Write(0);
				w.Write(objects.Sum(o => o.v.Length / 3));
				w.Write(objects.Sum(o => o.f.Length / 3));
				foreach ((string name, float[] v, int[] f) in objects)
				{
					text(name);
					w.Write(v.Length / 3);
					w.Write(f.Length / 3);
					for (int i = 0; i < v.Length; i += 3)
					{
						// Each vertex is a position, a normal of (0, 0, 1), four colour bytes and
						// a texture coordinate of (0.5, 0.25).
						Array.ForEach(new[] { v[i], v[i + 1], v[i + 2], 0f, 0f, 1f }, w.Write);
						w.Write(new byte[] { 1, 2, 3, 4 });
						w.Write(0.5f);
						w.Write(0.25f);
					}
					for (int i = 0; i < f.Length; i += 3)
					{
						// Each face is a leading 0, three vertex indices and the same normal.
						Array.ForEach(new[] { 0, f[i], f[i + 1], f[i + 2] }, w.Write);
						Array.ForEach(new[] { 0f, 0f, 1f }, w.Write);
					}
				}
			}
			return path;
		}

		// A triangle from (x, y, z) reaching d along each axis.
		private static (string, float[], int[]) Tri(string name, float x, float y, float z, float d = 10f)
		{
			// Corners are (x, y, z), (x+d, y, z) and (x, y+d, z+d), so with d = 10 at 10 the face
			// spans 10..20 on every axis.
			return (name, new[] { x, y, z, x + d, y, z, x, y + d, z + d }, new[] { 0, 1, 2 });
		}

		// A box-shaped object: the 8 corners of a cuboid and its 12 triangles.
		private static (string, float[], int[]) Box(string name, float x0, float y0, float z0, float x1, float y1, float z1)
		{
			// Corner k has bit 0 choosing the x end, bit 1 the y end and bit 2 the z end.
			return (name, new[] { x0, y0, z0, x1, y0, z0, x0, y1, z0, x1, y1, z0, x0, y0, z1, x1, y0, z1, x0, y1, z1, x1, y1, z1 }, new[] { 0, 1, 2, 1, 3, 2, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 3, 6, 3, 7, 6, 0, 2, 4, 2, 6, 4, 1, 3, 5, 3, 7, 5 });
		}

		// Writes and loads a scene in which Box01 (-100..100) is the largest box; real_desk's face (13) lies in cell 1.1.1, lamp's (14) in cell 0.0.0.
		private string LoadScene()
		{
			// Box01 spans 200 and Box02 spans 190, so Box01 is the largest box.
			string gmb = this.Gmb(new[] { "wall.dds" }, Box("Box01", -100f, -100f, -100f, 100f, 100f, 100f), Tri("real_desk", 10f, 10f, 10f), Tri("lamp", -90f, -90f, -90f), Box("Box02", 0f, 0f, 0f, 190f, 190f, 190f));
			this.Load(gmb);
			return gmb;
		}

		// Reads the .cob written beside a GMB: the cell counts and their product, the cut sizes, box begin and end, and each cell's face numbers.
		private static (int[] counts, float[] sizes, List<int[]> cells) Cob(string gmb)
		{
			using (BinaryReader r = new BinaryReader(File.OpenRead(Path.ChangeExtension(gmb, "cob"))))
			{
				Assert.Equal("COL V1.0\0\0", Encoding.ASCII.GetString(r.ReadBytes(10)));
				int[] counts = Enumerable.Range(0, 4).Select(i => r.ReadInt32()).ToArray();
				float[] sizes = Enumerable.Range(0, 9).Select(i => r.ReadSingle()).ToArray();
				// counts[3] is the product, so it sets how many cells follow; each cell is an int
				// count and that many face numbers.
				List<int[]> cells = Enumerable.Range(0, counts[3]).Select(i => Enumerable.Range(0, r.ReadInt32()).Select(j => r.ReadInt32()).ToArray()).ToList();
				// Being at the end proves no bytes follow the last cell.
				Assert.Equal(r.BaseStream.Length, r.BaseStream.Position);
				return (counts, sizes, cells);
			}
		}

		private string Label()
		{
			return this.Get<Label>("label1").Text;
		}

		private int[] Checked()
		{
			return this.Get<CheckedListBox>("CLB").CheckedIndices.Cast<int>().ToArray();
		}

		private void Click(string button)
		{
			this.Get<Button>(button).PerformClick();
		}

		// Types keys into a box as the keyboard does: key down, the character, key up.
		private void Type(string box, string keys)
		{
			TextBox textBox = this.Get<TextBox>(box);
			foreach (char key in keys)
			{
				// Win32 key-down, char and key-up messages; the key messages take the upper-case
				// letter as the virtual key code, and backspace is 8 in both.
				foreach (int msg in new[] { 0x0100, 0x0102, 0x0101 })
				{
					Message m = Message.Create(textBox.Handle, msg, (IntPtr)(msg == 0x0102 ? key : char.ToUpper(key)), IntPtr.Zero);
					// WndProc is protected, so reflection feeds the messages straight to the box
					// without a real keyboard.
					typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(textBox, new object[] { m });
				}
			}
		}

		// Answers the next dialog above Form1 and returns its caption: a file dialog gets the path typed and opened, any other dialog is closed.
		private List<string> Answer(string path = null, int interval = 100)
		{
			List<string> seen = new List<string>();
			Timer timer = new Timer { Interval = interval };
			timer.Tick += delegate
			{
				// Stopped at once so each Answer handles one dialog and no later one.
				timer.Stop();
				// ToList copies the open forms first, because closing a dialog changes
				// Application.OpenForms.
				foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != this.form).ToList())
				{
					seen.Add(dialog.Text);
					if (path == null)
					{
						dialog.Close();
						continue;
					}
					List<Control> controls = Form1Tests.All(dialog).ToList();
					// The editable combo box is the file-name field; the button is found by its
					// English caption.
					controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
					controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
				}
			};
			timer.Start();
			// The list is empty when returned and filled by the tick, so callers read it only
			// after the click that opened the dialog returns.
			return seen;
		}

		private static IEnumerable<Control> All(Control parent)
		{
			return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Form1Tests.All(c)));
		}

		private void Load(string path)
		{
			this.Answer(path);
			this.Click("BtnLoad");
		}

		[Fact]
		public void StartOpensTheTitledWindowOnTheDefaultFit()
		{
			Assert.StartsWith("COB生成器『 普通版 v1.08 』", this.form.Text);
			Assert.Equal("默认", this.Get<ComboBox>("CB_SelMatch").Text.Trim());
			// The default fit gives a cut size of 100.
			Assert.Equal(100f, Form1.CobCutSize_X);
		}

		[Fact]
		public void LoadListsTheObjectsAndCancelLoadsNothing()
		{
			// Closing the file dialog unanswered loads nothing, so the list stays empty and
			// generating stays off.
			this.Answer();
			this.Click("BtnLoad");
			Assert.Empty(this.Get<CheckedListBox>("CLB").Items);
			Assert.False(this.Get<Button>("BtnWrite").Enabled);
			string gmb = this.LoadScene();
			// Each name is padded to twelve characters, then its object index follows the arrow.
			Assert.Equal(new[] { "Box01       <-0", "real_desk   <-1", "lamp        <-2", "Box02       <-3" }, this.Get<CheckedListBox>("CLB").Items.Cast<string>());
			Assert.All(new[] { "BtnWrite", "BtnAuto", "BtnInvert", "BtnAll" }, b => Assert.True(this.Get<Button>(b).Enabled));
			Assert.Equal(gmb + " GMB载入成功!", this.Label());
			this.Answer();
			this.Click("BtnLoad");
			Assert.Equal(4, this.Get<CheckedListBox>("CLB").Items.Count);
			this.Click("BtnWrite");
			Assert.Equal(Path.ChangeExtension(gmb, "cob") + "生成成功!", this.Label());
			// a file that is not a GMB is refused and the loaded scene stays, with its own .cob
			string text = Path.Combine(this.dir, "text.GMB");
			File.WriteAllText(text, "not a scene");
			// The slow timer misses the file dialog, which the fast one answers within 100 ms, and
			// catches only the message that follows.
			List<string> seen = this.Answer(null, 3000);
			this.Load(text);
			Assert.Single(seen);
			Assert.Equal(4, this.Get<CheckedListBox>("CLB").Items.Count);
			this.Click("BtnAuto");
			// Only real_desk of the still-loaded scene matches a solid prefix.
			Assert.Equal("自动识别:  需要实体模型1个", this.Label());
			this.Click("BtnWrite");
			Assert.Equal(Path.ChangeExtension(gmb, "cob") + "生成成功!", this.Label());
			Assert.False(File.Exists(Path.ChangeExtension(text, "cob")));
			// a truncated GMB is refused, its file let go, and the half-read scene is not generated
			string cut = this.Gmb(new[] { "wall.dds" }, Tri("real_desk", 10f, 10f, 10f));
			byte[] bytes = File.ReadAllBytes(cut);
			// Dropping the last four bytes cuts off the final face normal.
			File.WriteAllBytes(cut, bytes.Take(bytes.Length - 4).ToArray());
			seen = this.Answer(null, 3000);
			this.Load(cut);
			Assert.Single(seen);
			// Opening for write succeeds only if loading let the file go.
			File.OpenWrite(cut).Dispose();
			Assert.Empty(this.Get<CheckedListBox>("CLB").Items);
			this.Click("BtnWrite");
			Assert.Equal("包围盒不存在，无法生成cob!", this.Label());
			this.Click("BtnAuto");
			Assert.StartsWith("未识别到实体前缀模型名", this.Label());
		}

		[Fact]
		public void GenerateWritesTheCheckedFacesIntoTheLargestBoxsCells()
		{
			string gmb = this.LoadScene();
			// Item 1 is real_desk, so its face 12 is the only one written.
			this.Get<CheckedListBox>("CLB").SetItemChecked(1, true);
			this.Click("BtnWrite");
			Assert.Equal(Path.ChangeExtension(gmb, "cob") + "生成成功!", this.Label());
			(int[] counts, float[] sizes, List<int[]> cells) = Form1Tests.Cob(gmb);
			// Each count is the extent over the cut size, rounded down, plus one: 200 / 100 gives
			// 2, so 3 cells per axis.
			Assert.Equal(new[] { 3, 3, 3, 27 }, counts);
			// Three cut sizes, then Box01's begin and end corners.
			Assert.Equal(new[] { 100f, 100f, 100f, -100f, -100f, -100f, 100f, 100f, 100f }, sizes);
			// Cell index is i*9 + j*3 + k over three cells per axis, so cell 1.1.1 is 9 + 3 + 1 =
			// 13.
			Assert.Equal(new[] { 12 }, cells[13]);
			Assert.Equal(26, cells.Count(c => c.Length == 0));
		}

		[Fact]
		public void GenerateWithNothingCheckedChecksAll()
		{
			string gmb = this.LoadScene();
			this.Click("BtnWrite");
			Assert.Equal(new[] { 0, 1, 2, 3 }, this.Checked());
			List<int[]> cells = Form1Tests.Cob(gmb).cells;
			Assert.Contains(13, cells[0]);
			Assert.Contains(12, cells[13]);
			// Box01 is the box itself, so its twelve faces are left out even though generating
			// checked them.
			Assert.DoesNotContain(cells.SelectMany(c => c), n => n < 12);
		}

		[Fact]
		public void GenerateKeepsFacesWhoseCornersLieOnGridLines()
		{
			// real_far ends on grid lines, real_xz begins on an x and a z line, real_xyz on all three; the unchecked lamp ends on the box's begin corner
			string gmb = this.Gmb(new[] { "wall.dds" }, Box("Box01", -100f, -100f, -100f, 100f, 100f, 100f), Tri("real_far", 10f, 10f, 10f, 90f), Tri("real_xz", 0f, 10f, 0f, 50f), Tri("real_xyz", 0f, 0f, 0f, 50f), Tri("lamp", -110f, -110f, -110f));
			this.Load(gmb);
			this.Click("BtnAuto");
			this.Click("BtnWrite");
			List<int[]> cells = Form1Tests.Cob(gmb).cells;
			Func<int, IEnumerable<int>> cellsOf = n => Enumerable.Range(0, 27).Where(c => cells[c].Contains(n));
			// real_far's corners reach 100, a grid line, so it lands in cells 1 and 2 on each
			// axis: indices 13 to 26 whose digits are all 1 or 2.
			Assert.Equal(new[] { 13, 14, 16, 17, 22, 23, 25, 26 }, cellsOf(12));
			// real_xz sits on the 0 line on two axes, so it takes cells 0 and 1 there and cell 1
			// on the other: 3, 4, 12, 13.
			Assert.Equal(new[] { 3, 4, 12, 13 }, cellsOf(13));
			Assert.Equal(new[] { 0, 1, 3, 4, 9, 10, 12, 13 }, cellsOf(14));
			// Face 15 is lamp, left unchecked by recognising, so no cell holds it.
			Assert.Empty(cellsOf(15));
		}

		[Fact]
		public void GenerateWithoutABoxShapedObjectSaysSo()
		{
			// each object fails one rule: too few vertices and faces, a side under 100, a size under 10
			string gmb = this.Gmb(new[] { "wall.dds" }, Tri("tri", 0f, 0f, 0f, 1000f), Box("flat", 0f, 0f, 0f, 1000f, 1000f, 50f), Box("cube", 0f, 0f, 0f, 150f, 150f, 150f));
			this.Load(gmb);
			this.Click("BtnWrite");
			Assert.Equal("包围盒不存在，无法生成cob!", this.Label());
			Assert.False(File.Exists(Path.ChangeExtension(gmb, "cob")));
		}

		[Fact]
		public void GenerateWithANamedBoxUsesItsExtent()
		{
			string gmb = this.Gmb(new[] { "wall.dds" }, Tri("candle", 50f, 50f, 50f, 300f), Tri("real_desk", 10f, 10f, 10f));
			this.Load(gmb);
			this.Get<CheckBox>("CB_SafeBox").Checked = true;
			// Ticking the box fills the name field with the loaded object's name, capitalised.
			Assert.Equal("Candle", this.Get<TextBox>("TB_SafeName").Text);
			this.Click("BtnWrite");
			(int[] counts, float[] sizes, List<int[]> cells) = Form1Tests.Cob(gmb);
			// candle spans 50..350, so 300 / 100 gives 3, plus one makes 4 per axis.
			Assert.Equal(new[] { 4, 4, 4, 64 }, counts);
			Assert.Equal(new[] { 50f, 50f, 50f, 350f, 350f, 350f }, sizes.Skip(3));
		}

		[Fact]
		public void GenerateWithAnUnknownBoxNameWarnsAndWritesNothing()
		{
			string gmb = this.LoadScene();
			this.Get<CheckBox>("CB_SafeBox").Checked = true;
			this.Get<TextBox>("TB_SafeName").Text = "Lantern";
			List<string> seen = this.Answer();
			this.Click("BtnWrite");
			// The one dialog is the warning about the box name.
			Assert.Single(seen);
			Assert.Equal("包围盒不存在，请检查包围盒名称!", this.Label());
			Assert.False(File.Exists(Path.ChangeExtension(gmb, "cob")));
		}

		[Fact]
		public void FitLevelSetsTheCutSizeOfTheGrid()
		{
			string gmb = this.LoadScene();
			this.Get<ComboBox>("CB_SelMatch").SelectedIndex = 0;
			this.Click("BtnWrite");
			(int[] counts, float[] sizes, List<int[]> cells) = Form1Tests.Cob(gmb);
			// The first fit level cuts at 30, and 200 / 30 is 6.67, giving 6 + 1 = 7 per axis.
			Assert.Equal(new[] { 7, 7, 7, 343 }, counts);
			Assert.Equal(new[] { 30f, 30f, 30f }, sizes.Take(3));
		}

		[Fact]
		public void OwnCutSizesSetTheGridAndUntickingGoesBack()
		{
			string gmb = this.LoadScene();
			CheckBox match = this.Get<CheckBox>("CB_Match");
			match.Checked = true;
			Assert.False(this.Get<ComboBox>("CB_SelMatch").Enabled);
			Assert.True(this.Get<TextBox>("TB_posX").Enabled);
			Assert.Equal(100f, Form1.CobCutSize_X);
			foreach ((string box, string size) in new[] { ("TB_posX", "50"), ("TB_posY", "40"), ("TB_posZ", "25") })
			{
				// Cleared first so the typed digits replace the default rather than being added to
				// it.
				this.Get<TextBox>(box).Text = "";
				this.Type(box, size);
			}
			this.Click("BtnWrite");
			(int[] counts, float[] sizes, List<int[]> cells) = Form1Tests.Cob(gmb);
			// 200 / 50, 200 / 40 and 200 / 25 give 4, 5 and 8, each plus one, and 5 * 6 * 9 is
			// 270.
			Assert.Equal(new[] { 5, 6, 9, 270 }, counts);
			Assert.Equal(new[] { 50f, 40f, 25f }, sizes.Take(3));
			match.Checked = false;
			Assert.True(this.Get<ComboBox>("CB_SelMatch").Enabled);
			Assert.Equal(101.6f, Form1.CobCutSize_X);
		}

		[Fact]
		public void OwnCutSizesRefuseLettersAndResetOutOfRange()
		{
			this.Get<CheckBox>("CB_Match").Checked = true;
			this.Get<TextBox>("TB_posX").Text = "";
			// The letter is refused and the backspace removes the 8, so only the 7 remains.
			this.Type("TB_posX", "8a\b7");
			Assert.Equal("7", this.Get<TextBox>("TB_posX").Text);
			Assert.Equal(7f, Form1.CobCutSize_X);
			// Backspace empties the box and 0 is out of range, which resets all three sizes and
			// their boxes to 101.
			this.Type("TB_posX", "\b0");
			Assert.Equal(new[] { 101f, 101f, 101f }, new[] { Form1.CobCutSize_X, Form1.CobCutSize_Y, Form1.CobCutSize_Z });
			Assert.Equal("101", this.Get<TextBox>("TB_posY").Text);
		}

		[Fact]
		public void SelectAllAndInvert()
		{
			this.LoadScene();
			this.Get<CheckedListBox>("CLB").SetItemChecked(0, true);
			// Inverting unchecks Box01 and checks the other three.
			this.Click("BtnInvert");
			Assert.Equal(new[] { 1, 2, 3 }, this.Checked());
			this.Click("BtnAll");
			Assert.Equal(new[] { 0, 1, 2, 3 }, this.Checked());
		}

		[Fact]
		public void IndexNamesCheckByPrefixInAnyCase()
		{
			this.LoadScene();
			this.Get<TextBox>("TBindex1").Text = "REAL";
			// The prefix match ignores case and takes effect on typing, without a button.
			Assert.Equal(new[] { 1 }, this.Checked());
			this.Get<TextBox>("TBindex2").Text = "bo";
			// The second box adds Box01 and Box02 and keeps real_desk checked.
			Assert.Equal(new[] { 0, 1, 3 }, this.Checked());
		}

		[Fact]
		public void RecogniseChecksSolidPrefixesOrSaysNoneFound()
		{
			this.Load(this.Gmb(new[] { "wall.dds" }, Tri("cob_a", 0f, 0f, 0f), Tri("Real_b", 0f, 0f, 0f), Tri("other", 0f, 0f, 0f), Tri("ENS_c", 0f, 0f, 0f), Tri("entity_d", 0f, 0f, 0f), Tri("solid_e", 0f, 0f, 0f)));
			this.Click("BtnAuto");
			Assert.Equal("自动识别:  需要实体模型5个", this.Label());
			// Names starting cob_, Real_, ENS_, entity_ and solid_ match in any case; other does
			// not.
			Assert.Equal(new[] { 0, 1, 3, 4, 5 }, this.Checked());
			this.Load(this.Gmb(new[] { "wall.dds" }, Tri("lamp", 0f, 0f, 0f)));
			this.Click("BtnAuto");
			Assert.StartsWith("未识别到实体前缀模型名", this.Label());
			Assert.Empty(this.Checked());
		}

		[Fact]
		public void HelpAndAboutShowTheirMessages()
		{
			List<string> help = this.Answer();
			this.Click("Btn_Help");
			List<string> about = this.Answer();
			// The first timer closed the help message before this second one was armed, so each
			// list holds one caption.
			this.Click("BTNMine");
			Assert.Equal(new[] { "模型实体说明" }, help);
			Assert.Equal(new[] { "COB生成器 1.08" }, about);
		}

		[Fact]
		public void FaceToSafeFillsTheGridThatWriteCOBTxtWrites()
		{
			// real_wide reaches from cell 1 to past the box's far end
			this.Load(this.Gmb(new[] { "wall.dds" }, Box("Box01", -100f, -100f, -100f, 100f, 100f, 100f), Tri("real_desk", 10f, 10f, 10f), Tri("real_wide", 50f, 50f, 50f, 400f)));
			this.Click("BtnAuto");
			this.Click("BtnWrite");
			this.form.initboxcob();
			// Run on a background thread with a ten-second join so a hang fails the test rather
			// than blocking it.
			System.Threading.Thread fill = new System.Threading.Thread(this.form.FaceToSafe) { IsBackground = true };
			fill.Start();
			Assert.True(fill.Join(10000));
			string txt = Path.Combine(this.dir, "scene.txt");
			this.form.writeCOBTxt(txt);
			string[] lines = File.ReadAllLines(txt);
			Assert.Equal(new[] { "1.文件头: COL V1.0 <byte*10>", "2.包围盒XYZ分割数目和乘积<int*4>:3 3 3 27", "3.填充值CobCutSize<float*3>:100 100 100", "-100 -100 -100", "100 100 100", "0.0.0->0 " }, lines.Take(6));
			Assert.Equal("1.1.1->2 D E ", lines[5 + 13]);
			// Only real_wide reaches 2.2.2, as it runs past the box's far end at 100.
			Assert.Equal("2.2.2->1 E ", lines[5 + 26]);
			// Five header lines and 27 cells.
			Assert.Equal(32, lines.Length);
		}

		[Fact]
		public void WriteGMCWritesTheSceneLoadedLast()
		{
			this.Load(this.Gmb(new[] { "wall.dds", "desk.dds" }, Tri("wall", 0f, 0f, 0f)));
			this.Load(this.Gmb(new[] { "crate.dds" }, Tri("real_desk", 10f, 10f, 10f)));
			string gmc = Path.Combine(this.dir, "scene.gmc");
			// A new FromGMB instance writes the second scene, so the loaded data is held outside
			// any one instance.
			new Form1.FromGMB().WriteGMC(gmc);
			string v = "  v   {0:F3} {1:F3} {2:F3}  n   0.000 0.000 1.000  c   1 2 3 4  t   0.500 0.250\r\n";
			// Only the last scene's texture, shader and object appear, with three decimals for
			// every float.
			Assert.Equal(string.Join("\n", "# GModel Geometry File V1.03", "Textures 1", "{", "  crate.dds", "}", "Shaders 1", "shader 0", "{", "  Texture 0 crate.dds", "  TwoSide 1", "  Blend ONE ZERO ADD", "  Opaque 0.500", "}",
				"SceneObjects 1 DummeyObjects 0", "Vertices 3 Faces 1", "Object real_desk", "{", "  Vertices 3 Faces 1", string.Format(v, 10, 10, 10) + string.Format(v, 20, 10, 10) + string.Format(v, 10, 20, 20) + "  f 0 0 1 2 0.000 0.000 1.000\r\n}", ""), File.ReadAllText(gmc));
		}
	}
}
