// Stand-in for CS-Script (CSScriptLibrary): CSScript.Evaluator.LoadDelegate compiles a method's C# code
// with Microsoft.CSharp.CSharpCodeProvider and hands back a delegate to it.
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.CSharp;

namespace CSScriptLibrary
{
    public static class CSScript
    {
        public static CodeEvaluator Evaluator { get; } = new CodeEvaluator();
    }

    public class CodeEvaluator
    {
        private static readonly Regex leadingUsings = new Regex(@"^(\s*using\s+[\w.]+\s*;)*");

        /// <summary>
        /// Compiles the code of one method (leading using lines allowed) into a class of its own and
        /// returns a delegate of type T bound to that method. Every loaded assembly is referenced.
        /// </summary>
        public T LoadDelegate<T>(string code) where T : class
        {
            string usings = leadingUsings.Match(code).Value;
            string source = "using System;" + usings + Environment.NewLine +
                "public class ScriptClass {" + Environment.NewLine + code.Substring(usings.Length) + Environment.NewLine + "}";

            var parameters = new CompilerParameters { GenerateInMemory = true, GenerateExecutable = false };
            var references = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location))
                .GroupBy(a => a.GetName().Name).Select(g => g.First().Location);
            parameters.ReferencedAssemblies.AddRange(references.ToArray());

            CompilerResults results;
            using (var provider = new CSharpCodeProvider())
            {
                results = provider.CompileAssemblyFromSource(parameters, source);
            }
            if (results.Errors.HasErrors)
            {
                throw new InvalidOperationException("Script compilation failed:" + Environment.NewLine +
                    string.Join(Environment.NewLine, results.Errors.OfType<CompilerError>().Where(e => !e.IsWarning)));
            }

            Type type = results.CompiledAssembly.GetType("ScriptClass");
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly).First();
            Delegate result = method.IsStatic
                ? Delegate.CreateDelegate(typeof(T), method)
                : Delegate.CreateDelegate(typeof(T), Activator.CreateInstance(type), method);
            return (T)(object)result;
        }
    }
}
