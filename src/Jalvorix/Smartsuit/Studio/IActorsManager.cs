/*
 * Reports how many live actors exist and finds one by name.
 */
namespace Jalvorix.Smartsuit.Studio {

    public interface IActorsManager {
        int GetLiveCount();
        ISmartsuit GetLiveByNameGeneric(string actorName);
    }
}
