// Stand-in for the CAD host, which is not rebuilt here. It does the host's part only: it creates
// the subassembly's proxy class by its name from Subassembly.dll beside it and, on that one
// instance, calls the parameterless methods named on the command line, in order. It catches
// nothing, so a failing call ends the run non-zero with its exception.
namespace Host
{
    using System;

    internal static class Program
    {
        private static void Main(string[] args)
        {
            Type SAType = Type.GetType("Subassembly.Multicarril_izquierda, Subassembly", true);
            object SAObject = Activator.CreateInstance(SAType);
            foreach (string MethodName in args)
                SAType.GetMethod(MethodName, Type.EmptyTypes).Invoke(SAObject, null);
        }
    }
}
