/*
 * Plain property bag pairing a Guid with two longs, Value and CreatedAt.
 */
using System;

namespace SolreTec.Common.Internal.Middleware
{
    public class MwPlinkoTopWinData
    {
        public Guid Guid { get; set; }
        public long Value { get; set; }
        public long CreatedAt { get; set; }
    }
}
