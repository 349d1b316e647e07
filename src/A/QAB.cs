using System;

namespace A
{
    /// <summary>
    /// A downloaded package as the package store's CSV folder reads it.
    /// </summary>
    internal class QAB
    {
        /// <summary>The folder name of the package's CSV files.</summary>
        public string JL { get; set; }
        /// <summary>The backup date (the CSV folder of its month).</summary>
        public DateTime DL { get; set; }
        /// <summary>The package path.</summary>
        public string TL { get; set; }
    }
}
