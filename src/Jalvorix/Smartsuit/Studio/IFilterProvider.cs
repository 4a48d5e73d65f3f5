/*
 * Gives access to the current filter and says whether it runs live.
 */
using Jalvorix.Smartsuit.Studio.Filters;

namespace Jalvorix.Smartsuit.Studio {

    public interface IFilterProvider {
        Filter GetFilter();
        bool IsLive();
    }
}
