/*
 * Turns a user-written C# query body into an in-memory assembly and runs it. Compile wraps the
 * query inside the Export method of a generated DataExcelExport class and adds any extra using
 * lines and assembly references. It keeps the result in Compilation and fills Errors with compiler
 * or exception messages. QueryData must follow a successful Compile: it creates the generated
 * class by reflection, passes the inputs through its Parameters property and returns what Export
 * returns.
 */
using Grassland.Declarative;
using Microsoft.CSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.CodeDom.Compiler;
using System.Reflection;

namespace Grassland.Enterprise.Applications
{
    public class BusinessReportGenerator
    {
        public List<string> Namespaces { get; set; }

        public List<string> References { get; set; }

        public List<string> Errors { get; set; }

        public CompilerResults Compilation { get; set; }

        public System.CodeDom.Compiler.CompilerResults Compile(string query)
        {
            this.Errors = new List<string>();
            // Each namespace becomes one using directive on its own line, inserted at placeholder
            // {1}. For example, "System.Text" yields "using System.Text;".
            var namespace4Declarations = string.Empty;
            if (Namespaces != null)
                namespace4Declarations = string.Join(Environment.NewLine,
                                        Namespaces.Select(x => string.Format("using {0};", x)));

            // The query lands inside a using block over a new EnterpriseContext, so it must
            // contain its own return statement. Literal braces are doubled because String.Format
            // reads single braces as placeholders.
            String code = String.Format(@"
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
                }}", query, namespace4Declarations);

            // The following are a few basic options we'll specify for our provider
            CompilerParameters options = new CompilerParameters();
            options.GenerateExecutable = false;
            options.GenerateInMemory = true;
            // The generated code can use types only from these assemblies and any listed in
            // References.
            options.ReferencedAssemblies.Add("System.dll");
            options.ReferencedAssemblies.Add("Grassland.Enterprise.Domain.dll");
            options.ReferencedAssemblies.Add("Grassland.Domain.dll");
            options.ReferencedAssemblies.Add("Grassland.Declarative.dll");
            options.ReferencedAssemblies.Add("EntityFramework.dll");
            options.ReferencedAssemblies.Add("Grassland.Foundation.dll");
            options.ReferencedAssemblies.Add("System.Core.dll");
            if (this.References != null)
            {
                this.References.ForEach(x=>options.ReferencedAssemblies.Add(x));
            }
            try
            {
                // Get the CodeDOM Provider for the chosen language
                using (CSharpCodeProvider provider = new CSharpCodeProvider())
                {
                    // Compiler errors do not throw; they come back in results and their texts
                    // replace Errors. The result is stored and returned either way, so callers
                    // must check HasErrors.
                    var results = provider.CompileAssemblyFromSource(options, code);
                    if (results.Errors.HasErrors)
                    {
                        this.Errors = new List<string>(results.Errors.OfType<CompilerError>().Select(x=>x.ErrorText).ToList());
                    }
                    this.Compilation = results;
                    return results;
                }
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                    this.Errors.Add(ex.InnerException.Message);
            }
            catch (Exception ex)
            {
                this.Errors.Add(ex.Message);
            }
            // This point is reached only when compiling threw. Compilation is cleared, so a later
            // QueryData finds no assembly, and the caller receives null.
            this.Compilation = null;
            return null;
        }

        public object QueryData(Dictionary<string, object> inputs)
        {
            // Errors is created here only when Compile was never called. Otherwise the compile
            // messages are kept and new ones are appended.
            if (this.Errors == null)
            {
                this.Errors = new List<string>();
            }
            try
            {
                // The lookup uses the bare class name, which matches because the template declares
                // the class outside any namespace.
                var type = this.Compilation.CompiledAssembly.GetType("DataExcelExport");
                var instance = Activator.CreateInstance(type);

                type.GetProperty("Parameters").SetValue(instance, inputs);
                // Exceptions from the query arrive wrapped in TargetInvocationException, so the
                // inner message is what gets recorded. Any failure returns null.
                return type.GetMethod("Export").Invoke(instance, new object[0]);
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                    this.Errors.Add(ex.InnerException.Message);
            }
            catch (Exception ex)
            {
                this.Errors.Add(ex.Message);
            }
            return null;
        }
    }
}
