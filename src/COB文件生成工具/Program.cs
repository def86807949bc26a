/*
 * Runs Form1 as the application's main window after turning on visual styles.
 */
using System;
using System.Windows.Forms;

namespace COB文件生成工具
{
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new Form1());
		}
	}
}
