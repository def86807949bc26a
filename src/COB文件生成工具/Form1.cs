/*
 * Loads a GMB model file into static arrays, lets the user tick which scene objects are solid, and
 * writes a binary COB grid file next to the model. A bounding object, chosen by name or by a size
 * test over box-like meshes, fixes an axis-aligned region that is cut into cells of
 * CobCutSize_X/Y/Z. Each triangle of a ticked object is reduced to its axis-aligned bounds, and
 * its 1-based number is added to every cell those bounds reach; faces lying on a cell plane are
 * also added to the neighbouring cell. BtnWrite_Click runs the steps in the order they depend on:
 * face data, region, cell grid, face bounds, cell assignment, binary write. All model, region and
 * grid state lives in static fields shared by these methods and by the nested reader.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace COB文件生成工具
{
	/// <summary>
	/// Holds both the window and the whole conversion pipeline. Because the model, region and grid
	/// are static fields, only one loaded model and one grid exist at a time, and each load or
	/// write replaces them.
	/// </summary>
	public class Form1 : Form
	{
		/// <summary>
		/// Loads the skin from an embedded resource and applies it to every form. If the resource
		/// name does not match, GetManifestResourceStream returns null.
		/// </summary>
		public Form1()
		{
			this.InitializeComponent();
			this.skin.SkinStream = Assembly.GetEntryAssembly().GetManifestResourceStream("COB文件生成工具.libs.DiamondOlive.ssk");
			this.skin.SkinAllForm = true;
			this.skin.Active = true;
		}

		/// <summary>
		/// Asks for a .GMB file and parses it into the static model fields. On success it fills the
		/// object list and enables the buttons that need a loaded model.
		/// </summary>
		private void BtnLoad_Click(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Filter = "GMB文件(*.GMB)|*.GMB";
			bool canceled = openFileDialog.ShowDialog() != DialogResult.OK;
			if (!canceled)
			{
				bool failed;
				try
				{
					// ReadGMBDate returns false when the 10-byte header does not match. A file
					// that is cut short throws EndOfStreamException partway through the read
					// instead.
					failed = !this.openGMB.ReadGMBDate(openFileDialog.FileName);
				}
				catch (EndOfStreamException)
				{
					// A partial read may already have replaced counts and arrays. Zeroing the
					// object count and clearing the prefix list and the list box makes every later
					// loop over the model run zero times, instead of working on half-read data.
					Form1.SceneObjectsCount = 0;
					Form1.CobRealList.Clear();
					this.CLB.Items.Clear();
					failed = true;
				}
				if (failed)
				{
					MessageBox.Show("这不是GMB文件!");
				}
				else
				{
					// BtnWrite_Click derives the output path from this stored name, so it is only
					// updated after a successful parse.
					this.fileNameGMB = openFileDialog.FileName;
					// SetList only appends, so the previous model's items are removed first.
					this.CLB.Items.Clear();
					this.SetList();
					// These buttons start disabled in InitializeComponent and become usable only
					// once a model has loaded.
					this.BtnWrite.Enabled = true;
					this.BtnAuto.Enabled = true;
					this.BtnInvert.Enabled = true;
					this.BtnAll.Enabled = true;
					this.label1.Text = this.fileNameGMB + " GMB载入成功!";
				}
			}
		}

		/// <summary>
		/// Adds one list item per scene object, in scene order. The item index therefore equals the
		/// object index, and GetcobFaceData relies on this when it reads tick states. For example,
		/// object 0 named "real_desk" appears as "real_desk   &lt;-0".
		/// </summary>
		public void SetList()
		{
			for (int i = 0; i < Form1.SceneObjectsCount; i++)
			{
				this.CLB.Items.Add(Form1.SceneObjectsArr[i].name.PadRight(12, ' ') + "<-" + i.ToString());
			}
		}

		/// <summary>
		/// Flattens every object's triangles into cobfaceArr, in object order, and records each
		/// face's vertex positions, its axis-aligned bounds and whether its object is ticked. Both
		/// arrays are sized FacesCount + 1 from the header, so the per-object face counts must not
		/// add up to more than that.
		/// </summary>
		public void GetcobFaceData()
		{
			Form1.cobfaceArr = new Form1.cobFace[Form1.FacesCount + 1];
			this.cobfacetobox = new Form1.cobFaceToBox[Form1.FacesCount + 1];
			int idx = 0;
			for (int i = 0; i < Form1.SceneObjectsCount; i++)
			{
				for (int j = 0; j < Form1.SceneObjectsArr[i].FacesNum; j++)
				{
					// Face numbers are 1-based. writeCOBByte subtracts 1, so the file holds
					// 0-based face indices.
					Form1.cobfaceArr[idx].Number = idx + 1;
					// Every face inherits the tick state of its object, because list item i is
					// scene object i.
					Form1.cobfaceArr[idx].isreal = this.CLB.GetItemChecked(i);
					Form1.cobfaceArr[idx].point1x = Form1.SceneObjectsArr[i].VerticesArr[Form1.SceneObjectsArr[i].FacesArr[j].v1].x;
					Form1.cobfaceArr[idx].point1y = Form1.SceneObjectsArr[i].VerticesArr[Form1.SceneObjectsArr[i].FacesArr[j].v1].y;
					Form1.cobfaceArr[idx].point1z = Form1.SceneObjectsArr[i].VerticesArr[Form1.SceneObjectsArr[i].FacesArr[j].v1].z;
					Form1.cobfaceArr[idx].point2x = Form1.SceneObjectsArr[i].VerticesArr[Form1.SceneObjectsArr[i].FacesArr[j].v2].x;
					Form1.cobfaceArr[idx].point2y = Form1.SceneObjectsArr[i].VerticesArr[Form1.SceneObjectsArr[i].FacesArr[j].v2].y;
					Form1.cobfaceArr[idx].point2z = Form1.SceneObjectsArr[i].VerticesArr[Form1.SceneObjectsArr[i].FacesArr[j].v2].z;
					Form1.cobfaceArr[idx].point3x = Form1.SceneObjectsArr[i].VerticesArr[Form1.SceneObjectsArr[i].FacesArr[j].v3].x;
					Form1.cobfaceArr[idx].point3y = Form1.SceneObjectsArr[i].VerticesArr[Form1.SceneObjectsArr[i].FacesArr[j].v3].y;
					Form1.cobfaceArr[idx].point3z = Form1.SceneObjectsArr[i].VerticesArr[Form1.SceneObjectsArr[i].FacesArr[j].v3].z;
					// Takes the minimum of the three corners with two comparisons. For x values 5,
					// 2 and 7, bound becomes 2 and beginx stays 2. The end values below use the
					// same pattern for the maximum.
					float bound = ((Form1.cobfaceArr[idx].point1x >= Form1.cobfaceArr[idx].point2x) ? Form1.cobfaceArr[idx].point2x : Form1.cobfaceArr[idx].point1x);
					Form1.cobfaceArr[idx].beginx = ((bound > Form1.cobfaceArr[idx].point3x) ? Form1.cobfaceArr[idx].point3x : bound);
					bound = ((Form1.cobfaceArr[idx].point1y >= Form1.cobfaceArr[idx].point2y) ? Form1.cobfaceArr[idx].point2y : Form1.cobfaceArr[idx].point1y);
					Form1.cobfaceArr[idx].beginy = ((bound > Form1.cobfaceArr[idx].point3y) ? Form1.cobfaceArr[idx].point3y : bound);
					bound = ((Form1.cobfaceArr[idx].point1z >= Form1.cobfaceArr[idx].point2z) ? Form1.cobfaceArr[idx].point2z : Form1.cobfaceArr[idx].point1z);
					Form1.cobfaceArr[idx].beginz = ((bound > Form1.cobfaceArr[idx].point3z) ? Form1.cobfaceArr[idx].point3z : bound);
					bound = ((Form1.cobfaceArr[idx].point1x <= Form1.cobfaceArr[idx].point2x) ? Form1.cobfaceArr[idx].point2x : Form1.cobfaceArr[idx].point1x);
					Form1.cobfaceArr[idx].endx = ((bound < Form1.cobfaceArr[idx].point3x) ? Form1.cobfaceArr[idx].point3x : bound);
					bound = ((Form1.cobfaceArr[idx].point1y <= Form1.cobfaceArr[idx].point2y) ? Form1.cobfaceArr[idx].point2y : Form1.cobfaceArr[idx].point1y);
					Form1.cobfaceArr[idx].endy = ((bound < Form1.cobfaceArr[idx].point3y) ? Form1.cobfaceArr[idx].point3y : bound);
					bound = ((Form1.cobfaceArr[idx].point1z <= Form1.cobfaceArr[idx].point2z) ? Form1.cobfaceArr[idx].point2z : Form1.cobfaceArr[idx].point1z);
					Form1.cobfaceArr[idx].endz = ((bound < Form1.cobfaceArr[idx].point3z) ? Form1.cobfaceArr[idx].point3z : bound);
					Form1.cobfaceArr[idx].xlen = Form1.cobfaceArr[idx].endx - Form1.cobfaceArr[idx].beginx;
					Form1.cobfaceArr[idx].ylen = Form1.cobfaceArr[idx].endy - Form1.cobfaceArr[idx].beginy;
					Form1.cobfaceArr[idx].zlen = Form1.cobfaceArr[idx].endz - Form1.cobfaceArr[idx].beginz;
					// BtnWrite_Click calls FaceToBox afterwards, and FaceToBox rewrites all eight
					// corners from the bounds. intersectBox therefore never reads the corner
					// values set here.
					this.cobfacetobox[idx].point1.x = Form1.cobfaceArr[idx].point1x;
					this.cobfacetobox[idx].point1.y = Form1.cobfaceArr[idx].point1y;
					this.cobfacetobox[idx].point1.z = Form1.cobfaceArr[idx].point1z;
					this.cobfacetobox[idx].point2.x = Form1.cobfaceArr[idx].point2z;
					this.cobfacetobox[idx].point2.y = Form1.cobfaceArr[idx].point1y;
					this.cobfacetobox[idx].point2.z = Form1.cobfaceArr[idx].point1z;
					this.cobfacetobox[idx].point3.x = Form1.cobfaceArr[idx].point1x;
					this.cobfacetobox[idx].point3.y = Form1.cobfaceArr[idx].point2y;
					this.cobfacetobox[idx].point3.z = Form1.cobfaceArr[idx].point1z;
					this.cobfacetobox[idx].point4.x = Form1.cobfaceArr[idx].point2x;
					this.cobfacetobox[idx].point4.y = Form1.cobfaceArr[idx].point2y;
					this.cobfacetobox[idx].point4.z = Form1.cobfaceArr[idx].point1z;
					this.cobfacetobox[idx].point5.x = Form1.cobfaceArr[idx].point1x;
					this.cobfacetobox[idx].point5.y = Form1.cobfaceArr[idx].point1y;
					this.cobfacetobox[idx].point5.z = Form1.cobfaceArr[idx].point2z;
					this.cobfacetobox[idx].point6.x = Form1.cobfaceArr[idx].point2x;
					this.cobfacetobox[idx].point6.y = Form1.cobfaceArr[idx].point1y;
					this.cobfacetobox[idx].point6.z = Form1.cobfaceArr[idx].point2z;
					this.cobfacetobox[idx].point7.x = Form1.cobfaceArr[idx].point1x;
					this.cobfacetobox[idx].point7.y = Form1.cobfaceArr[idx].point2y;
					this.cobfacetobox[idx].point7.z = Form1.cobfaceArr[idx].point2z;
					this.cobfacetobox[idx].point8.x = Form1.cobfaceArr[idx].point2x;
					this.cobfacetobox[idx].point8.y = Form1.cobfaceArr[idx].point2y;
					this.cobfacetobox[idx].point8.z = Form1.cobfaceArr[idx].point2z;
					idx++;
				}
			}
		}

		/// <summary>
		/// Manual region selection: finds the first scene object whose name matches TB_SafeName
		/// without regard to case, then sets the region from that object's vertex extremes. It
		/// returns the object's index, or -1 after showing a message when no name matches.
		/// </summary>
		public int GetbaoweiheInfo()
		{
			Form1.baoweiheName = this.TB_SafeName.Text.ToUpper();
			float minX = float.MaxValue;
			float minY = float.MaxValue;
			float minZ = float.MaxValue;
			float maxX = float.MinValue;
			float maxY = float.MinValue;
			float maxZ = float.MinValue;
			for (int i = 0; i < Form1.SceneObjectsCount; i++)
			{
				bool found = string.Compare(Form1.SceneObjectsArr[i].name.ToUpper(), Form1.baoweiheName) == 0;
				if (found)
				{
					// intersectBox uses this index to locate the region object's own faces in the
					// flattened face array.
					Form1.baoweihe.Number = i;
					for (int j = 0; j < Form1.SceneObjectsArr[i].VerticesNum; j++)
					{
						minX = ((minX < Form1.SceneObjectsArr[i].VerticesArr[j].x) ? minX : Form1.SceneObjectsArr[i].VerticesArr[j].x);
						minY = ((minY < Form1.SceneObjectsArr[i].VerticesArr[j].y) ? minY : Form1.SceneObjectsArr[i].VerticesArr[j].y);
						minZ = ((minZ < Form1.SceneObjectsArr[i].VerticesArr[j].z) ? minZ : Form1.SceneObjectsArr[i].VerticesArr[j].z);
						maxX = ((maxX > Form1.SceneObjectsArr[i].VerticesArr[j].x) ? maxX : Form1.SceneObjectsArr[i].VerticesArr[j].x);
						maxY = ((maxY > Form1.SceneObjectsArr[i].VerticesArr[j].y) ? maxY : Form1.SceneObjectsArr[i].VerticesArr[j].y);
						maxZ = ((maxZ > Form1.SceneObjectsArr[i].VerticesArr[j].z) ? maxZ : Form1.SceneObjectsArr[i].VerticesArr[j].z);
					}
					Form1.baoweihe.beginx = minX;
					Form1.baoweihe.beginy = minY;
					Form1.baoweihe.beginz = minZ;
					Form1.baoweihe.endx = maxX;
					Form1.baoweihe.endy = maxY;
					Form1.baoweihe.endz = maxZ;
					Form1.baoweihe.xlen = maxX - minX;
					Form1.baoweihe.ylen = maxY - minY;
					Form1.baoweihe.zlen = maxZ - minZ;
					// The cell count is the truncated quotient plus one, so the grid always
					// reaches past the end of the region. For example, xlen 250 with a cell size
					// of 100 gives 3 cells, and xlen 300 gives 4.
					Form1.baoweihe.xnum = (int)(Form1.baoweihe.xlen / Form1.CobCutSize_X) + 1;
					Form1.baoweihe.ynum = (int)(Form1.baoweihe.ylen / Form1.CobCutSize_Y) + 1;
					Form1.baoweihe.znum = (int)(Form1.baoweihe.zlen / Form1.CobCutSize_Z) + 1;
					return i;
				}
			}
			// Reached only when no object name matched. The baoweihe fields keep whatever values
			// they held before.
			MessageBox.Show("包围盒名字错了");
			return -1;
		}

		/// <summary>
		/// Automatic region selection. It collects box-like objects that measure at least 100 on
		/// every side and whose size score is at least 10, then copies the highest-scoring one into
		/// baoweihe. It returns -1 when none qualifies.
		/// </summary>
		public int FindSafeVessel()
		{
			Form1.V vMin = default(Form1.V);
			Form1.V vMax = default(Form1.V);
			Form1.V vLen = default(Form1.V);
			int lastIndex = -1;
			Form1.SafeT safeT = default(Form1.SafeT);
			List<Form1.SafeT> candidates = new List<Form1.SafeT>();
			float px = 0f;
			float py = 0f;
			float pz = 0f;
			// These start values are replaced in full by the first box-shaped object. They matter
			// only in that safeT is otherwise uninitialised.
			safeT.index = -1;
			safeT.beginx = 50000f;
			safeT.beginy = 50000f;
			safeT.beginz = 50000f;
			safeT.endx = -50000f;
			safeT.endy = -50000f;
			safeT.endz = -50000f;
			safeT.xlen = 0f;
			safeT.ylen = 0f;
			safeT.zlen = 0f;
			vMin.x = 50000f;
			vMin.y = 50000f;
			vMin.z = 50000f;
			vMax.x = 0f;
			vMax.y = 0f;
			vMax.z = 0f;
			int counter = 0;
			for (int i = 0; i < Form1.SceneObjectsCount; i++)
			{
				// Treats a mesh as box-shaped when it has 12 triangles and one of the listed
				// vertex counts. The last clause ensures that VerticesArr[0] exists for the
				// seeding below.
				bool isBoxShape = (Form1.SceneObjectsArr[i].VerticesNum == 28 || Form1.SceneObjectsArr[i].VerticesNum == 21 || Form1.SceneObjectsArr[i].VerticesNum == 10 || Form1.SceneObjectsArr[i].VerticesNum == 26 || Form1.SceneObjectsArr[i].VerticesNum == 24 || Form1.SceneObjectsArr[i].VerticesNum == 8) && Form1.SceneObjectsArr[i].FacesNum == 12 && Form1.SceneObjectsArr[i].VerticesNum >= 1;
				if (isBoxShape)
				{
					vMin.x = Form1.SceneObjectsArr[i].VerticesArr[0].x;
					vMin.y = Form1.SceneObjectsArr[i].VerticesArr[0].y;
					vMin.z = Form1.SceneObjectsArr[i].VerticesArr[0].z;
					vMax.x = Form1.SceneObjectsArr[i].VerticesArr[0].x;
					vMax.y = Form1.SceneObjectsArr[i].VerticesArr[0].y;
					vMax.z = Form1.SceneObjectsArr[i].VerticesArr[0].z;
					for (int j = 0; j < Form1.SceneObjectsArr[i].VerticesNum; j++)
					{
						px = Form1.SceneObjectsArr[i].VerticesArr[j].x;
						py = Form1.SceneObjectsArr[i].VerticesArr[j].y;
						pz = Form1.SceneObjectsArr[i].VerticesArr[j].z;
						vMin.x = ((px < vMin.x) ? px : vMin.x);
						vMin.y = ((py < vMin.y) ? py : vMin.y);
						vMin.z = ((pz < vMin.z) ? pz : vMin.z);
						vMax.x = ((px > vMax.x) ? px : vMax.x);
						vMax.y = ((py > vMax.y) ? py : vMax.y);
						vMax.z = ((pz > vMax.z) ? pz : vMax.z);
					}
					safeT.beginx = vMin.x;
					safeT.beginy = vMin.y;
					safeT.beginz = vMin.z;
					safeT.endx = vMax.x;
					safeT.endy = vMax.y;
					safeT.endz = vMax.z;
					safeT.xlen = (vLen.x = vMax.x - vMin.x);
					safeT.ylen = (vLen.y = vMax.y - vMin.y);
					safeT.zlen = (vLen.z = vMax.z - vMin.z);
					safeT.index = i;
					// counter numbers only the box-shaped objects, in scene order. lastIndex keeps
					// the number of the last one examined.
					safeT.curindex = counter++;
					lastIndex = safeT.curindex;
					safeT.name = Form1.SceneObjectsArr[i].name;
					// Objects thinner than 100 on any axis never become candidates.
					bool bigEnough = safeT.xlen >= 100f && safeT.ylen >= 100f && safeT.zlen >= 100f;
					if (bigEnough)
					{
						// The score is the sum of the squared side lengths measured in hundreds. A
						// 300×200×100 box scores 9+4+1 = 14 and is kept. A 100×100×100 box scores
						// 3 and is dropped.
						safeT.PowData = (float)Math.Pow(safeT.xlen / 100f, 2.0) + (float)Math.Pow(safeT.ylen / 100f, 2.0) + (float)Math.Pow(safeT.zlen / 100f, 2.0);
						bool largeEnough = safeT.PowData >= 10f;
						if (largeEnough)
						{
							candidates.Add(safeT);
						}
					}
				}
			}
			float maxPow = 0f;
			int best = -1;
			// maxPow starts at 0 and every candidate scores at least 10, so the first candidate
			// always takes the lead. The strict comparison keeps the earlier candidate when two
			// scores tie.
			for (int k = 0; k < candidates.Count; k++)
			{
				bool larger = candidates[k].PowData > maxPow;
				if (larger)
				{
					maxPow = candidates[k].PowData;
					best = k;
				}
			}
			bool notFound = best < 0;
			int ret;
			if (notFound)
			{
				ret = -1;
			}
			else
			{
				// Only this automatic path sets baoweihe.name. The cell counts follow the same
				// truncate-plus-one rule as GetbaoweiheInfo.
				Form1.baoweihe.name = candidates[best].name;
				Form1.baoweihe.Number = candidates[best].index;
				Form1.baoweihe.beginx = candidates[best].beginx;
				Form1.baoweihe.beginy = candidates[best].beginy;
				Form1.baoweihe.beginz = candidates[best].beginz;
				Form1.baoweihe.endx = candidates[best].endx;
				Form1.baoweihe.endy = candidates[best].endy;
				Form1.baoweihe.endz = candidates[best].endz;
				Form1.baoweihe.xlen = candidates[best].xlen;
				Form1.baoweihe.ylen = candidates[best].ylen;
				Form1.baoweihe.zlen = candidates[best].zlen;
				Form1.baoweihe.xnum = (int)(Form1.baoweihe.xlen / Form1.CobCutSize_X) + 1;
				Form1.baoweihe.ynum = (int)(Form1.baoweihe.ylen / Form1.CobCutSize_Y) + 1;
				Form1.baoweihe.znum = (int)(Form1.baoweihe.zlen / Form1.CobCutSize_Z) + 1;
				// Returns the box-object counter value rather than the chosen scene index. That
				// value is non-negative whenever a candidate exists, and BtnWrite_Click only tests
				// its sign.
				ret = lastIndex;
			}
			return ret;
		}

		/// <summary>
		/// Writes a readable text dump of the same header and cell lists that writeCOBByte
		/// produces. Face numbers here stay 1-based and are printed in hexadecimal, so a count of
		/// 26 appears as "1A".
		/// </summary>
		public void writeCOBTxt(string outpath)
		{
			TextWriter textWriter = new StreamWriter(outpath);
			textWriter.Write("1.文件头: COL V1.0 <byte*10>");
			textWriter.WriteLine();
			// Only the z count and the product reach the text in a form other than plain decimal:
			// znum goes through the hex format.
			textWriter.Write("2.包围盒XYZ分割数目和乘积<int*4>:" + Form1.baoweihe.xnum.ToString() + " " + Form1.baoweihe.ynum.ToString() + " " + Form1.baoweihe.znum.ToString("X") + " " + (Form1.baoweihe.xnum * Form1.baoweihe.ynum * Form1.baoweihe.znum).ToString());
			textWriter.WriteLine();
			textWriter.Write("3.填充值CobCutSize<float*3>:");
			textWriter.WriteLine(Form1.CobCutSize_X.ToString() + " " + Form1.CobCutSize_Y.ToString() + " " + Form1.CobCutSize_Z.ToString());
			textWriter.WriteLine(Form1.baoweihe.beginx.ToString() + " " + Form1.baoweihe.beginy.ToString() + " " + Form1.baoweihe.beginz.ToString());
			textWriter.WriteLine(Form1.baoweihe.endx.ToString() + " " + Form1.baoweihe.endy.ToString() + " " + Form1.baoweihe.endz.ToString());
			int written = 0;
			for (int i = 0; i < Form1.baoweihe.znum; i++)
			{
				for (int j = 0; j < Form1.baoweihe.ynum; j++)
				{
					for (int k = 0; k < Form1.baoweihe.xnum; k++)
					{
						// Each line begins with the cell's z.y.x indices and its face count,
						// followed by the face numbers.
						textWriter.Write(i.ToString() + "." + j.ToString() + "." + k.ToString() + "->" + Form1.boxcob[i, j, k].NumberArr.Count.ToString("X") + " ");
						for (int l = 0; l < Form1.boxcob[i, j, k].NumberArr.Count; l++)
						{
							textWriter.Write(Form1.boxcob[i, j, k].NumberArr[l].ToString("X") + " ");
						}
						textWriter.WriteLine();
						written++;
					}
				}
			}
			textWriter.Flush();
			textWriter.Close();
		}

		/// <summary>
		/// Writes the binary COB file. The layout is a 10-byte header, four ints (x, y and z cell
		/// counts and their product), nine floats (cell size, region start, region end), then for
		/// every cell in z, y, x order an int count followed by that many 0-based face indices.
		/// Returns true after closing the file.
		/// </summary>
		public bool writeCOBByte(string outpath)
		{
			// The StreamWriter creates or overwrites the file. Only its underlying stream is used,
			// so the raw bytes go straight to disk.
			BinaryWriter binaryWriter = new BinaryWriter(new StreamWriter(outpath).BaseStream);
			bool isNull = binaryWriter == null;
			bool result;
			if (isNull)
			{
				result = false;
			}
			else
			{
				string header = "COL V1.0";
				binaryWriter.Write(Encoding.ASCII.GetBytes(header));
				// BinaryWriter encodes a char with its UTF-8 default, so each '\0' is one byte.
				// Together with the 8 ASCII bytes this gives a 10-byte header.
				binaryWriter.Write('\0');
				binaryWriter.Write('\0');
				// BitConverter uses the machine's byte order, which is little-endian on x86 and
				// x64.
				binaryWriter.Write(BitConverter.GetBytes(Form1.baoweihe.xnum));
				binaryWriter.Write(BitConverter.GetBytes(Form1.baoweihe.ynum));
				binaryWriter.Write(BitConverter.GetBytes(Form1.baoweihe.znum));
				binaryWriter.Write(BitConverter.GetBytes(Form1.baoweihe.xnum * Form1.baoweihe.ynum * Form1.baoweihe.znum));
				binaryWriter.Write(BitConverter.GetBytes(Form1.CobCutSize_X));
				binaryWriter.Write(BitConverter.GetBytes(Form1.CobCutSize_Y));
				binaryWriter.Write(BitConverter.GetBytes(Form1.CobCutSize_Z));
				binaryWriter.Write(BitConverter.GetBytes(Form1.baoweihe.beginx));
				binaryWriter.Write(BitConverter.GetBytes(Form1.baoweihe.beginy));
				binaryWriter.Write(BitConverter.GetBytes(Form1.baoweihe.beginz));
				binaryWriter.Write(BitConverter.GetBytes(Form1.baoweihe.endx));
				binaryWriter.Write(BitConverter.GetBytes(Form1.baoweihe.endy));
				binaryWriter.Write(BitConverter.GetBytes(Form1.baoweihe.endz));
				// x varies fastest, then y, then z. A reader must walk the cells in the same order
				// to match counts to cells.
				for (int i = 0; i < Form1.baoweihe.znum; i++)
				{
					for (int j = 0; j < Form1.baoweihe.ynum; j++)
					{
						for (int k = 0; k < Form1.baoweihe.xnum; k++)
						{
							binaryWriter.Write(BitConverter.GetBytes(Form1.boxcob[i, j, k].NumberArr.Count));
							for (int l = 0; l < Form1.boxcob[i, j, k].NumberArr.Count; l++)
							{
								// Converts the 1-based face number stored in the cell into a
								// 0-based index into the flattened face list.
								binaryWriter.Write(BitConverter.GetBytes(Form1.boxcob[i, j, k].NumberArr[l] - 1));
							}
						}
					}
				}
				binaryWriter.Flush();
				binaryWriter.Close();
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Allocates the cell grid indexed [z, y, x] with two spare slots per axis. It gives lists
		/// and bounds to indices 0 through num on each axis, one more than the writers read. Cells
		/// at index num+1 keep default values with a null list.
		/// </summary>
		public void initboxcob()
		{
			Form1.boxcob = new Form1.BoxCob[Form1.baoweihe.znum + 2, Form1.baoweihe.ynum + 2, Form1.baoweihe.xnum + 2];
			for (int i = 0; i < Form1.baoweihe.znum + 1; i++)
			{
				for (int j = 0; j < Form1.baoweihe.ynum + 1; j++)
				{
					for (int k = 0; k < Form1.baoweihe.xnum + 1; k++)
					{
						Form1.boxcob[i, j, k].NumberArr = new List<int>();
						Form1.boxcob[i, j, k].AllNumber = 0;
						// Cell bounds step from the region start. With beginx -50 and a cell size
						// of 100, cell k = 2 spans 150 to 250.
						Form1.boxcob[i, j, k].beginx = Form1.baoweihe.beginx + Form1.CobCutSize_X * k;
						Form1.boxcob[i, j, k].beginy = Form1.baoweihe.beginy + Form1.CobCutSize_Y * j;
						Form1.boxcob[i, j, k].beginz = Form1.baoweihe.beginz + Form1.CobCutSize_Z * i;
						Form1.boxcob[i, j, k].endx = Form1.boxcob[i, j, k].beginx + Form1.CobCutSize_X;
						Form1.boxcob[i, j, k].endy = Form1.boxcob[i, j, k].beginy + Form1.CobCutSize_Y;
						Form1.boxcob[i, j, k].endz = Form1.boxcob[i, j, k].beginz + Form1.CobCutSize_Z;
						Form1.boxcob[i, j, k].xlen = Form1.CobCutSize_X;
						Form1.boxcob[i, j, k].ylen = Form1.CobCutSize_Y;
						Form1.boxcob[i, j, k].zlen = Form1.CobCutSize_Z;
					}
				}
			}
		}

		/// <summary>
		/// Recomputes each face's bounds and stores them as the eight corners of its axis-aligned
		/// box. point1 is the minimum corner, point8 is the maximum corner, and point2, point3 and
		/// point5 step along +x, +y and +z. It relies on the arrays that GetcobFaceData allocated
		/// and leaves isreal unchanged.
		/// </summary>
		public void FaceToBox()
		{
			int idx = 0;
			for (int i = 0; i < Form1.SceneObjectsCount; i++)
			{
				for (int j = 0; j < Form1.SceneObjectsArr[i].FacesNum; j++)
				{
					Form1.cobfaceArr[idx].Number = idx + 1;
					Form1.cobfaceArr[idx].point1x = Form1.SceneObjectsArr[i].VerticesArr[Form1.SceneObjectsArr[i].FacesArr[j].v1].x;
					Form1.cobfaceArr[idx].point1y = Form1.SceneObjectsArr[i].VerticesArr[Form1.SceneObjectsArr[i].FacesArr[j].v1].y;
					Form1.cobfaceArr[idx].point1z = Form1.SceneObjectsArr[i].VerticesArr[Form1.SceneObjectsArr[i].FacesArr[j].v1].z;
					Form1.cobfaceArr[idx].point2x = Form1.SceneObjectsArr[i].VerticesArr[Form1.SceneObjectsArr[i].FacesArr[j].v2].x;
					Form1.cobfaceArr[idx].point2y = Form1.SceneObjectsArr[i].VerticesArr[Form1.SceneObjectsArr[i].FacesArr[j].v2].y;
					Form1.cobfaceArr[idx].point2z = Form1.SceneObjectsArr[i].VerticesArr[Form1.SceneObjectsArr[i].FacesArr[j].v2].z;
					Form1.cobfaceArr[idx].point3x = Form1.SceneObjectsArr[i].VerticesArr[Form1.SceneObjectsArr[i].FacesArr[j].v3].x;
					Form1.cobfaceArr[idx].point3y = Form1.SceneObjectsArr[i].VerticesArr[Form1.SceneObjectsArr[i].FacesArr[j].v3].y;
					Form1.cobfaceArr[idx].point3z = Form1.SceneObjectsArr[i].VerticesArr[Form1.SceneObjectsArr[i].FacesArr[j].v3].z;
					float bound = ((Form1.cobfaceArr[idx].point1x >= Form1.cobfaceArr[idx].point2x) ? Form1.cobfaceArr[idx].point2x : Form1.cobfaceArr[idx].point1x);
					Form1.cobfaceArr[idx].beginx = ((bound > Form1.cobfaceArr[idx].point3x) ? Form1.cobfaceArr[idx].point3x : bound);
					bound = ((Form1.cobfaceArr[idx].point1y >= Form1.cobfaceArr[idx].point2y) ? Form1.cobfaceArr[idx].point2y : Form1.cobfaceArr[idx].point1y);
					Form1.cobfaceArr[idx].beginy = ((bound > Form1.cobfaceArr[idx].point3y) ? Form1.cobfaceArr[idx].point3y : bound);
					bound = ((Form1.cobfaceArr[idx].point1z >= Form1.cobfaceArr[idx].point2z) ? Form1.cobfaceArr[idx].point2z : Form1.cobfaceArr[idx].point1z);
					Form1.cobfaceArr[idx].beginz = ((bound > Form1.cobfaceArr[idx].point3z) ? Form1.cobfaceArr[idx].point3z : bound);
					bound = ((Form1.cobfaceArr[idx].point1x <= Form1.cobfaceArr[idx].point2x) ? Form1.cobfaceArr[idx].point2x : Form1.cobfaceArr[idx].point1x);
					Form1.cobfaceArr[idx].endx = ((bound < Form1.cobfaceArr[idx].point3x) ? Form1.cobfaceArr[idx].point3x : bound);
					bound = ((Form1.cobfaceArr[idx].point1y <= Form1.cobfaceArr[idx].point2y) ? Form1.cobfaceArr[idx].point2y : Form1.cobfaceArr[idx].point1y);
					Form1.cobfaceArr[idx].endy = ((bound < Form1.cobfaceArr[idx].point3y) ? Form1.cobfaceArr[idx].point3y : bound);
					bound = ((Form1.cobfaceArr[idx].point1z <= Form1.cobfaceArr[idx].point2z) ? Form1.cobfaceArr[idx].point2z : Form1.cobfaceArr[idx].point1z);
					Form1.cobfaceArr[idx].endz = ((bound < Form1.cobfaceArr[idx].point3z) ? Form1.cobfaceArr[idx].point3z : bound);
					Form1.cobfaceArr[idx].xlen = Form1.cobfaceArr[idx].endx - Form1.cobfaceArr[idx].beginx;
					Form1.cobfaceArr[idx].ylen = Form1.cobfaceArr[idx].endy - Form1.cobfaceArr[idx].beginy;
					Form1.cobfaceArr[idx].zlen = Form1.cobfaceArr[idx].endz - Form1.cobfaceArr[idx].beginz;
					this.cobfacetobox[idx].point1.x = Form1.cobfaceArr[idx].beginx;
					this.cobfacetobox[idx].point1.y = Form1.cobfaceArr[idx].beginy;
					this.cobfacetobox[idx].point1.z = Form1.cobfaceArr[idx].beginz;
					this.cobfacetobox[idx].point2.x = Form1.cobfaceArr[idx].endx;
					this.cobfacetobox[idx].point2.y = Form1.cobfaceArr[idx].beginy;
					this.cobfacetobox[idx].point2.z = Form1.cobfaceArr[idx].beginz;
					this.cobfacetobox[idx].point3.x = Form1.cobfaceArr[idx].beginx;
					this.cobfacetobox[idx].point3.y = Form1.cobfaceArr[idx].endy;
					this.cobfacetobox[idx].point3.z = Form1.cobfaceArr[idx].beginz;
					this.cobfacetobox[idx].point4.x = Form1.cobfaceArr[idx].endx;
					this.cobfacetobox[idx].point4.y = Form1.cobfaceArr[idx].endy;
					this.cobfacetobox[idx].point4.z = Form1.cobfaceArr[idx].beginz;
					this.cobfacetobox[idx].point5.x = Form1.cobfaceArr[idx].beginx;
					this.cobfacetobox[idx].point5.y = Form1.cobfaceArr[idx].beginy;
					this.cobfacetobox[idx].point5.z = Form1.cobfaceArr[idx].endz;
					this.cobfacetobox[idx].point6.x = Form1.cobfaceArr[idx].endx;
					this.cobfacetobox[idx].point6.y = Form1.cobfaceArr[idx].beginy;
					this.cobfacetobox[idx].point6.z = Form1.cobfaceArr[idx].endz;
					this.cobfacetobox[idx].point7.x = Form1.cobfaceArr[idx].beginx;
					this.cobfacetobox[idx].point7.y = Form1.cobfaceArr[idx].endy;
					this.cobfacetobox[idx].point7.z = Form1.cobfaceArr[idx].endz;
					this.cobfacetobox[idx].point8.x = Form1.cobfaceArr[idx].endx;
					this.cobfacetobox[idx].point8.y = Form1.cobfaceArr[idx].endy;
					this.cobfacetobox[idx].point8.z = Form1.cobfaceArr[idx].endz;
					idx++;
				}
			}
		}

		/// <summary>
		/// Assigns each ticked face to every grid cell its bounding box covers, using only corners
		/// point1 and point8. A face whose minimum corner lies exactly on a cell plane is also
		/// added to the cell just before that plane. This is needed because the truncated division
		/// puts a coordinate on a plane into the later cell only.
		/// </summary>
		public void intersectBox()
		{
			// Faces are flattened in object order, so the face counts of the earlier objects add
			// up to the position of the region object's first face.
			int boxFace = 0;
			for (int i = 0; i < Form1.baoweihe.Number; i++)
			{
				boxFace += Form1.SceneObjectsArr[i].FacesNum;
			}
			for (int i = boxFace; i < boxFace + Form1.SceneObjectsArr[Form1.baoweihe.Number].FacesNum; i++)
			{
				// Clears the region object's own faces so that its walls are never listed in any
				// cell.
				Form1.cobfaceArr[i].isreal = false;
			}
			for (int i = 0; i < Form1.FacesCount; i++)
			{
				// Considers only faces whose maximum corner lies beyond the region start on all
				// three axes. Faces that merely touch the start corner are handled in the else
				// branch.
				bool overlaps = this.cobfacetobox[i].point8.x > Form1.baoweihe.beginx && this.cobfacetobox[i].point8.y > Form1.baoweihe.beginy && this.cobfacetobox[i].point8.z > Form1.baoweihe.beginz;
				if (overlaps)
				{
					// Start cells come from the minimum corner and are clamped to 0 when the face
					// begins before the region. With a region start of 0 and a cell size of 100, a
					// face starting at x = 250 gives startX = 2.
					int startX = (this.cobfacetobox[i].point1.x < Form1.baoweihe.beginx) ? 0 : ((int)((this.cobfacetobox[i].point1.x - Form1.baoweihe.beginx) / Form1.CobCutSize_X));
					int startY = (this.cobfacetobox[i].point1.y < Form1.baoweihe.beginy) ? 0 : ((int)((this.cobfacetobox[i].point1.y - Form1.baoweihe.beginy) / Form1.CobCutSize_Y));
					int startZ = (this.cobfacetobox[i].point1.z < Form1.baoweihe.beginz) ? 0 : ((int)((this.cobfacetobox[i].point1.z - Form1.baoweihe.beginz) / Form1.CobCutSize_Z));
					// Stop cells use whichever is smaller, the face's maximum corner or the region
					// end, so a face that sticks out never indexes past the region's last cell.
					int stopX = (Form1.baoweihe.endx < this.cobfacetobox[i].point8.x) ? ((int)((Form1.baoweihe.endx - Form1.baoweihe.beginx) / Form1.CobCutSize_X)) : ((int)((this.cobfacetobox[i].point8.x - Form1.baoweihe.beginx) / Form1.CobCutSize_X));
					int stopY = (Form1.baoweihe.endy < this.cobfacetobox[i].point8.y) ? ((int)((Form1.baoweihe.endy - Form1.baoweihe.beginy) / Form1.CobCutSize_Y)) : ((int)((this.cobfacetobox[i].point8.y - Form1.baoweihe.beginy) / Form1.CobCutSize_Y));
					int stopZ = (Form1.baoweihe.endz < this.cobfacetobox[i].point8.z) ? ((int)((Form1.baoweihe.endz - Form1.baoweihe.beginz) / Form1.CobCutSize_Z)) : ((int)((this.cobfacetobox[i].point8.z - Form1.baoweihe.beginz) / Form1.CobCutSize_Z));
					// Faces that start past the region end on any axis are not assigned anywhere.
					bool outside = this.cobfacetobox[i].point1.x > Form1.baoweihe.endx || this.cobfacetobox[i].point1.y > Form1.baoweihe.endy || this.cobfacetobox[i].point1.z > Form1.baoweihe.endz;
					if (!outside)
					{
						// Checks whether any bound falls exactly on a grid plane, using exact
						// float remainders. Only the cases that involve the minimum corner add
						// neighbouring cells below.
						bool onGrid = (this.cobfacetobox[i].point1.x - Form1.baoweihe.beginx) % Form1.CobCutSize_X == 0f || (this.cobfacetobox[i].point1.y - Form1.baoweihe.beginy) % Form1.CobCutSize_Y == 0f || (this.cobfacetobox[i].point1.z - Form1.baoweihe.beginz) % Form1.CobCutSize_Z == 0f || (this.cobfacetobox[i].point8.x - Form1.baoweihe.beginx) % Form1.CobCutSize_X == 0f || (this.cobfacetobox[i].point8.y - Form1.baoweihe.beginy) % Form1.CobCutSize_Y == 0f || (this.cobfacetobox[i].point8.z - Form1.baoweihe.beginz) % Form1.CobCutSize_Z == 0f;
						if (onGrid)
						{
							// Only the minimum x lies on a plane. With a start of 0, a cell size
							// of 100 and a face from x = 200 to 250, cells at x index 2 get the
							// face, and the column at index 1 gets it as well.
							bool onPlaneX = (this.cobfacetobox[i].point1.x - Form1.baoweihe.beginx) % Form1.CobCutSize_X == 0f && (this.cobfacetobox[i].point1.y - Form1.baoweihe.beginy) % Form1.CobCutSize_Y != 0f && (this.cobfacetobox[i].point1.z - Form1.baoweihe.beginz) % Form1.CobCutSize_Z != 0f;
							if (onPlaneX)
							{
								for (int z = startZ; z <= stopZ; z++)
								{
									for (int y = startY; y <= stopY; y++)
									{
										for (int x = startX; x <= stopX; x++)
										{
											bool isreal = Form1.cobfaceArr[i].isreal;
											if (isreal)
											{
												Form1.boxcob[z, y, x].NumberArr.Add(Form1.cobfaceArr[i].Number);
											}
										}
									}
								}
								bool hasPrevX = startX - 1 >= 0;
								if (hasPrevX)
								{
									for (int z = startZ; z <= stopZ; z++)
									{
										for (int y = startY; y <= stopY; y++)
										{
											bool isreal = Form1.cobfaceArr[i].isreal;
											if (isreal)
											{
												Form1.boxcob[z, y, startX - 1].NumberArr.Add(Form1.cobfaceArr[i].Number);
											}
										}
									}
								}
							}
							// The same rule as the x case, applied when only the minimum y lies on
							// a plane: the row before startY also gets the face.
							bool onPlaneY = (this.cobfacetobox[i].point1.x - Form1.baoweihe.beginx) % Form1.CobCutSize_X != 0f && (this.cobfacetobox[i].point1.y - Form1.baoweihe.beginy) % Form1.CobCutSize_Y == 0f && (this.cobfacetobox[i].point1.z - Form1.baoweihe.beginz) % Form1.CobCutSize_Z != 0f;
							if (onPlaneY)
							{
								for (int z = startZ; z <= stopZ; z++)
								{
									for (int y = startY; y <= stopY; y++)
									{
										for (int x = startX; x <= stopX; x++)
										{
											bool isreal = Form1.cobfaceArr[i].isreal;
											if (isreal)
											{
												Form1.boxcob[z, y, x].NumberArr.Add(Form1.cobfaceArr[i].Number);
											}
										}
									}
								}
								bool hasPrevY = startY - 1 >= 0;
								if (hasPrevY)
								{
									for (int z = startZ; z <= stopZ; z++)
									{
										for (int x = startX; x <= stopX; x++)
										{
											bool isreal = Form1.cobfaceArr[i].isreal;
											if (isreal)
											{
												Form1.boxcob[z, startY - 1, x].NumberArr.Add(Form1.cobfaceArr[i].Number);
											}
										}
									}
								}
							}
							// When only the minimum z lies on a plane, the layer before startZ
							// also gets the face.
							bool onPlaneZ = (this.cobfacetobox[i].point1.x - Form1.baoweihe.beginx) % Form1.CobCutSize_X != 0f && (this.cobfacetobox[i].point1.y - Form1.baoweihe.beginy) % Form1.CobCutSize_Y != 0f && (this.cobfacetobox[i].point1.z - Form1.baoweihe.beginz) % Form1.CobCutSize_Z == 0f;
							if (onPlaneZ)
							{
								for (int z = startZ; z <= stopZ; z++)
								{
									for (int y = startY; y <= stopY; y++)
									{
										for (int x = startX; x <= stopX; x++)
										{
											bool isreal = Form1.cobfaceArr[i].isreal;
											if (isreal)
											{
												Form1.boxcob[z, y, x].NumberArr.Add(Form1.cobfaceArr[i].Number);
											}
										}
									}
								}
								bool hasPrevZ = startZ - 1 >= 0;
								if (hasPrevZ)
								{
									for (int y = startY; y <= stopY; y++)
									{
										for (int x = startX; x <= stopX; x++)
										{
											bool isreal = Form1.cobfaceArr[i].isreal;
											if (isreal)
											{
												Form1.boxcob[startZ - 1, y, x].NumberArr.Add(Form1.cobfaceArr[i].Number);
											}
										}
									}
								}
							}
							// When x and y lie on planes but z does not, the face touches four
							// columns of cells. The previous x column, the previous y row and the
							// diagonal column all get it as well.
							bool onEdgeXY = (this.cobfacetobox[i].point1.x - Form1.baoweihe.beginx) % Form1.CobCutSize_X == 0f && (this.cobfacetobox[i].point1.y - Form1.baoweihe.beginy) % Form1.CobCutSize_Y == 0f && (this.cobfacetobox[i].point1.z - Form1.baoweihe.beginz) % Form1.CobCutSize_Z != 0f;
							if (onEdgeXY)
							{
								for (int z = startZ; z <= stopZ; z++)
								{
									for (int y = startY; y <= stopY; y++)
									{
										for (int x = startX; x <= stopX; x++)
										{
											bool isreal = Form1.cobfaceArr[i].isreal;
											if (isreal)
											{
												Form1.boxcob[z, y, x].NumberArr.Add(Form1.cobfaceArr[i].Number);
											}
										}
									}
								}
								bool hasPrevX = startX - 1 >= 0;
								if (hasPrevX)
								{
									for (int z = startZ; z <= stopZ; z++)
									{
										for (int y = startY; y <= stopY; y++)
										{
											bool isreal = Form1.cobfaceArr[i].isreal;
											if (isreal)
											{
												Form1.boxcob[z, y, startX - 1].NumberArr.Add(Form1.cobfaceArr[i].Number);
											}
										}
									}
								}
								bool hasPrevY = startY - 1 >= 0;
								if (hasPrevY)
								{
									for (int z = startZ; z <= stopZ; z++)
									{
										for (int x = startX; x <= stopX; x++)
										{
											bool isreal = Form1.cobfaceArr[i].isreal;
											if (isreal)
											{
												Form1.boxcob[z, startY - 1, x].NumberArr.Add(Form1.cobfaceArr[i].Number);
											}
										}
									}
								}
								// This diagonal column is the one cell line that neither of the
								// two single-axis additions above reaches.
								bool hasPrevXY = startY - 1 >= 0 && startX - 1 >= 0;
								if (hasPrevXY)
								{
									for (int z = startZ; z <= stopZ; z++)
									{
										bool isreal = Form1.cobfaceArr[i].isreal;
										if (isreal)
										{
											Form1.boxcob[z, startY - 1, startX - 1].NumberArr.Add(Form1.cobfaceArr[i].Number);
										}
									}
								}
							}
							// Covers the remaining combinations: x with z, y with z, all three
							// axes, or only the maximum corner on a plane. The start moves back
							// one cell on each aligned axis of the minimum corner, then the whole
							// range is filled. When only the maximum corner is aligned, nothing
							// moves and this is the plain fill.
							bool onOtherLines = !onPlaneX && !onPlaneY && !onPlaneZ && !onEdgeXY;
							if (onOtherLines)
							{
								int fromX = ((this.cobfacetobox[i].point1.x - Form1.baoweihe.beginx) % Form1.CobCutSize_X == 0f && startX - 1 >= 0) ? (startX - 1) : startX;
								int fromY = ((this.cobfacetobox[i].point1.y - Form1.baoweihe.beginy) % Form1.CobCutSize_Y == 0f && startY - 1 >= 0) ? (startY - 1) : startY;
								int fromZ = ((this.cobfacetobox[i].point1.z - Form1.baoweihe.beginz) % Form1.CobCutSize_Z == 0f && startZ - 1 >= 0) ? (startZ - 1) : startZ;
								for (int z = fromZ; z <= stopZ; z++)
								{
									for (int y = fromY; y <= stopY; y++)
									{
										for (int x = fromX; x <= stopX; x++)
										{
											bool isreal = Form1.cobfaceArr[i].isreal;
											if (isreal)
											{
												Form1.boxcob[z, y, x].NumberArr.Add(Form1.cobfaceArr[i].Number);
											}
										}
									}
								}
							}
						}
						else
						{
							// No bound lies on a plane, so the covered cell range alone receives
							// the face.
							for (int z = startZ; z <= stopZ; z++)
							{
								for (int y = startY; y <= stopY; y++)
								{
									for (int x = startX; x <= stopX; x++)
									{
										bool isreal = Form1.cobfaceArr[i].isreal;
										if (isreal)
										{
											Form1.boxcob[z, y, x].NumberArr.Add(Form1.cobfaceArr[i].Number);
										}
									}
								}
							}
						}
					}
				}
				else
				{
					// A face that lies entirely before the region and ends exactly at its start
					// corner touches only the first cell.
					bool touchesCorner = this.cobfacetobox[i].point8.x == Form1.baoweihe.beginx && this.cobfacetobox[i].point8.y == Form1.baoweihe.beginy && this.cobfacetobox[i].point8.z == Form1.baoweihe.beginz && Form1.cobfaceArr[i].isreal;
					if (touchesCorner)
					{
						Form1.boxcob[0, 0, 0].NumberArr.Add(Form1.cobfaceArr[i].Number);
					}
				}
			}
		}

		/// <summary>
		/// Assigns faces to cells from the bounds in cobfaceArr, clamping indices into 0 through
		/// num. On a plane it adds the face to the previous cell instead of extending the range.
		/// Each cell's list gets a face number at most once in a row, because the code checks it
		/// against the list's last entry.
		/// </summary>
		public void FaceToSafe()
		{
			for (int i = 0; i < Form1.FacesCount; i++)
			{
				// Skips faces that end before the region on any axis.
				bool before = Form1.cobfaceArr[i].endx < Form1.baoweihe.beginx || Form1.cobfaceArr[i].endy < Form1.baoweihe.beginy || Form1.cobfaceArr[i].endz < Form1.baoweihe.beginz;
				if (!before)
				{
					float offBeginX = Form1.cobfaceArr[i].beginx - Form1.baoweihe.beginx;
					float offBeginY = Form1.cobfaceArr[i].beginy - Form1.baoweihe.beginy;
					float offBeginZ = Form1.cobfaceArr[i].beginz - Form1.baoweihe.beginz;
					float offEndX = Form1.cobfaceArr[i].endx - Form1.baoweihe.beginx;
					float offEndY = Form1.cobfaceArr[i].endy - Form1.baoweihe.beginy;
					float offEndZ = Form1.cobfaceArr[i].endz - Form1.baoweihe.beginz;
					int cellBeginX = (int)(offBeginX / Form1.CobCutSize_X);
					int cellBeginY = (int)(offBeginY / Form1.CobCutSize_Y);
					int cellBeginZ = (int)(offBeginZ / Form1.CobCutSize_Z);
					int cellEndX = (int)(offEndX / Form1.CobCutSize_X);
					int cellEndY = (int)(offEndY / Form1.CobCutSize_Y);
					int cellEndZ = (int)(offEndZ / Form1.CobCutSize_Z);
					// Negative cell indices mean the face starts before the region, so they are
					// clamped to the first cell.
					if (cellBeginX < 0)
					{
						cellBeginX = 0;
					}
					if (cellBeginY < 0)
					{
						cellBeginY = 0;
					}
					if (cellBeginZ < 0)
					{
						cellBeginZ = 0;
					}
					if (cellEndX < 0)
					{
						cellEndX = 0;
					}
					if (cellEndY < 0)
					{
						cellEndY = 0;
					}
					if (cellEndZ < 0)
					{
						cellEndZ = 0;
					}
					// The bounds stop at num inclusive, which initboxcob still initialises.
					for (int j = cellBeginZ; j < cellEndZ + 1 && j <= Form1.baoweihe.znum; j++)
					{
						for (int k = cellBeginY; k < cellEndY + 1 && k <= Form1.baoweihe.ynum; k++)
						{
							for (int l = cellBeginX; l < cellEndX + 1 && l <= Form1.baoweihe.xnum; l++)
							{
								bool isreal = Form1.cobfaceArr[i].isreal;
								if (isreal)
								{
									// When the face starts on an x plane, the previous x cell also
									// gets the face. At x index 0 the clamp points back at the
									// same cell.
									bool onPlaneX = offBeginX % Form1.CobCutSize_X == 0f;
									if (onPlaneX)
									{
										int prevX = l - 1;
										prevX = ((prevX < 0) ? 0 : prevX);
										// Faces are appended one at a time, so a repeat can only
										// be the list's last entry. When it is, continue also
										// skips the remaining additions for the current cell.
										bool alreadyAdded = Form1.boxcob[j, k, prevX].NumberArr.Count >= 1 && Form1.boxcob[j, k, prevX].NumberArr[Form1.boxcob[j, k, prevX].NumberArr.Count - 1] == Form1.cobfaceArr[i].Number;
										if (alreadyAdded)
										{
											continue;
										}
										Form1.boxcob[j, k, prevX].NumberArr.Add(Form1.cobfaceArr[i].Number);
									}
									bool onPlaneY = offBeginY % Form1.CobCutSize_Y == 0f;
									if (onPlaneY)
									{
										int prevY = k - 1;
										prevY = ((prevY < 0) ? 0 : prevY);
										bool alreadyAdded = Form1.boxcob[j, prevY, l].NumberArr.Count >= 1 && Form1.boxcob[j, prevY, l].NumberArr[Form1.boxcob[j, prevY, l].NumberArr.Count - 1] == Form1.cobfaceArr[i].Number;
										if (alreadyAdded)
										{
											continue;
										}
										Form1.boxcob[j, prevY, l].NumberArr.Add(Form1.cobfaceArr[i].Number);
									}
									bool onPlaneZ = offBeginZ % Form1.CobCutSize_Z == 0f;
									if (onPlaneZ)
									{
										int prevZ = j - 1;
										prevZ = ((prevZ < 0) ? 0 : prevZ);
										bool alreadyAdded = Form1.boxcob[prevZ, k, l].NumberArr.Count >= 1 && Form1.boxcob[prevZ, k, l].NumberArr[Form1.boxcob[prevZ, k, l].NumberArr.Count - 1] == Form1.cobfaceArr[i].Number;
										if (alreadyAdded)
										{
											continue;
										}
										Form1.boxcob[prevZ, k, l].NumberArr.Add(Form1.cobfaceArr[i].Number);
									}
									// Clamps the loop indices into 0 through num before indexing
									// the current cell. Because the loop variables themselves are
									// clamped, this also affects the loop's next step.
									l = ((l < 0) ? 0 : l);
									k = ((k < 0) ? 0 : k);
									j = ((j < 0) ? 0 : j);
									l = ((l > Form1.baoweihe.xnum) ? Form1.baoweihe.xnum : l);
									k = ((k > Form1.baoweihe.ynum) ? Form1.baoweihe.ynum : k);
									j = ((j > Form1.baoweihe.znum) ? Form1.baoweihe.znum : j);
									// Adds the face to the current cell unless that cell's last
									// entry already holds it.
									bool notLast = Form1.boxcob[j, k, l].NumberArr.Count < 1 || Form1.boxcob[j, k, l].NumberArr[Form1.boxcob[j, k, l].NumberArr.Count - 1] != Form1.cobfaceArr[i].Number;
									if (notLast)
									{
										Form1.boxcob[j, k, l].NumberArr.Add(Form1.cobfaceArr[i].Number);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Ticks every object whose trimmed name starts with the typed text, without regard to
		/// case. It only ticks and never unticks. Empty text matches nothing because of the length
		/// clause.
		/// </summary>
		private void TBindex1_TextChanged(object sender, EventArgs e)
		{
			string text = this.TBindex1.Text.Trim().ToUpper();
			int length = text.Length;
			for (int i = 0; i < Form1.SceneObjectsCount; i++)
			{
				// The length test uses the untrimmed name, while the substring is taken from the
				// trimmed name.
				bool matches = Form1.SceneObjectsArr[i].name.Length >= length && string.Compare(Form1.SceneObjectsArr[i].name.Trim().Substring(0, length).ToUpper(), text) == 0 && length >= 1;
				if (matches)
				{
					this.CLB.SetItemChecked(i, true);
				}
			}
		}

		/// <summary>
		/// Ticks every item. InitializeComponent wires BtnAll to BtnAll_Click_1, which does the
		/// same thing.
		/// </summary>
		private void BtnAll_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < this.CLB.Items.Count; i++)
			{
				this.CLB.SetItemChecked(i, true);
			}
		}

		/// <summary>
		/// Swaps checked and unchecked items. Indeterminate items are left as they are.
		/// </summary>
		private void BtnInvert_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < this.CLB.Items.Count; i++)
			{
				CheckState itemCheckState = this.CLB.GetItemCheckState(i);
				bool isUnchecked = itemCheckState == CheckState.Unchecked;
				if (isUnchecked)
				{
					this.CLB.SetItemChecked(i, true);
				}
				else
				{
					bool isChecked = itemCheckState == CheckState.Checked;
					if (isChecked)
					{
						this.CLB.SetItemChecked(i, false);
					}
				}
			}
		}

		/// <summary>
		/// Runs the whole COB build for the loaded model and writes it beside the GMB file,
		/// reporting the outcome in label1.
		/// </summary>
		private void BtnWrite_Click(object sender, EventArgs e)
		{
			this.label1.Text = "";
			// An empty selection is treated as the whole scene: every item is ticked before the
			// face data is built.
			bool noneChecked = this.CLB.CheckedItems.Count == 0;
			if (noneChecked)
			{
				for (int i = 0; i < this.CLB.Items.Count; i++)
				{
					this.CLB.SetItemChecked(i, true);
				}
			}
			// This call must come first, because it allocates the face arrays and records the
			// ticks that intersectBox later filters on.
			this.GetcobFaceData();
			// When CB_SafeBox is checked, the region comes from the typed object name. Otherwise
			// FindSafeVessel picks it by size.
			bool manualBox = this.CB_SafeBox.Checked;
			if (manualBox)
			{
				bool notFound = -1 == this.GetbaoweiheInfo();
				if (notFound)
				{
					this.label1.Text = "包围盒不存在，请检查包围盒名称!";
					return;
				}
			}
			else
			{
				bool notFound = this.FindSafeVessel() < 0;
				if (notFound)
				{
					this.label1.Text = "包围盒不存在，无法生成cob!";
					return;
				}
			}
			// initboxcob needs the region's cell counts, FaceToBox needs the arrays from
			// GetcobFaceData, and intersectBox needs both, so this order is required.
			this.initboxcob();
			this.FaceToBox();
			this.intersectBox();
			// Replaces the last three characters of the input name, so "scene.GMB" becomes
			// "scene.cob".
			this.fileNameCOB = this.fileNameGMB.Substring(0, this.fileNameGMB.Length - 3) + "cob";
			bool exists = File.Exists(this.fileNameCOB);
			if (exists)
			{
				// An existing output file is deleted, then the code waits 700 ms before the new
				// file is created.
				File.Delete(this.fileNameCOB);
				Thread.Sleep(700);
			}
			// writeCOBByte reads the static region and grid built by the steps above.
			bool failed = !this.writeCOBByte(this.fileNameCOB);
			if (failed)
			{
				MessageBox.Show("写cob失败!!", "提示");
			}
			else
			{
				this.label1.Text = this.fileNameCOB + "生成成功!";
			}
		}

		private void TBindex2_TextChanged(object sender, EventArgs e)
		{
			string text = this.TBindex2.Text.Trim().ToUpper();
			int length = text.Length;
			for (int i = 0; i < Form1.SceneObjectsCount; i++)
			{
				bool matches = Form1.SceneObjectsArr[i].name.Length >= length && string.Compare(Form1.SceneObjectsArr[i].name.Trim().Substring(0, length).ToUpper(), text) == 0 && length >= 1;
				if (matches)
				{
					this.CLB.SetItemChecked(i, true);
				}
			}
		}

		/// <summary>
		/// The tick handler is empty. The timer is set to 200 ms in InitializeComponent.
		/// </summary>
		private void timer1_Tick(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Selecting entry 3 raises CB_SelMatch_SelectedIndexChanged, which sets the cell size to
		/// 100 on every axis in place of the 101.6 field default.
		/// </summary>
		private void Form1_Load(object sender, EventArgs e)
		{
			this.CB_SelMatch.SelectedIndex = 3;
		}

		/// <summary>
		/// Ticks the objects whose names begin with one of the prefixes in CobRealPrevList, as
		/// recorded during loading, and reports how many were found.
		/// </summary>
		private void BtnAuto_Click(object sender, EventArgs e)
		{
			bool noneFound = Form1.CobRealList.Count == 0;
			if (noneFound)
			{
				this.label1.Text = "未识别到实体前缀模型名,请确认模型名前缀存在!  作者:烛火OP";
			}
			else
			{
				this.label1.Text = "自动识别:  需要实体模型" + Form1.CobRealList.Count.ToString() + "个";
			}
			int index = -1;
			if (0 < this.CLB.Items.Count)
			{
				for (int j = 0; j < Form1.CobRealList.Count; j++)
				{
					// The indices come from the same load that filled CLB, so each one refers to
					// an existing list item.
					index = Form1.CobRealList[j];
					bool inRange = index < this.CLB.Items.Count;
					if (inRange)
					{
						this.CLB.SetItemChecked(index, true);
					}
					else
					{
						this.CLB.SetItemChecked(index, false);
					}
				}
			}
		}

		/// <summary>
		/// Wired to BtnAll. Ticks every item in the list.
		/// </summary>
		private void BtnAll_Click_1(object sender, EventArgs e)
		{
			for (int i = 0; i < this.CLB.Items.Count; i++)
			{
				this.CLB.SetItemChecked(i, true);
			}
		}

		/// <summary>
		/// Shows a fixed information box.
		/// </summary>
		private void BTNMine_Click(object sender, EventArgs e)
		{
			MessageBox.Show("\r\n欢迎热衷于地图制作玩家,联系笔者\r\n烛火QQ:123456789\r\n感谢:\r\n甲某,乙某,丙某2022年1月20日01:52:40\r\n更新功能: 自动识别实体模型", "COB生成器 1.08");
		}

		/// <summary>
		/// Maps the detail choice to a cube cell size: index 0 gives 30 and index 5 gives 1000.
		/// Larger cells mean fewer cells, each holding more faces. Any other index leaves the sizes
		/// unchanged.
		/// </summary>
		private void CB_SelMatch_SelectedIndexChanged(object sender, EventArgs e)
		{
			switch (this.CB_SelMatch.SelectedIndex)
			{
			case 0:
				Form1.CobCutSize_X = 30f;
				Form1.CobCutSize_Y = 30f;
				Form1.CobCutSize_Z = 30f;
				break;
			case 1:
				Form1.CobCutSize_X = 50f;
				Form1.CobCutSize_Y = 50f;
				Form1.CobCutSize_Z = 50f;
				break;
			case 2:
				Form1.CobCutSize_X = 80f;
				Form1.CobCutSize_Y = 80f;
				Form1.CobCutSize_Z = 80f;
				break;
			case 3:
				Form1.CobCutSize_X = 100f;
				Form1.CobCutSize_Y = 100f;
				Form1.CobCutSize_Z = 100f;
				break;
			case 4:
				Form1.CobCutSize_X = 300f;
				Form1.CobCutSize_Y = 300f;
				Form1.CobCutSize_Z = 300f;
				break;
			case 5:
				Form1.CobCutSize_X = 1000f;
				Form1.CobCutSize_Y = 1000f;
				Form1.CobCutSize_Z = 1000f;
				break;
			}
		}

		/// <summary>
		/// Checking the box enables the name field and fills in a default name. GetbaoweiheInfo
		/// upper-cases both sides, so the case of the name does not matter. Unchecking clears the
		/// field.
		/// </summary>
		private void CB_SafeBox_CheckedChanged(object sender, EventArgs e)
		{
			bool isChecked = this.CB_SafeBox.Checked;
			if (isChecked)
			{
				this.TB_SafeName.Enabled = true;
				this.TB_SafeName.Text = "Candle";
			}
			else
			{
				this.TB_SafeName.Enabled = false;
				this.TB_SafeName.Text = "";
			}
		}

		/// <summary>
		/// Checked: the combo box is disabled and the three size boxes take over, starting from
		/// 100. Unchecked: the size becomes 101.6 again, and the combo's current selection is not
		/// reapplied.
		/// </summary>
		private void CB_Match_CheckedChanged(object sender, EventArgs e)
		{
			bool isChecked = this.CB_Match.Checked;
			if (isChecked)
			{
				this.CB_SelMatch.Enabled = false;
				this.TB_posX.Enabled = true;
				this.TB_posY.Enabled = true;
				this.TB_posZ.Enabled = true;
				Form1.CobCutSize_X = 100f;
				Form1.CobCutSize_Y = 100f;
				Form1.CobCutSize_Z = 100f;
			}
			else
			{
				this.CB_SelMatch.Enabled = true;
				this.TB_posX.Enabled = false;
				this.TB_posY.Enabled = false;
				this.TB_posZ.Enabled = false;
				Form1.CobCutSize_X = 101.6f;
				Form1.CobCutSize_Y = 101.6f;
				Form1.CobCutSize_Z = 101.6f;
			}
		}

		/// <summary>
		/// Shared by all three size boxes. It blocks every key except digits and backspace, then
		/// copies the three boxes into the cell sizes. Because only digits get through, float.Parse
		/// never sees a sign or a decimal separator.
		/// </summary>
		private void TB_posX_KeyPress(object sender, KeyPressEventArgs e)
		{
			bool invalidKey = (e.KeyChar < '0' || e.KeyChar > '9') && e.KeyChar != '\b';
			if (invalidKey)
			{
				e.Handled = true;
			}
			// During KeyPress the text does not yet include the new key. Each size therefore
			// updates only when the KeyUp handler reruns this code.
			bool allFilled = this.TB_posX.Text != "" && this.TB_posY.Text != "" && this.TB_posZ.Text != "";
			if (allFilled)
			{
				Form1.CobCutSize_X = float.Parse(this.TB_posX.Text);
				Form1.CobCutSize_Y = float.Parse(this.TB_posY.Text);
				Form1.CobCutSize_Z = float.Parse(this.TB_posZ.Text);
			}
			// Sizes must be between 1 and 9999; MaxLength 4 already limits the upper end. Entering
			// "0" resets all three sizes to 101 and writes 101 back into the boxes.
			bool outOfRange = Form1.CobCutSize_X < 1f || Form1.CobCutSize_Y < 1f || Form1.CobCutSize_Z < 1f || Form1.CobCutSize_X > 9999f || Form1.CobCutSize_Y > 9999f || Form1.CobCutSize_Z > 9999f;
			if (outOfRange)
			{
				Form1.CobCutSize_X = 101f;
				Form1.CobCutSize_Y = 101f;
				Form1.CobCutSize_Z = 101f;
				this.TB_posX.Text = Form1.CobCutSize_X.ToString();
				this.TB_posY.Text = Form1.CobCutSize_Y.ToString();
				this.TB_posZ.Text = Form1.CobCutSize_Z.ToString();
			}
		}

		/// <summary>
		/// Reruns the KeyPress logic with a backspace, which always passes the key filter, after
		/// the box text has been updated.
		/// </summary>
		private void TB_posX_KeyUp(object sender, KeyEventArgs e)
		{
			this.TB_posX_KeyPress(sender, new KeyPressEventArgs('\b'));
		}

		/// <summary>
		/// Shows the naming help. CobRealPrevList also recognises a fifth prefix, "cob_", which
		/// this message does not list.
		/// </summary>
		private void Btn_Help_Click(object sender, EventArgs e)
		{
			MessageBox.Show("\r\n在3DMAX2012里,把需要实体的模型，按照下面的前缀命名\r\n例: real_desk  real_stone  solid_floor \r\n前缀: real ens solid entity", "模型实体说明");
		}

		/// <summary>
		/// Disposes the designer component container, then the form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds and places the controls and wires their events. BtnWrite, BtnAll, BtnInvert and
		/// BtnAuto start disabled until a model loads. The three size boxes share one KeyPress
		/// handler and one KeyUp handler.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(Form1));
			this.BtnLoad = new Button();
			this.groupBox1 = new GroupBox();
			this.CB_Match = new CheckBox();
			this.TB_posZ = new TextBox();
			this.TB_posY = new TextBox();
			this.TB_posX = new TextBox();
			this.CB_SafeBox = new CheckBox();
			this.TB_SafeName = new TextBox();
			this.CB_SelMatch = new ComboBox();
			this.label7 = new Label();
			this.BtnWrite = new Button();
			this.groupBox2 = new GroupBox();
			this.BtnAll = new Button();
			this.BtnInvert = new Button();
			this.CLB = new CheckedListBox();
			this.label4 = new Label();
			this.TBindex2 = new TextBox();
			this.label3 = new Label();
			this.TBindex1 = new TextBox();
			this.groupBox3 = new GroupBox();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.label1 = new Label();
			this.BtnAuto = new Button();
			this.groupBox4 = new GroupBox();
			this.BTNMine = new Button();
			this.Btn_Help = new Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			this.BtnLoad.Font = new Font("隶书", 17.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.BtnLoad.ForeColor = Color.FromArgb(0, 64, 0);
			this.BtnLoad.Location = new Point(9, 22);
			this.BtnLoad.Name = "BtnLoad";
			this.BtnLoad.Size = new Size(171, 42);
			this.BtnLoad.TabIndex = 0;
			this.BtnLoad.Text = "载入GMB";
			this.BtnLoad.UseVisualStyleBackColor = true;
			this.BtnLoad.Click += new EventHandler(this.BtnLoad_Click);
			this.groupBox1.Controls.Add(this.CB_Match);
			this.groupBox1.Controls.Add(this.TB_posZ);
			this.groupBox1.Controls.Add(this.TB_posY);
			this.groupBox1.Controls.Add(this.TB_posX);
			this.groupBox1.Controls.Add(this.CB_SafeBox);
			this.groupBox1.Controls.Add(this.TB_SafeName);
			this.groupBox1.Controls.Add(this.CB_SelMatch);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.BtnWrite);
			this.groupBox1.Controls.Add(this.BtnLoad);
			this.groupBox1.Font = new Font("隶书", 12f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.groupBox1.Location = new Point(213, 23);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(191, 216);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "操作文件";
			this.CB_Match.AutoSize = true;
			this.CB_Match.Font = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.CB_Match.Location = new Point(11, 109);
			this.CB_Match.Name = "CB_Match";
			this.CB_Match.Size = new Size(48, 16);
			this.CB_Match.TabIndex = 14;
			this.CB_Match.Text = "契值";
			this.CB_Match.UseVisualStyleBackColor = true;
			this.CB_Match.CheckedChanged += new EventHandler(this.CB_Match_CheckedChanged);
			this.TB_posZ.Font = new Font("隶书", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.TB_posZ.Location = new Point(143, 105);
			this.TB_posZ.MaxLength = 4;
			this.TB_posZ.Name = "TB_posZ";
			this.TB_posZ.Size = new Size(36, 22);
			this.TB_posZ.TabIndex = 13;
			this.TB_posZ.Text = "100";
			this.TB_posZ.TextAlign = HorizontalAlignment.Center;
			this.TB_posZ.KeyPress += new KeyPressEventHandler(this.TB_posX_KeyPress);
			this.TB_posZ.KeyUp += new KeyEventHandler(this.TB_posX_KeyUp);
			this.TB_posY.Font = new Font("隶书", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.TB_posY.Location = new Point(103, 105);
			this.TB_posY.MaxLength = 4;
			this.TB_posY.Name = "TB_posY";
			this.TB_posY.Size = new Size(36, 22);
			this.TB_posY.TabIndex = 12;
			this.TB_posY.Text = "100";
			this.TB_posY.TextAlign = HorizontalAlignment.Center;
			this.TB_posY.KeyPress += new KeyPressEventHandler(this.TB_posX_KeyPress);
			this.TB_posY.KeyUp += new KeyEventHandler(this.TB_posX_KeyUp);
			this.TB_posX.Font = new Font("隶书", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.TB_posX.Location = new Point(63, 105);
			this.TB_posX.MaxLength = 4;
			this.TB_posX.Name = "TB_posX";
			this.TB_posX.Size = new Size(36, 22);
			this.TB_posX.TabIndex = 11;
			this.TB_posX.Text = "100";
			this.TB_posX.TextAlign = HorizontalAlignment.Center;
			this.TB_posX.KeyPress += new KeyPressEventHandler(this.TB_posX_KeyPress);
			this.TB_posX.KeyUp += new KeyEventHandler(this.TB_posX_KeyUp);
			this.CB_SafeBox.AutoSize = true;
			this.CB_SafeBox.Font = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.CB_SafeBox.Location = new Point(10, 143);
			this.CB_SafeBox.Name = "CB_SafeBox";
			this.CB_SafeBox.Size = new Size(84, 16);
			this.CB_SafeBox.TabIndex = 9;
			this.CB_SafeBox.Text = "手动包围盒";
			this.CB_SafeBox.UseVisualStyleBackColor = true;
			this.CB_SafeBox.CheckedChanged += new EventHandler(this.CB_SafeBox_CheckedChanged);
			this.TB_SafeName.BackColor = Color.FromArgb(255, 224, 192);
			this.TB_SafeName.Font = new Font("隶书", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.TB_SafeName.Location = new Point(98, 140);
			this.TB_SafeName.Name = "TB_SafeName";
			this.TB_SafeName.Size = new Size(83, 21);
			this.TB_SafeName.TabIndex = 8;
			this.TB_SafeName.TextAlign = HorizontalAlignment.Center;
			this.CB_SelMatch.BackColor = Color.FromArgb(192, 255, 192);
			this.CB_SelMatch.DropDownStyle = ComboBoxStyle.DropDownList;
			this.CB_SelMatch.Font = new Font("宋体", 12f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.CB_SelMatch.FormattingEnabled = true;
			this.CB_SelMatch.Items.AddRange(new object[]
			{
				" 一级",
				" 二级",
				" 三级",
				" 默认",
				" 五级",
				" 六级"
			});
			this.CB_SelMatch.Location = new Point(97, 73);
			this.CB_SelMatch.Name = "CB_SelMatch";
			this.CB_SelMatch.Size = new Size(83, 24);
			this.CB_SelMatch.TabIndex = 7;
			this.CB_SelMatch.SelectedIndexChanged += new EventHandler(this.CB_SelMatch_SelectedIndexChanged);
			this.label7.AutoSize = true;
			this.label7.Font = new Font("隶书", 12.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.label7.ForeColor = Color.FromArgb(0, 192, 0);
			this.label7.Location = new Point(10, 75);
			this.label7.Name = "label7";
			this.label7.Size = new Size(71, 17);
			this.label7.TabIndex = 6;
			this.label7.Text = "契合度:";
			this.BtnWrite.Enabled = false;
			this.BtnWrite.Font = new Font("隶书", 17.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.BtnWrite.ForeColor = Color.FromArgb(0, 64, 0);
			this.BtnWrite.Location = new Point(9, 168);
			this.BtnWrite.Name = "BtnWrite";
			this.BtnWrite.Size = new Size(171, 42);
			this.BtnWrite.TabIndex = 5;
			this.BtnWrite.Text = "生成COB";
			this.BtnWrite.UseVisualStyleBackColor = true;
			this.BtnWrite.Click += new EventHandler(this.BtnWrite_Click);
			this.groupBox2.Controls.Add(this.BtnAll);
			this.groupBox2.Controls.Add(this.BtnInvert);
			this.groupBox2.Controls.Add(this.CLB);
			this.groupBox2.Font = new Font("隶书", 12f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.groupBox2.Location = new Point(12, 23);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new Size(195, 411);
			this.groupBox2.TabIndex = 2;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "场景模列表";
			this.BtnAll.Enabled = false;
			this.BtnAll.Font = new Font("隶书", 15f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.BtnAll.ForeColor = Color.Black;
			this.BtnAll.Location = new Point(101, 23);
			this.BtnAll.Name = "BtnAll";
			this.BtnAll.Size = new Size(86, 36);
			this.BtnAll.TabIndex = 8;
			this.BtnAll.Text = "全 选";
			this.BtnAll.UseVisualStyleBackColor = true;
			this.BtnAll.Click += new EventHandler(this.BtnAll_Click_1);
			this.BtnInvert.Enabled = false;
			this.BtnInvert.Font = new Font("隶书", 15f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.BtnInvert.ForeColor = Color.Black;
			this.BtnInvert.Location = new Point(9, 23);
			this.BtnInvert.Name = "BtnInvert";
			this.BtnInvert.Size = new Size(86, 36);
			this.BtnInvert.TabIndex = 7;
			this.BtnInvert.Text = "反 选";
			this.BtnInvert.UseVisualStyleBackColor = true;
			this.BtnInvert.Click += new EventHandler(this.BtnInvert_Click);
			this.CLB.BackColor = Color.FromArgb(192, 255, 192);
			this.CLB.Font = new Font("隶书", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.CLB.ForeColor = Color.Red;
			this.CLB.FormattingEnabled = true;
			this.CLB.Location = new Point(10, 72);
			this.CLB.Name = "CLB";
			this.CLB.Size = new Size(177, 327);
			this.CLB.TabIndex = 0;
			this.label4.AutoSize = true;
			this.label4.Font = new Font("隶书", 11.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.label4.ForeColor = Color.FromArgb(0, 0, 192);
			this.label4.Location = new Point(14, 54);
			this.label4.Name = "label4";
			this.label4.Size = new Size(63, 15);
			this.label4.TabIndex = 4;
			this.label4.Text = "索引名:";
			this.TBindex2.Location = new Point(79, 50);
			this.TBindex2.Name = "TBindex2";
			this.TBindex2.Size = new Size(101, 26);
			this.TBindex2.TabIndex = 3;
			this.TBindex2.TextAlign = HorizontalAlignment.Center;
			this.TBindex2.TextChanged += new EventHandler(this.TBindex2_TextChanged);
			this.label3.AutoSize = true;
			this.label3.Font = new Font("隶书", 11.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.label3.ForeColor = Color.FromArgb(0, 0, 192);
			this.label3.Location = new Point(14, 26);
			this.label3.Name = "label3";
			this.label3.Size = new Size(63, 15);
			this.label3.TabIndex = 2;
			this.label3.Text = "索引名:";
			this.TBindex1.Location = new Point(79, 23);
			this.TBindex1.Name = "TBindex1";
			this.TBindex1.Size = new Size(101, 26);
			this.TBindex1.TabIndex = 1;
			this.TBindex1.TextAlign = HorizontalAlignment.Center;
			this.TBindex1.TextChanged += new EventHandler(this.TBindex1_TextChanged);
			this.groupBox3.Controls.Add(this.label3);
			this.groupBox3.Controls.Add(this.TBindex1);
			this.groupBox3.Controls.Add(this.TBindex2);
			this.groupBox3.Controls.Add(this.label4);
			this.groupBox3.Font = new Font("隶书", 12f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.groupBox3.Location = new Point(211, 245);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new Size(192, 83);
			this.groupBox3.TabIndex = 7;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "实体化索引";
			this.timer1.Interval = 200;
			this.timer1.Tick += new EventHandler(this.timer1_Tick);
			this.label1.AutoSize = true;
			this.label1.Location = new Point(9, 7);
			this.label1.Name = "label1";
			this.label1.Size = new Size(399, 13);
			this.label1.TabIndex = 8;
			this.label1.Text = "--------------------------------------------------------";
			this.BtnAuto.Enabled = false;
			this.BtnAuto.Font = new Font("隶书", 15f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.BtnAuto.ForeColor = Color.Black;
			this.BtnAuto.Location = new Point(10, 25);
			this.BtnAuto.Name = "BtnAuto";
			this.BtnAuto.Size = new Size(126, 30);
			this.BtnAuto.TabIndex = 9;
			this.BtnAuto.Text = "自动识别";
			this.BtnAuto.UseVisualStyleBackColor = true;
			this.BtnAuto.Click += new EventHandler(this.BtnAuto_Click);
			this.groupBox4.Controls.Add(this.Btn_Help);
			this.groupBox4.Controls.Add(this.BTNMine);
			this.groupBox4.Controls.Add(this.BtnAuto);
			this.groupBox4.Font = new Font("隶书", 12f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.groupBox4.Location = new Point(212, 335);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new Size(191, 99);
			this.groupBox4.TabIndex = 9;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "模型名识别";
			this.BTNMine.Font = new Font("隶书", 15f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.BTNMine.ForeColor = Color.Black;
			this.BTNMine.Location = new Point(10, 61);
			this.BTNMine.Name = "BTNMine";
			this.BTNMine.Size = new Size(172, 30);
			this.BTNMine.TabIndex = 12;
			this.BTNMine.Text = "功能说明";
			this.BTNMine.UseVisualStyleBackColor = true;
			this.BTNMine.Click += new EventHandler(this.BTNMine_Click);
			this.Btn_Help.Font = new Font("隶书", 15f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.Btn_Help.ForeColor = Color.Black;
			this.Btn_Help.ImageAlign = ContentAlignment.MiddleRight;
			this.Btn_Help.Location = new Point(137, 25);
			this.Btn_Help.Name = "Btn_Help";
			this.Btn_Help.Size = new Size(44, 30);
			this.Btn_Help.TabIndex = 13;
			this.Btn_Help.Tag = "";
			this.Btn_Help.Text = "？";
			this.Btn_Help.UseVisualStyleBackColor = true;
			this.Btn_Help.Click += new EventHandler(this.Btn_Help_Click);
			this.AutoScaleDimensions = new SizeF(7f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(415, 439);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Font = new Font("隶书", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)134);
			this.Icon = (Icon)resources.GetObject("$this.Icon");
			this.Name = "Form1";
			this.Text = "COB生成器『 普通版 v1.08 』      QQ: 123456789";
			this.Load += new EventHandler(this.Form1_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Cell edge length along each axis, used by every region and grid calculation. Form1_Load
		/// replaces the 101.6 default through the combo box.
		/// </summary>
		public static float CobCutSize_X = 101.6f;

		public static float CobCutSize_Y = 101.6f;

		public static float CobCutSize_Z = 101.6f;

		/// <summary>
		/// Texture names in file order, kept only so WriteGMC can echo them.
		/// </summary>
		public static List<string> TexturesNames = new List<string>();

		/// <summary>
		/// The region the grid is built over, with its cell counts. It is set by GetbaoweiheInfo or
		/// FindSafeVessel.
		/// </summary>
		private static Form1.Baoweihe baoweihe = default(Form1.Baoweihe);

		/// <summary>
		/// Shader records from the loaded file. Only WriteGMC reads them.
		/// </summary>
		private static Form1.ShaderContent[] ShadersArr;

		/// <summary>
		/// One entry per scene object in file order. The entry index matches the CLB item index.
		/// </summary>
		private static Form1.SenceObject[] SceneObjectsArr;

		/// <summary>
		/// All triangles of all objects, flattened in object order, with 1-based numbers and tick
		/// state.
		/// </summary>
		private static Form1.cobFace[] cobfaceArr;

		/// <summary>
		/// The cell grid indexed [z, y, x]. Each cell lists the face numbers assigned to it.
		/// </summary>
		private static Form1.BoxCob[,,] boxcob;

		/// <summary>
		/// The upper-cased region name last searched for by GetbaoweiheInfo.
		/// </summary>
		private static string baoweiheName = "";

		/// <summary>
		/// Indices of the scene objects whose names start with a prefix from CobRealPrevList. It is
		/// rebuilt on each load.
		/// </summary>
		private static List<int> CobRealList = new List<int>();

		/// <summary>
		/// Compared after upper-casing both sides. None of these prefixes starts with another, so
		/// an object is listed at most once.
		/// </summary>
		private static string[] CobRealPrevList = new string[]
		{
			"cob_",
			"real",
			"ens",
			"entity",
			"solid"
		};

		/// <summary>
		/// Axis-aligned corner boxes of the faces, parallel to cobfaceArr. It is instance state,
		/// unlike the face array.
		/// </summary>
		private Form1.cobFaceToBox[] cobfacetobox;

		/// <summary>
		/// Path of the last successfully loaded GMB file. The output path is derived from it.
		/// </summary>
		private string fileNameGMB;

		private string fileNameCOB;

		private IContainer components;

		private Button BtnLoad;

		private GroupBox groupBox1;

		private Button BtnWrite;

		private GroupBox groupBox2;

		private CheckedListBox CLB;

		private Label label3;

		private TextBox TBindex1;

		private Label label4;

		private TextBox TBindex2;

		private Button BtnInvert;

		private GroupBox groupBox3;

		private System.Windows.Forms.Timer timer1;

		private Label label1;

		private Button BtnAuto;

		private Button BtnAll;

		private GroupBox groupBox4;

		private Button BTNMine;

		private ComboBox CB_SelMatch;

		private CheckBox CB_SafeBox;

		private TextBox TB_SafeName;

		private TextBox TB_posY;

		private TextBox TB_posX;

		private Label label7;

		private TextBox TB_posZ;

		private CheckBox CB_Match;

		private Button Btn_Help;

		/// <summary>
		/// The skin engine configured in the constructor.
		/// </summary>
		private Sunisoft.IrisSkin.SkinEngine skin = new Sunisoft.IrisSkin.SkinEngine();

		/// <summary>
		/// The reader that fills the static model fields.
		/// </summary>
		private Form1.FromGMB openGMB = new Form1.FromGMB();

		/// <summary>
		/// Header counts from the GMB file. FacesCount sizes the face arrays. VerticesCount and
		/// DummeyObjectsCount are only echoed by WriteGMC.
		/// </summary>
		public static int TexturesCount;

		public static int ShaderCount;

		public static int SceneObjectsCount;

		public static int DummeyObjectsCount;

		public static int VerticesCount;

		public static int FacesCount;

		/// <summary>
		/// Parses a GMB binary model into Form1's static fields, and can write the same data back
		/// out as GMC text.
		/// </summary>
		public class FromGMB
		{
			/// <summary>
			/// Reads the header, the length-prefixed texture names, the shaders, four counts, then
			/// each object's name, vertices and faces. It returns false only on a wrong header. A
			/// short file throws EndOfStreamException, which BtnLoad_Click handles.
			/// </summary>
			public bool ReadGMBDate(string path)
			{
				BinaryReader binaryReader = new BinaryReader(new MemoryStream(File.ReadAllBytes(path)));
				// The magic is the 10 ASCII bytes of the expected tag, compared exactly.
				bool isGMB = Encoding.ASCII.GetString(binaryReader.ReadBytes("GMDL V1.00".Length)) == "GMDL V1.00";
				if (!isGMB)
				{
					return false;
				}
				// Shared lists are cleared only after the header check passes, so a non-GMB file
				// leaves the previous model's lists in place.
				Form1.CobRealList.Clear();
				Form1.TexturesNames.Clear();
				Form1.TexturesCount = binaryReader.ReadInt32();
				for (int i = 0; i < Form1.TexturesCount; i++)
				{
					// Every string in the file is an int byte count followed by that many ASCII
					// bytes.
					int count = binaryReader.ReadInt32();
					Form1.TexturesNames.Add(Encoding.ASCII.GetString(binaryReader.ReadBytes(count)));
				}
				Form1.ShaderCount = binaryReader.ReadInt32();
				Form1.ShadersArr = new Form1.ShaderContent[Form1.ShaderCount];
				for (int j = 0; j < Form1.ShaderCount; j++)
				{
					Form1.ShadersArr[j].TextureArg0 = binaryReader.ReadInt32();
					int count = binaryReader.ReadInt32();
					Form1.ShadersArr[j].TextureArg1 = Encoding.ASCII.GetString(binaryReader.ReadBytes(count));
					Form1.ShadersArr[j].TwoSideArg0 = binaryReader.ReadByte();
					count = binaryReader.ReadInt32();
					// The blend string must hold at least three space-separated parts. Fewer parts
					// make the indexing below throw.
					string[] blendParts = Encoding.ASCII.GetString(binaryReader.ReadBytes(count)).Split(' ');
					Form1.ShadersArr[j].BlendArg0 = blendParts[0];
					Form1.ShadersArr[j].BlendArg1 = blendParts[1];
					Form1.ShadersArr[j].BlendArg2 = blendParts[2];
					Form1.ShadersArr[j].OpaqueArg0 = binaryReader.ReadSingle();
				}
				Form1.SceneObjectsCount = binaryReader.ReadInt32();
				Form1.DummeyObjectsCount = binaryReader.ReadInt32();
				Form1.VerticesCount = binaryReader.ReadInt32();
				Form1.FacesCount = binaryReader.ReadInt32();
				// Object arrays are replaced, so a new load never mixes in objects from the
				// previous model.
				Form1.SceneObjectsArr = new Form1.SenceObject[Form1.SceneObjectsCount];
				for (int k = 0; k < Form1.SceneObjectsCount; k++)
				{
					int count = binaryReader.ReadInt32();
					string objName = Encoding.ASCII.GetString(binaryReader.ReadBytes(count));
					Form1.SceneObjectsArr[k].name = objName;
					for (int l = 0; l < Form1.CobRealPrevList.Length; l++)
					{
						string prefix = Form1.CobRealPrevList[l].ToUpper();
						// A placeholder that is overwritten before any comparison.
						string head = "★";
						int length = prefix.Length;
						bool longEnough = objName.Length >= length;
						if (longEnough)
						{
							head = objName.Substring(0, length).ToUpper();
							bool matches = string.Compare(prefix, head) == 0;
							if (matches)
							{
								Form1.CobRealList.Add(k);
							}
						}
					}
					// Each vertex record is 36 bytes: six floats, four bytes and two floats. Each
					// face record is 28 bytes: four ints and three floats.
					Form1.SceneObjectsArr[k].VerticesNum = binaryReader.ReadInt32();
					Form1.SceneObjectsArr[k].FacesNum = binaryReader.ReadInt32();
					Form1.SceneObjectsArr[k].VerticesArr = new Form1.Vertice[Form1.SceneObjectsArr[k].VerticesNum];
					Form1.SceneObjectsArr[k].FacesArr = new Form1.Face[Form1.SceneObjectsArr[k].FacesNum];
					for (int m = 0; m < Form1.SceneObjectsArr[k].VerticesNum; m++)
					{
						Form1.SceneObjectsArr[k].VerticesArr[m].x = binaryReader.ReadSingle();
						Form1.SceneObjectsArr[k].VerticesArr[m].y = binaryReader.ReadSingle();
						Form1.SceneObjectsArr[k].VerticesArr[m].z = binaryReader.ReadSingle();
						Form1.SceneObjectsArr[k].VerticesArr[m].nx = binaryReader.ReadSingle();
						Form1.SceneObjectsArr[k].VerticesArr[m].ny = binaryReader.ReadSingle();
						Form1.SceneObjectsArr[k].VerticesArr[m].nz = binaryReader.ReadSingle();
						Form1.SceneObjectsArr[k].VerticesArr[m].c1 = binaryReader.ReadByte();
						Form1.SceneObjectsArr[k].VerticesArr[m].c2 = binaryReader.ReadByte();
						Form1.SceneObjectsArr[k].VerticesArr[m].c3 = binaryReader.ReadByte();
						Form1.SceneObjectsArr[k].VerticesArr[m].c4 = binaryReader.ReadByte();
						Form1.SceneObjectsArr[k].VerticesArr[m].t1 = binaryReader.ReadSingle();
						Form1.SceneObjectsArr[k].VerticesArr[m].t2 = binaryReader.ReadSingle();
					}
					for (int n = 0; n < Form1.SceneObjectsArr[k].FacesNum; n++)
					{
						Form1.SceneObjectsArr[k].FacesArr[n].shaderIndex = binaryReader.ReadInt32();
						Form1.SceneObjectsArr[k].FacesArr[n].v1 = binaryReader.ReadInt32();
						Form1.SceneObjectsArr[k].FacesArr[n].v2 = binaryReader.ReadInt32();
						Form1.SceneObjectsArr[k].FacesArr[n].v3 = binaryReader.ReadInt32();
						Form1.SceneObjectsArr[k].FacesArr[n].fx = binaryReader.ReadSingle();
						Form1.SceneObjectsArr[k].FacesArr[n].fy = binaryReader.ReadSingle();
						Form1.SceneObjectsArr[k].FacesArr[n].fz = binaryReader.ReadSingle();
					}
				}
				binaryReader.Close();
				return true;
			}

			/// <summary>
			/// Writes the loaded model as a text file with sections for textures, shaders and
			/// objects. Floats use three decimals with the thread's culture separator.
			/// </summary>
			public void WriteGMC(string path)
			{
				TextWriter textWriter = new StreamWriter(path);
				textWriter.WriteLine("# GModel Geometry File V1.03");
				textWriter.WriteLine("Textures " + Form1.TexturesCount.ToString());
				textWriter.WriteLine("{");
				for (int i = 0; i < Form1.TexturesCount; i++)
				{
					textWriter.WriteLine("  " + Form1.TexturesNames[i]);
				}
				textWriter.WriteLine("}");
				textWriter.WriteLine("Shaders " + Form1.ShaderCount.ToString());
				for (int j = 0; j < Form1.ShaderCount; j++)
				{
					textWriter.WriteLine("shader " + j.ToString());
					textWriter.WriteLine("{");
					textWriter.WriteLine("  Texture " + Form1.ShadersArr[j].TextureArg0.ToString() + " " + Form1.ShadersArr[j].TextureArg1);
					textWriter.WriteLine("  TwoSide " + Form1.ShadersArr[j].TwoSideArg0.ToString());
					textWriter.WriteLine("  Blend " + Form1.ShadersArr[j].BlendArg0 + " " + Form1.ShadersArr[j].BlendArg1 + " " + Form1.ShadersArr[j].BlendArg2);
					textWriter.WriteLine("  Opaque " + string.Format("{0:F3}", Form1.ShadersArr[j].OpaqueArg0));
					textWriter.WriteLine("}");
				}
				textWriter.WriteLine("SceneObjects " + Form1.SceneObjectsCount.ToString() + " DummeyObjects " + Form1.DummeyObjectsCount.ToString());
				textWriter.WriteLine("Vertices " + Form1.VerticesCount.ToString() + " Faces " + Form1.FacesCount.ToString());
				// After a load, the array length equals SceneObjectsCount.
				for (int k = 0; k < Form1.SceneObjectsArr.Length; k++)
				{
					textWriter.WriteLine("Object " + Form1.SceneObjectsArr[k].name);
					textWriter.WriteLine("{");
					textWriter.WriteLine("  Vertices " + Form1.SceneObjectsArr[k].VerticesNum.ToString() + " Faces " + Form1.SceneObjectsArr[k].FacesNum.ToString());
					for (int l = 0; l < Form1.SceneObjectsArr[k].VerticesNum; l++)
					{
						textWriter.Write("  v  ");
						textWriter.Write(" " + string.Format("{0:F3}", Form1.SceneObjectsArr[k].VerticesArr[l].x));
						textWriter.Write(" " + string.Format("{0:F3}", Form1.SceneObjectsArr[k].VerticesArr[l].y));
						textWriter.Write(" " + string.Format("{0:F3}", Form1.SceneObjectsArr[k].VerticesArr[l].z));
						textWriter.Write("  n  ");
						textWriter.Write(" " + string.Format("{0:F3}", Form1.SceneObjectsArr[k].VerticesArr[l].nx));
						textWriter.Write(" " + string.Format("{0:F3}", Form1.SceneObjectsArr[k].VerticesArr[l].ny));
						textWriter.Write(" " + string.Format("{0:F3}", Form1.SceneObjectsArr[k].VerticesArr[l].nz));
						textWriter.Write("  c  ");
						textWriter.Write(" " + Form1.SceneObjectsArr[k].VerticesArr[l].c1.ToString());
						textWriter.Write(" " + Form1.SceneObjectsArr[k].VerticesArr[l].c2.ToString());
						textWriter.Write(" " + Form1.SceneObjectsArr[k].VerticesArr[l].c3.ToString());
						textWriter.Write(" " + Form1.SceneObjectsArr[k].VerticesArr[l].c4.ToString());
						textWriter.Write("  t  ");
						textWriter.Write(" " + string.Format("{0:F3}", Form1.SceneObjectsArr[k].VerticesArr[l].t1));
						textWriter.Write(" " + string.Format("{0:F3}", Form1.SceneObjectsArr[k].VerticesArr[l].t2));
						textWriter.Write("\r\n");
					}
					for (int m = 0; m < Form1.SceneObjectsArr[k].FacesNum; m++)
					{
						textWriter.Write("  f");
						textWriter.Write(" " + Form1.SceneObjectsArr[k].FacesArr[m].shaderIndex.ToString());
						textWriter.Write(" " + Form1.SceneObjectsArr[k].FacesArr[m].v1.ToString());
						textWriter.Write(" " + Form1.SceneObjectsArr[k].FacesArr[m].v2.ToString());
						textWriter.Write(" " + Form1.SceneObjectsArr[k].FacesArr[m].v3.ToString());
						textWriter.Write(" " + string.Format("{0:F3}", Form1.SceneObjectsArr[k].FacesArr[m].fx));
						textWriter.Write(" " + string.Format("{0:F3}", Form1.SceneObjectsArr[k].FacesArr[m].fy));
						textWriter.Write(" " + string.Format("{0:F3}", Form1.SceneObjectsArr[k].FacesArr[m].fz));
						textWriter.Write("\r\n");
					}
					textWriter.WriteLine("}");
				}
				textWriter.Flush();
				textWriter.Close();
			}
		}

		/// <summary>
		/// The region the grid covers. Number is the scene index of the region object. The begin
		/// and end fields are its minimum and maximum corners, and xnum, ynum and znum are the cell
		/// counts per axis.
		/// </summary>
		internal struct Baoweihe
		{
			public int Number;

			public string name;

			public float xlen;

			public float ylen;

			public float zlen;

			public int xnum;

			public int ynum;

			public int znum;

			public float beginx;

			public float beginy;

			public float beginz;

			public float endx;

			public float endy;

			public float endz;
		}

		/// <summary>
		/// One grid cell: its bounds and the list of 1-based face numbers assigned to it. AllNumber
		/// is set to 0 when the cell is initialised.
		/// </summary>
		internal struct BoxCob
		{
			public int AllNumber;

			public List<int> NumberArr;

			public float beginx;

			public float beginy;

			public float beginz;

			public float endx;

			public float endy;

			public float endz;

			public float xlen;

			public float ylen;

			public float zlen;
		}

		/// <summary>
		/// One triangle. v1 to v3 index the owning object's VerticesArr. fx to fz are three floats
		/// read after the indices.
		/// </summary>
		internal struct Face
		{
			public int shaderIndex;

			public int v1;

			public int v2;

			public int v3;

			public float fx;

			public float fy;

			public float fz;
		}

		/// <summary>
		/// A region candidate from FindSafeVessel. index is the scene index, curindex its position
		/// among box-shaped objects, and PowData its size score.
		/// </summary>
		internal struct SafeT
		{
			public int index;

			public int curindex;

			public string name;

			public float PowData;

			public float beginx;

			public float beginy;

			public float beginz;

			public float endx;

			public float endy;

			public float endz;

			public float xlen;

			public float ylen;

			public float zlen;
		}

		/// <summary>
		/// One scene object: its name plus its own vertex and face arrays.
		/// </summary>
		internal struct SenceObject
		{
			public string name;

			public int VerticesNum;

			public int FacesNum;

			public Form1.Vertice[] VerticesArr;

			public Form1.Face[] FacesArr;
		}

		/// <summary>
		/// Shader fields in read order. WriteGMC prints them as the Texture, TwoSide, Blend and
		/// Opaque lines.
		/// </summary>
		internal struct ShaderContent
		{
			public int TextureArg0;

			public string TextureArg1;

			public int TwoSideArg0;

			public string BlendArg0;

			public string BlendArg1;

			public string BlendArg2;

			public float OpaqueArg0;
		}

		/// <summary>
		/// A plain 3D point.
		/// </summary>
		internal struct V
		{
			public float x;

			public float y;

			public float z;
		}

		/// <summary>
		/// A vertex record in file order: position, three n floats, four bytes stored as ints, two
		/// t floats.
		/// </summary>
		internal struct Vertice
		{
			public float x;

			public float y;

			public float z;

			public float nx;

			public float ny;

			public float nz;

			public int c1;

			public int c2;

			public int c3;

			public int c4;

			public float t1;

			public float t2;
		}

		/// <summary>
		/// A flattened triangle with its 1-based Number, the tick state of its object, its three
		/// vertex positions and its axis-aligned bounds.
		/// </summary>
		internal struct cobFace
		{
			public int Number;

			public bool isreal;

			public float point1x;

			public float point1y;

			public float point1z;

			public float point2x;

			public float point2y;

			public float point2z;

			public float point3x;

			public float point3y;

			public float point3z;

			public float beginx;

			public float beginy;

			public float beginz;

			public float endx;

			public float endy;

			public float endz;

			public float xlen;

			public float ylen;

			public float zlen;
		}

		/// <summary>
		/// The eight corners of a face's bounding box. After FaceToBox, point1 is the minimum
		/// corner and point8 the maximum, and intersectBox reads only these two.
		/// </summary>
		internal struct cobFaceToBox
		{
			public Form1.V point1;

			public Form1.V point2;

			public Form1.V point3;

			public Form1.V point4;

			public Form1.V point5;

			public Form1.V point6;

			public Form1.V point7;

			public Form1.V point8;
		}
	}
}
