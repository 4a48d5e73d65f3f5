/*
 * Links to a SmartsuitStudioActor through SmartsuitStudioLinked, adding no members.
 */
namespace Jalvorix.Smartsuit.Studio {
    public class PlaybackBodyModelWriter : SmartsuitStudioLinked<SmartsuitStudioActor> {
    }
}
