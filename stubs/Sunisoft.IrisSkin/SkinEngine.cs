// Stand-in for Sunisoft.IrisSkin.SkinEngine, the commercial IrisSkin skin renderer, which no package registry serves.
// It keeps the skin stream and the settings it is given and draws nothing: the forms keep their standard look.
using System.IO;

namespace Sunisoft.IrisSkin
{
	public class SkinEngine
	{
		public Stream SkinStream { get; set; }

		public bool SkinAllForm { get; set; }

		public bool Active { get; set; }
	}
}
