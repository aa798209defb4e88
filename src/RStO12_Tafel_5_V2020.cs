/*
 * Builds, caches and loads a companion library generated from a template, then forwards four calls
 * through reflection to an instance of a type inside it. The static constructor checks whether the
 * library beside this assembly is missing or older than the template. When it is, the constructor
 * fills the template's placeholders and compiles it with the C# code provider, then binds the
 * methods. All state is static, so every instance of this class shares one proxy object and one
 * set of bound methods. The instance methods work only once that initialization has succeeded.
 */
using System;
using System.Reflection;
using System.IO;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System.Windows.Forms;

namespace Subassembly
{
    internal class RStO12_Tafel_5_V2020
    {
        /// <summary>
        /// This is the shared instance of the generated type, and every forwarding method invokes
        /// on it.
        /// </summary>
        private static object _subassemblyProxy;
        private static MethodInfo _DrawMethod;
        private static MethodInfo _GetLogicalNamesMethod;
        private static MethodInfo _GetInputParametersMethod;
        private static MethodInfo _GetOutputParametersMethod;
        static RStO12_Tafel_5_V2020()
        {
            _subassemblyProxy = null;
            _DrawMethod = null;
            _GetLogicalNamesMethod = null;
            _GetInputParametersMethod = null;
            _GetOutputParametersMethod = null;
            // The cached library lives beside this assembly, but the template is looked up beside
            // the running application's executable, so the two directories can differ.
            String myProxyDllDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            String outputFileName = Path.Combine(myProxyDllDir, "426950c25e5e40c38b3f633e18dfcaa2_Proxy.dll");
            String thisApplicationDir = Path.GetDirectoryName(Application.ExecutablePath);
            String template = Path.Combine(thisApplicationDir, "ProxyDllTemplate.tpl");
            bool doesNeedCompile = false;
            if (!File.Exists(outputFileName))
            {
                doesNeedCompile = true;
            }
            else
            {
                if (File.Exists(template))
                {
                    DateTime lastWriteTime_dll = File.GetLastWriteTime(outputFileName);
                    DateTime lastWriteTime_template = File.GetLastWriteTime(template);
                    // For example, a library written before the template's last change is stale
                    // and gets rebuilt, while equal timestamps keep the existing library.
                    if (lastWriteTime_dll < lastWriteTime_template)
                        doesNeedCompile = true;
                }
                else
                {
                    // When the library exists but the template does not, the existing library
                    // is loaded as it is.
                }
            }
            if (doesNeedCompile)
            {
                // This is reached when the library is missing or stale, and in either case the
                // template must exist, because reading it throws otherwise.
                String templateText = File.ReadAllText(template);
                String proxyCodes = templateText.Replace("%SubassemblyClassName_Proxy%", "RStO12_Tafel_5_V2020");
                proxyCodes = proxyCodes.Replace("%XamlFileName_Proxy%", "426950c25e5e40c38b3f633e18dfcaa2");
                proxyCodes = proxyCodes.Replace("%Version_Proxy%", "13.0.613.0");
                var referencedAssemblies = new String[] { "System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll" };
                if (File.Exists(outputFileName))
                    File.Delete(outputFileName);
                CompileCodes(proxyCodes, referencedAssemblies, outputFileName);
            }
            InitializeMethods(outputFileName);
        }
        private static void InitializeMethods(String dllFile)
        {
            Assembly assembly = Assembly.LoadFrom(dllFile);
            // The second argument makes GetType throw when the type name is absent from the loaded
            // assembly, instead of returning null.
            var type = assembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.RStO12_Tafel_5_V2020", true);
            // GetMethod returns null for a name it cannot find, so that problem shows only when
            // the matching forwarding method runs.
            _DrawMethod = type.GetMethod("Draw");
            _GetLogicalNamesMethod = type.GetMethod("GetLogicalNames");
            _GetInputParametersMethod = type.GetMethod("GetInputParameters");
            _GetOutputParametersMethod = type.GetMethod("GetOutputParameters");
            // Any failure while loading or reflecting throws out of the static constructor, which
            // surfaces as a type initialization error on first use.
            _subassemblyProxy = Activator.CreateInstance(type);
        }
        private static void CompileCodes(String sourceCodes, string[] assembliesReferenced, String outputDLLPath)
        {
            // The third argument asks the compiler to emit debug information, and setting
            // GenerateExecutable to false makes the output a library.
            var parameters = new CompilerParameters(assembliesReferenced, outputDLLPath, true);
            parameters.GenerateExecutable = false;
            var provider = new CSharpCodeProvider();
            CompilerResults results;
            try
            {
                results = provider.CompileAssemblyFromSource(parameters, sourceCodes);
                if (results.Errors.HasErrors)
                {
                    // Compile errors become an exception, which escapes the static constructor
                    // just as a load failure does.
                    throw new System.ApplicationException("Failed to compile assembly from source!" + results.Errors.ToString());
                }
            }
            finally
            {
                // The provider is disposed whether compilation succeeds or throws.
                if (provider != null)
                    provider.Dispose();
            }
        }
        /// <summary>
        /// Each forwarding method invokes its bound method on the shared proxy with no arguments
        /// and discards any return value.
        /// </summary>
        public void Draw()
        {
            _DrawMethod.Invoke(_subassemblyProxy, null);
        }
        public void GetLogicalNames()
        {
            _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
        }
        public void GetOutputParameters()
        {
            _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
        }
        public void GetInputParameters()
        {
            _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
        }
    }
}
