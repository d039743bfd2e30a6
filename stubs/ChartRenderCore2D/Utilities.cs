// Stand-in for the 2D render core the DX chart is built on: its utilities (a list exposing its
// array, the string tokenizer for vector lists and the shader resource view wrapper). Called
// members only.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace PELLERIX.Chart.DX.Utilities
{
    /// <summary>
    /// A List that is also created from a capacity or an item sequence.
    /// </summary>
    public class FastList<T> : List<T>
    {
        public FastList() { }
        public FastList(int capacity) : base(capacity) { }
        public FastList(IEnumerable<T> items) : base(items) { }
    }

    /// <summary>
    /// Splits a list of numbers separated by commas and/or white space.
    /// </summary>
    public sealed class TokenizerHelper
    {
        private readonly string[] tokens;
        private int index = -1;

        public TokenizerHelper(string source, IFormatProvider formatProvider)
        {
            tokens = (source ?? "").Split(new[] { ',', ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public bool NextToken()
        {
            index++;
            return index < tokens.Length;
        }

        public string GetCurrentToken()
        {
            return index >= 0 && index < tokens.Length ? tokens[index] : null;
        }

        public string NextTokenRequired()
        {
            if (!NextToken())
                throw new InvalidOperationException("Premature string termination");
            return tokens[index];
        }
    }

    /// <summary>
    /// Converts between a string of "r,g,b,a" groups and a colour list.
    /// </summary>
    public sealed class Color4CollectionConverter : TypeConverter
    {
    }

    /// <summary>
    /// A texture with its shader resource view.
    /// </summary>
    public sealed class ShaderResourceViewProxy : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
