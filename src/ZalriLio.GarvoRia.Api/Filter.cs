/*
 * Groups post filters and joins two groups, keeping this one's filters first.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.GarvoRia.Api
{
    public record Filter(IEnumerable<PostFilter> PostFilters)
    {
        /// <summary>
        /// A null other returns this instance as is.
        /// </summary>
        public Filter? Concat(Filter? other) => other == null ? this : new Filter(PostFilters.Concat(other.PostFilters));
    }
}
