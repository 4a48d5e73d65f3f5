/*
 * Lets an object render itself as a single string value.
 */
namespace Jalvorix.Smartsuit {

    public interface IValuable {
        string AsValue();
    }
}
