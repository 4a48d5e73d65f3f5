/*
 * Avatar personas; SKELETON is set apart at 128 from the sequential values.
 */
namespace Jalvorix.Smartsuit.Studio {
	public enum Persona {
        IZZY = 0,
        WINSTON = 1,
        FROG = 2,
        GUY = 3,
        DOTS = 4,
        MEDI = 5,
        MINIFIG = 6,
        SKELETON = 128,
	}
}
