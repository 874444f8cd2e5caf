namespace Subassembly
{
    using System;
    using System.CodeDom.Compiler;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
  
    using Microsoft.CSharp;

    /// <summary>
    /// Defines a proxy class for subassembly -Multicarril_izquierda-.
    /// </summary>

    internal class Multicarril_izquierda
    {
        #region Fields used for calling methods in subassembly.

        /// <summary>
        /// These fields are static, so every instance shares them, and only the static constructor
        /// assigns them.
        /// </summary>
        private static System.Object _subassemblyProxy;
        private static System.Reflection.MethodInfo _DrawMethod;
        private static System.Reflection.MethodInfo _GetLogicalNamesMethod;
        private static System.Reflection.MethodInfo _GetInputParametersMethod;
        private static System.Reflection.MethodInfo _GetOutputParametersMethod;

        #endregion

        /// <summary>
        /// Static constructor function of subassembly proxy class -Multicarril_izquierda-.
        /// </summary>
        static Multicarril_izquierda()
        {
            //Initialize class fields.
            _subassemblyProxy = null;
            _DrawMethod = null;
            _GetLogicalNamesMethod = null;
            _GetInputParametersMethod = null;
            _GetOutputParametersMethod = null;

            //Get current executing folder.
            string DllPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            //The DLL file of subassembly proxy is stored in this folder if compiled before.
            string GeneratedDLLFile = System.IO.Path.Combine(DllPath, "5f1dedbd57f64e5e8ccaab9a062873b0_Proxy.dll");

            //Locate the proxy template beside the application.
            string ApplicationPath = Path.GetDirectoryName(Application.ExecutablePath);
            string TemplateProxyDLLPath = Path.Combine(ApplicationPath, "ProxyDllTemplate.tpl");
            bool RecompileDLL = false;
            // A DLL that does not exist yet is always compiled from the template, whatever the
            // template's age.
            if (!System.IO.File.Exists(GeneratedDLLFile))
            {
                RecompileDLL = true;
            }
            else
            {
                if (File.Exists(TemplateProxyDLLPath))
                {
                    DateTime dtGeneratedDLL = System.IO.File.GetLastWriteTime(GeneratedDLLFile);
                    DateTime dtTemplateDLL = System.IO.File.GetLastWriteTime(TemplateProxyDLLPath);
                    // Rebuild only when the template was written after the DLL. Equal write times
                    // keep the existing DLL.
                    if (dtGeneratedDLL < dtTemplateDLL)
                        RecompileDLL = true;
                }
                else
                {
                    //Template proxy DLL file is missing, keep the existing DLL.
                }

            }

            //Compile codes and output proxy file into current executing folder.
            if (RecompileDLL)
            {
                //Create subassembly proxy codes.
                string ProxyClassCode = File.ReadAllText(TemplateProxyDLLPath);
                // Replacement is exact and case-sensitive. A placeholder spelled differently in
                // the template stays in the source and reaches the compiler unchanged.
                string ProxySourceCodes = ProxyClassCode.Replace("%SubassemblyClassName_Proxy%", "Multicarril_izquierda");
                ProxySourceCodes = ProxySourceCodes.Replace("%XamlFileName_Proxy%", "5f1dedbd57f64e5e8ccaab9a062873b0");
                ProxySourceCodes = ProxySourceCodes.Replace("%Version_Proxy%", "13.5.131.0");
         
                //Create subassembly proxy compiler parameters.
                // Only these three assemblies are referenced, so template code that needs any
                // other assembly fails to compile.
                string[] CompilerReferences = new string[] {"System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll"};
             
                //Delete the stale DLL file which is generated previously.
                if (File.Exists(GeneratedDLLFile))
                    File.Delete(GeneratedDLLFile);

                // A compile error throws out of the static constructor, so the type cannot be used
                // again in this AppDomain.
                CompileCodes(ProxySourceCodes, CompilerReferences, GeneratedDLLFile);
            }

            //Initialize subassembly proxy by loading DLL file.
            InitializeMethods(GeneratedDLLFile);

        }

        /// <summary>
        /// Initialize class fields to use to call methods in subassembly.
        /// </summary>
        /// <param name="dllFile">File name of the compiled subassembly proxy DLL file.</param>
        private static void InitializeMethods(string dllFile)
        {
            // Any failure while loading throws out of the static constructor with its cause.
            try
            {
                //Load the proxy DLL into the current AppDomain.
                Assembly SAPAssembly = Assembly.LoadFrom(dllFile);
                // This name must match the namespace and class the template produces. Passing true
                // makes a missing type throw into the catch below.
                Type SAType = SAPAssembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.Multicarril_izquierda", true);

                //Get Subassembly methods to call.
                _DrawMethod = SAType.GetMethod("Draw");

                // GetMethod returns null rather than throwing when a name is absent. It throws
                // AmbiguousMatchException when the name is overloaded.
                _GetLogicalNamesMethod = SAType.GetMethod("GetLogicalNames");

                _GetInputParametersMethod = SAType.GetMethod("GetInputParameters");

                _GetOutputParametersMethod = SAType.GetMethod("GetOutputParameters");

                // The instance is created last, so it exists only if every lookup before it
                // completed without throwing.
                _subassemblyProxy = Activator.CreateInstance(SAType);
            }

            catch (Exception ex)
            {
                throw new ApplicationException("Failed to load subassembly proxy from " + dllFile + "!", ex);
            }

        }


        /// <summary>
        /// Compile source codes and create dll file.
        /// </summary>
        /// <param name="sourceCodes">Source codes to compile.</param>
        /// <param name="assembliesReferenced">Assemblies to reference while compiling.</param>
        /// <param name="outputDLLPath">Output DLL path.</param>
        private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
        {
            //Create compiler parameters from reference array and output dll path.
            CompilerParameters objCompilerParameters = new CompilerParameters(assembliesReferenced, outputDLLPath, true);

            //Set Output DLL.
            objCompilerParameters.GenerateExecutable = false;

            //Create compiler.
            using (Microsoft.CSharp.CSharpCodeProvider cscompiler = new Microsoft.CSharp.CSharpCodeProvider())
            {
                //Start compiling.
                CompilerResults compileResults = cscompiler.CompileAssemblyFromSource(objCompilerParameters, sourceCodes);
                //If Failed to compile
                if (compileResults.Errors.HasErrors)
                {
                    //Raising exception
                    throw new ApplicationException("Failed to compile assembly from source!" + Environment.NewLine + string.Join(Environment.NewLine, compileResults.Errors.Cast<CompilerError>()));
                }
            }
        }


        #region Public Methods to call.

        /// <summary>
        /// Subassembly Drawing Method.
        /// </summary>
        public void Draw()
        {
            // Invoke passes no arguments, so the target Draw must take no parameters. Every proxy
            // object calls the same shared instance.
            _DrawMethod.Invoke(_subassemblyProxy, null);
        }

        /// <summary>
        /// Retrieving logical names for output.
        /// </summary>
        public void GetLogicalNames()
        {
            _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
        }

        /// <summary>
        /// Retrieving output parameters.
        /// </summary>
        public void GetOutputParameters()
        {
            _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
        }

        /// <summary>
        /// Retrieving input parameters.
        /// </summary>
        public void GetInputParameters()
        {
            _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
        }

        #endregion
    }
}
