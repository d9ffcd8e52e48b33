/*
 * Bundles extra clone sources and extra instance values for a cloning run. Providers return it,
 * results are merged by concatenation, and Empty serves as the neutral starting value.
 */
using Galmeria.ServerUtils.Cloning;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.ServerUtils.CloningPreprocessing.AdditionalSources
{
    internal readonly record struct AdditionalCloneData(IEnumerable<AdditionalCloneSource> CloneSources, IEnumerable<AdditionalInstanceValues> InstanceValues)
    {
        public static AdditionalCloneData Empty() => new(Enumerable.Empty<AdditionalCloneSource>(), Enumerable.Empty<AdditionalInstanceValues>());
        /// <summary>
        /// LINQ Concat is deferred, so neither sequence is enumerated until the result is read.
        /// </summary>
        public AdditionalCloneData Concat(AdditionalCloneData dataToConcat) => new(CloneSources.Concat(dataToConcat.CloneSources), InstanceValues.Concat(dataToConcat.InstanceValues));
        public static AdditionalCloneData WithSources(IEnumerable<AdditionalCloneSource> cloneSources)
        {
            // Only WithSources guards its argument.
            Prisarix.Common.Guard.ThrowIf.Argument.IsNull(cloneSources);
            return new AdditionalCloneData(cloneSources, Enumerable.Empty<AdditionalInstanceValues>());
        }
    }
}
