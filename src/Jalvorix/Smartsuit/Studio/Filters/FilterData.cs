/*
 * Filter grouping and the suit data and body-model modes a filter requires, where NONE means no
 * requirement.
 */
namespace Jalvorix.Smartsuit.Studio.Filters {

    public enum FilterGroup {
        NONE = 0,
        ROOT_MOTION = 1,
    }

    public enum FilterSuitDataMode {
        NONE = 0,
        FUSED_DATA = 1,
        RAW_DATA = 2,
    }

    public enum FilterSuitBodyModelMode {
        NONE = 0,
        BODY_MODEL = 1,
        NO_BODY_MODEL = 2,
    }
}
