/*
 * Edge a UI element locks to: top, bottom, left or right.
 */
namespace Jalvorix.UI {
    public enum AnchorLock {
        TOP,
        BOTTOM,
        LEFT,
        RIGHT
    }
}
