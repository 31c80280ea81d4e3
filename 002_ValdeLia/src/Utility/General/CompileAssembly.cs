/*
 * Turns a string of C# source into a loaded assembly. The public entry point uses the Roslyn path:
 * it parses the text, references this library and core runtime assemblies, and emits a DLL to a
 * temporary file. It then loads that file's bytes and deletes the file. Compile failures are
 * joined into a single exception message rather than returned. A CodeDom-based path with
 * comparable references and error handling sits alongside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System.IO;
using Microsoft.CodeAnalysis.CSharp;
using System.Text;
using Microsoft.CodeAnalysis;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace ValdeLia.Utility.General
{
    public static class CompileAssembly
    {
        /// <summary>
        /// Returns a loaded assembly on success and throws on any compile error, so callers never
        /// receive null from a failed compilation.
        /// </summary>
        public static Assembly CompileAssemblyFromSource(string sources)
        {
            return NetCore(sources);
        }
        private static Assembly NetFramework(string sources)
        {
            // The CodeDom provider is pinned to the v4.0 compiler through its options dictionary.
            CSharpCodeProvider codeProvider = new CSharpCodeProvider(new Dictionary<string, string> { { "CompilerVersion", "v4.0" } });
            string tempFile = Path.GetTempFileName();
            CompilerParameters parameters = new CompilerParameters
            {
                GenerateInMemory = true,
                OutputAssembly = tempFile
            };
            // Referencing the executing assembly lets the compiled source use public types from
            // this library.
            parameters.ReferencedAssemblies.Add(Assembly.GetExecutingAssembly().Location);
            parameters.ReferencedAssemblies.Add("Microsoft.CSharp.dll");
            parameters.ReferencedAssemblies.Add("System.Core.dll");
            parameters.ReferencedAssemblies.Add("System.dll");
            parameters.GenerateExecutable = false;
            parameters.EmbeddedResources.Clear();
            parameters.LinkedResources.Clear();
            parameters.Win32Resource = null;
            parameters.TreatWarningsAsErrors = false;
            parameters.WarningLevel = 4;
            parameters.TempFiles.KeepFiles = false;
            CompilerResults cr = codeProvider.CompileAssemblyFromSource(parameters, sources);
            if (cr.Errors.HasErrors)
            {
                List<string> compileErrorsList = new List<string>();
                // The Errors collection also holds warnings, so once any error exists every entry,
                // warnings included, goes into the message.
                for (int i = 0; i < cr.Errors.Count; i++)
                {
                    compileErrorsList.Add(cr.Errors[i].ErrorText);
                }
                throw new Exception(string.Join(Environment.NewLine, compileErrorsList));
            }
            return cr.CompiledAssembly;
        }
        private static Assembly NetCore(string sources)
        {
            // 解析源代码
            var syntaxTree = CSharpSyntaxTree.ParseText(sources);
            // GetTempFileName creates a uniquely named empty file, and that name is reused as the
            // assembly name so separate calls do not share an identity.
            var assemblyPath = Path.GetTempFileName();
            var assemblyName = Path.GetFileName(assemblyPath);

            // 添加引用
            var references = new[]
            {
                Assembly.GetExecutingAssembly().Location,
                typeof(object).GetTypeInfo().Assembly.Location,
                // 注意这个
                Path.Combine(Path.GetDirectoryName(typeof(GCSettings).GetTypeInfo().Assembly.Location) ?? "", "System.Runtime.dll"),
                // 如果要支持动态类型，这个必须引用
                typeof(DynamicAttribute).GetTypeInfo().Assembly.Location,
            }.Select(r => MetadataReference.CreateFromFile(r)).ToArray();

            // 创建编译
            var compilation = CSharpCompilation.Create(
                assemblyName,
                new[] {syntaxTree},
                references,
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary)
                );

            // 编译程序
            var result = compilation.Emit(assemblyPath);
            // Emit has already written the file to disk on success, and the file is removed on
            // both the success and the failure path.
            if (result.Success)
            {
                try
                {
                    // The assembly is loaded from its bytes rather than its path, so the file can
                    // be deleted in the finally block right after loading.
                    return Assembly.Load(File.ReadAllBytes(assemblyPath));
                }
                finally
                {
                    File.Delete(assemblyPath);
                }
            }
            else
            {
                File.Delete(assemblyPath);
                // The capacity is only a guess of about 1024 characters per diagnostic. For
                // example, 3 diagnostics reserve 3072.
                StringBuilder errors = new StringBuilder(result.Diagnostics.Length * 1024 );
                // Every diagnostic is appended, including warnings, not just those that caused the
                // failure.
                foreach (Diagnostic diagnostic in result.Diagnostics)
                {
                    errors.AppendLine(diagnostic.GetMessage() ?? "");
                }
                throw new Exception(string.Format("所选文件编译有错误{0}{1}", Environment.NewLine, errors));
            }
        }
    }
}
