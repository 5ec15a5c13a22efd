/*
 * Turns a formula string into a compiled delegate once, in the constructor, so each Resolve is a
 * plain call; x and SamplingInterval are read from a MathExpressionArgs.
 */
using System;

namespace Tools.Scripting
{
    /// <summary>
    /// A formula in C# expression syntax over x and SamplingInterval, with the System.Math members
    /// usable without prefix, e.g. "Sqrt(x) * 2 / SamplingInterval".
    /// </summary>
    public class MathExpression
    {
        private readonly Func<MathExpressionArgs, double> _resolve;

        public MathExpression(string formula)
        {
            // The formula is pasted into a return statement and cast to double, so an integer
            // expression like "x > 0 ? 1 : 0" still compiles. A formula that does not compile
            // makes the constructor throw with the compiler's errors.
            var code = "using static System.Math;\n" +
                       "public static class MathExpressionFormula { public static double Resolve(Tools.Scripting.MathExpressionArgs args) {\n" +
                       "double x = args.x; double SamplingInterval = args.SamplingInterval;\n" +
                       "return (double)(" + formula + ");\n} }";
            var type = new CSharpScriptCompiler().Compile(code).Type;
            _resolve = (Func<MathExpressionArgs, double>)type.GetMethod("Resolve").CreateDelegate(typeof(Func<MathExpressionArgs, double>));
        }

        public double Resolve(MathExpressionArgs args)
        {
            return _resolve(args);
        }
    }

    public class MathExpressionArgs
    {
        public double x { get; set; }

        public double SamplingInterval { get; set; }
    }
}
