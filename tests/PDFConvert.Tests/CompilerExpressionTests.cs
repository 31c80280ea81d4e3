/*
 * Checks that CompilerExpression compiles an arithmetic string at run time and evaluates it, and
 * that a string which fails to compile throws with both the module's prefix and the compiler's
 * diagnostic in its message.
 */
using ValdeLia.Utility.General;
using Xunit;

namespace PDFConvert.Tests
{
    public class CompilerExpressionTests
    {
        [Fact]
        public void ComputesAnExpressionCompiledAtRunTime()
        {
            var expression = new CompilerExpression();
            expression.InitExpression("1 + 2 * 3");
            // Multiplication binds first: 2 * 3 = 6, plus 1 gives 7.
            Assert.Equal(7, expression.Compute());
        }

        [Fact]
        public void AnExpressionThatDoesNotCompileThrowsTheCompilerMessage()
        {
            var ex = Assert.ThrowsAny<System.Exception>(() => new CompilerExpression().InitExpression("1 +"));
            Assert.Contains("所选文件编译有错误", ex.Message);
            Assert.Contains("Invalid expression term", ex.Message);
        }
    }
}
