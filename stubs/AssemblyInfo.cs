// Stand-in for Microsoft.VisualBasic.ApplicationServices.AssemblyInfo, which Debian's Mono lacks: the folder of the assembly's file.
using System.IO;
using System.Reflection;

namespace Microsoft.VisualBasic.ApplicationServices
{
	public class AssemblyInfo
	{
		private readonly Assembly assembly;

		public AssemblyInfo(Assembly currentAssembly)
		{
			assembly = currentAssembly;
		}

		public string DirectoryPath {
			get { return Path.GetDirectoryName(assembly.Location); }
		}
	}
}
