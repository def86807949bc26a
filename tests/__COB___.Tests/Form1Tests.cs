using System;
using System.IO;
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

		[Fact]
		public void StartOpensTheTitledWindowOnTheDefaultFit()
		{
			Assert.StartsWith("COB生成器『 普通版 v1.08 』", this.form.Text);
			Assert.Equal("默认", this.Get<ComboBox>("CB_SelMatch").Text.Trim());
			Assert.Equal(100f, Form1.CobCutSize_X);
		}
	}
}
