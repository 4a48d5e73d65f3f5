/*
 * Hooks run for a filter before gizmos, once per loop, and on disposal.
 */
namespace Jalvorix.Smartsuit.Studio.Filters {
    public interface IFilterBeforeGizmo {
        void Do(Filter filter);
        void OnLoop(Filter filter);
        void Dispose();
    }
}
