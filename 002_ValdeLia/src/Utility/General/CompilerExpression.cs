/*
 * Compiles a C# expression once into a generated class whose single method returns object, then
 * runs it through reflection. InitExpression must be called before Compute. Once an instance
 * exists, later InitExpression calls change nothing.
 */
using System.Reflection;

namespace ValdeLia.Utility.General
{
    /// <summary>
    ///     表达式编译器
    /// </summary>
    public class CompilerExpression
    {
        /// <summary>
        /// Stays null until a compilation succeeds, and doubles as the marker that the expression
        /// is already compiled.
        /// </summary>
        private object instance;
        private MethodInfo method;

        /// <summary>
        ///     初始化
        /// </summary>
        public CompilerExpression()
        {
        }

        /// <summary>
        ///     初始化表达式
        /// </summary>
        /// <param name="expression">表达式</param>
        public virtual void InitExpression(string expression)
        {
            if (instance == null)
            {
                // For example, "1 + 2" becomes "return 1 + 2;". Any text that already contains
                // "return" anywhere is used unchanged as the whole method body.
                if (expression.IndexOf("return") < 0)
                    expression = "return " + expression + ";";
                var className = "CompilerExpression";
                var methodName = "Compute";

                var assembly = CompileAssembly.CompileAssemblyFromSource(@"using System;" +
                                                                         "sealed class " + className + "{public object " +
                                                                         methodName + "(){" +
                                                                         expression + "}}");

                // The generated class has no namespace, so its bare name is enough for
                // CreateInstance to find it.
                instance = assembly.CreateInstance(className);
                method = instance?.GetType().GetMethod(methodName);
            }
        }

        /// <summary>
        ///     运行
        /// </summary>
        /// <returns>值</returns>
        public virtual object Compute()
        {
            //运行object中到method方法
            return method.Invoke(instance, null);
        }
    }
}
