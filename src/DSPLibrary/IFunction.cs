using SMath.Manager;
using SMath.Math;
using SMath.Math.Numeric;
using System.Runtime.InteropServices;

namespace DSPLibrary
{
    /// <summary>Provides the necessary functionality for default functions</summary>
    public interface IFunction
    {
        /// <summary>Gets the function description</summary>
        Term Info { get; }

        /// <summary>Gets description for current function instance</summary>
        /// <param name="lang">Language part of an UI culture</param>
        /// <returns>TermInfo value describing current function instance</returns>
        TermInfo GetTermInfo(string lang);

        /// <summary>Tries to evaluate current function</summary>
        /// <param name="args">Entry which contains arguments</param>
        /// <param name="store">Variables storage</param>
        /// <param name="result">Calculation result</param>
        /// <returns>true if function can be evaluated with given arguments; false otherwise</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool TryEvaluateExpression(Entry args, Store store, ref Entry result);

        /// <summary>Evaluates function numerically</summary>
        /// <param name="term">Term to calculate</param>
        /// <param name="args">Arguments</param>
        /// <param name="result">Calculation result</param>
        /// <returns>Returns true if numeric evaluation of the given term is possible; false otherwise</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool NumericEvaluation(Term term, TNumber[] args, ref TNumber result);
    }
}
