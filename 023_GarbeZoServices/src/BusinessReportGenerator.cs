/*
 * Compiles caller-supplied C# query code in memory and runs it to produce report data. Compile
 * wraps the code in the body of an Export method on a generated DataExcelExport class that opens
 * an EnterpriseContext. It adds the configured using directives and referenced assemblies, and
 * stores the outcome in Compilation. QueryData then creates that class, sets its Parameters
 * dictionary and invokes Export. Failures never propagate: both methods collect messages in Errors
 * and return null instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Linq;
using Microsoft.CSharp;

namespace GarbeZo.Services
{
    public class BusinessReportGenerator
    {
        /// <summary>
        /// Namespace names without the "using" keyword; each becomes a using directive in the
        /// generated source.
        /// </summary>
        public List<string> Namespaces { get; set; }

        /// <summary>
        /// Assembly file names, resolved against the application base directory.
        /// </summary>
        public List<string> References { get; set; }

        /// <summary>
        /// Recreated by each Compile call and appended to by QueryData.
        /// </summary>
        public List<string> Errors { get; set; }

        public CompilerResults Compilation { get; set; }

        /// <summary>
        /// The query text must be a statement block that returns a value, because it becomes the
        /// body of Export inside the using over the context. It can read the Parameters property
        /// set by QueryData.
        /// </summary>
        public CompilerResults Compile(string query)
        {
            Errors = new List<string>();

            var namespaceString = string.Empty;

            if (Namespaces != null && Namespaces.Any())
            {
                // ["System.Xml", "Foo"] becomes "using System.Xml;" and "using Foo;" on separate
                // lines.
                namespaceString = string.Join(Environment.NewLine, Namespaces.Select(x => string.Format("using {0};", x)));
            }

            // Argument {0} is the query and {1} is the extra using lines. Literal braces in the
            // template are doubled because string.Format would otherwise read them as
            // placeholders.
            var code = string.Format(
                @"
                using System;
                using Grassland.Enterprise.Domain;
                using Grassland.Domain;
                using System.Data.Entity;
                using Grassland.Foundation;
                using Grassland.Declarative;
                using System.Linq;
                using System.Linq.Expressions;
                using System.Collections.Generic;
                {1}

                public class DataExcelExport 
                {{ 
                    public object Export() 
                    {{
                        using(var context = new EnterpriseContext())
                        {{
                            context.Configuration.LazyLoadingEnabled = true;
                            context.Configuration.ProxyCreationEnabled = true;
                            {0}
                        }}
                    }}

                    public Dictionary<string, object> Parameters {{ get; set; }}
                }}",
                query, namespaceString);

            var options = new CompilerParameters();
            options.GenerateExecutable = false;
            // The assembly is loaded into the current process, so QueryData can reach it through
            // CompiledAssembly without a file on disk.
            options.GenerateInMemory = true;
            options.ReferencedAssemblies.Add("System.dll");

            // Domain and Entity Framework assemblies are taken from the application directory, so
            // the generated code can use EnterpriseContext and the entity types.
            var currentPath = AppDomain.CurrentDomain.BaseDirectory;
            options.ReferencedAssemblies.Add(Path.Combine(currentPath, "Grassland.Enterprise.Domain.dll"));
            options.ReferencedAssemblies.Add(Path.Combine(currentPath, "Grassland.Domain.dll"));
            options.ReferencedAssemblies.Add(Path.Combine(currentPath, "Grassland.Declarative.dll"));
            options.ReferencedAssemblies.Add(Path.Combine(currentPath, "EntityFramework.dll"));
            options.ReferencedAssemblies.Add(Path.Combine(currentPath, "Grassland.Foundation.dll"));
            options.ReferencedAssemblies.Add("System.Core.dll");
            if (References != null)
            {
                References.ForEach(x => options.ReferencedAssemblies.Add(Path.Combine(currentPath, x)));
            }

            try
            {
                using (var provider = new CSharpCodeProvider())
                {
                    var rtn = provider.CompileAssemblyFromSource(options, code);

                    // On compiler errors, Errors is replaced by the error texts, but the results
                    // are still stored and returned.
                    if (rtn.Errors.HasErrors)
                        Errors = rtn.Errors.OfType<CompilerError>().Select(x => x.ErrorText).ToList();

                    Compilation = rtn;
                    return rtn;
                }
            }
            catch (TargetInvocationException e)
            {
                if (e.InnerException != null)
                    Errors.Add(e.InnerException.Message);
            }
            catch (Exception e)
            {
                Errors.Add(e.Message);
            }

            // Reached only after an exception, so the earlier Compilation is cleared and does not
            // remain in use.
            Compilation = null;
            return null;
        }

        /// <summary>
        /// Requires a prior Compile call. If Compilation is null, the resulting exception is
        /// caught, its message is added to Errors and null is returned.
        /// </summary>
        public object QueryData(Dictionary<string, object> inputs)
        {
            if (Errors == null)
            {
                Errors = new List<string>();
            }

            try
            {
                var type = Compilation.CompiledAssembly.GetType("DataExcelExport");
                var instance = Activator.CreateInstance(type);

                // Parameters is set before Export is invoked, so the query code can read the
                // inputs.
                type.GetProperty("Parameters").SetValue(instance, inputs);

                return type.GetMethod("Export").Invoke(instance, new object[] { });
            }
            catch (TargetInvocationException e)
            {
                if (e.InnerException != null)
                    Errors.Add(e.InnerException.Message);
            }
            catch (Exception e)
            {
                Errors.Add(e.Message);
            }

            return null;
        }
    }
}
