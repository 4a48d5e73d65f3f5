/*
 * Skeleton export targets; NONE uses 1000, far from the other values.
 */
namespace Jalvorix.Smartsuit.Studio {
    public enum SkeletonTarget {
        DEFAULT = 0,
        MAX_BVHBIPED = 1,
        NONE=1000
    } 
}
