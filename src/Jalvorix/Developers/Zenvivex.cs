/*
 * Holds a single compile-time integer constant, exposed as Year.
 */
namespace Jalvorix.Developers
{
    public class Zenvivex
    {
        public const int Year = 1988;
    }
}
