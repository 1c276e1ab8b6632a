/*
 * An immutable edge that names a dependency type and the consumed object reference, with value
 * equality so that equal edges match in hash-based collections.
 */
namespace ZalriLio.GarvoRia.Api.Model
{
    using System;

    public sealed class Dependency
    {
        public Dependency(DependencyType dependencyType, ObjectReference consumes)
        {
            DependencyType = dependencyType;
            Consumes = consumes;
        }

        public DependencyType DependencyType { get; }
        public ObjectReference Consumes { get; }

        /// <summary>
        /// Equality and the hash both use the type and Consumes, which keeps equal dependencies in
        /// the same hash bucket.
        /// </summary>
        public override bool Equals(object obj) => ReferenceEquals(this, obj) || obj is Dependency d && Equals(d);
        private bool Equals(Dependency other) => DependencyType == other.DependencyType && Consumes.Equals(other.Consumes);

        public override int GetHashCode() => HashCode.Combine(DependencyType, Consumes);
    }
}
