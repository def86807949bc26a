using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
			this.form.Show();
		}

		public void Dispose()
		{
			this.form.Dispose();
			Directory.Delete(this.dir, true);
		}

		private T Get<T>(string name) where T : Control
		{
			return (T)this.form.Controls.Find(name, true)[0];
		}

		// Writes a GMB file in the layout ReadGMBDate reads: the textures, one shader, then each object's vertices (x y z triples) and faces (vertex index triples).
		private string Gmb(string[] textures, params (string name, float[] v, int[] f)[] objects)
		{
			string path = Path.Combine(this.dir, Directory.GetFiles(this.dir).Length + ".GMB");
			using (BinaryWriter w = new BinaryWriter(File.Create(path)))
			{
				Action<string> text = s => { w.Write(s.Length); w.Write(Encoding.ASCII.GetBytes(s)); };
				w.Write(Encoding.ASCII.GetBytes("GMDL V1.00"));
				w.Write(textures.Length);
				Array.ForEach(textures, text);
				w.Write(1);
				w.Write(0);
				text(textures[0]);
				w.Write((byte)1);
				text("ONE ZERO ADD");
				w.Write(0.5f);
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
						Array.ForEach(new[] { v[i], v[i + 1], v[i + 2], 0f, 0f, 1f }, w.Write);
						w.Write(new byte[] { 1, 2, 3, 4 });
						w.Write(0.5f);
						w.Write(0.25f);
					}
					for (int i = 0; i < f.Length; i += 3)
					{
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
			return (name, new[] { x, y, z, x + d, y, z, x, y + d, z + d }, new[] { 0, 1, 2 });
		}

		// Answers the next dialog above Form1 and returns its caption: a file dialog gets the path typed and opened, any other dialog is closed.
		private List<string> Answer(string path = null)
		{
			List<string> seen = new List<string>();
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += delegate
			{
				timer.Stop();
				foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != this.form).ToList())
				{
					seen.Add(dialog.Text);
					List<Control> controls = Form1Tests.All(dialog).ToList();
					if (path == null)
					{
						dialog.Close();
						continue;
					}
					controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
					controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
				}
			};
			timer.Start();
			return seen;
		}

		private static IEnumerable<Control> All(Control parent)
		{
			return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Form1Tests.All(c)));
		}

		private void Load(string path)
		{
			this.Answer(path);
			this.Get<Button>("BtnLoad").PerformClick();
		}

		[Fact]
		public void StartOpensTheTitledWindowOnTheDefaultFit()
		{
			Assert.StartsWith("COB生成器『 普通版 v1.08 』", this.form.Text);
			Assert.Equal("默认", this.Get<ComboBox>("CB_SelMatch").Text.Trim());
			Assert.Equal(100f, Form1.CobCutSize_X);
		}

		[Fact]
		public void WriteGMCWritesTheSceneLoadedLast()
		{
			this.Load(this.Gmb(new[] { "wall.dds", "desk.dds" }, Tri("wall", 0f, 0f, 0f)));
			this.Load(this.Gmb(new[] { "crate.dds" }, Tri("real_desk", 10f, 10f, 10f)));
			string gmc = Path.Combine(this.dir, "scene.gmc");
			new Form1.FromGMB().WriteGMC(gmc);
			string v = "  v   {0:F3} {1:F3} {2:F3}  n   0.000 0.000 1.000  c   1 2 3 4  t   0.500 0.250\r\n";
			Assert.Equal(string.Join("\n", "# GModel Geometry File V1.03", "Textures 1", "{", "  crate.dds", "}", "Shaders 1", "shader 0", "{", "  Texture 0 crate.dds", "  TwoSide 1", "  Blend ONE ZERO ADD", "  Opaque 0.500", "}",
				"SceneObjects 1 DummeyObjects 0", "Vertices 3 Faces 1", "Object real_desk", "{", "  Vertices 3 Faces 1", string.Format(v, 10, 10, 10) + string.Format(v, 20, 10, 10) + string.Format(v, 10, 20, 20) + "  f 0 0 1 2 0.000 0.000 1.000\r\n}", ""), File.ReadAllText(gmc));
		}
	}
}
