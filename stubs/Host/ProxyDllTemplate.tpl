// Stand-in for the proxy template that the CAD host's runtime ships beside its executable. The
// subassembly's proxy fills in the placeholders and compiles it. The host's runtime, which would
// run the subassembly's definition inside the CAD system, is not rebuilt: each call only reports
// itself with the values the proxy put in.
namespace Autodesk.SubassemblyComposer.CivilRuntime
{
    using System;

    public class %SubassemblyClassName_Proxy%
    {
        public void Draw()
        {
            Report("Draw");
        }

        public void GetLogicalNames()
        {
            Report("GetLogicalNames");
        }

        public void GetInputParameters()
        {
            Report("GetInputParameters");
        }

        public void GetOutputParameters()
        {
            Report("GetOutputParameters");
        }

        private static void Report(string call)
        {
            Console.WriteLine(call + ": class %SubassemblyClassName_Proxy%, definition %XamlFileName_Proxy%, version %Version_Proxy%");
        }
    }
}
