using System.Globalization;

namespace Jalvorix.Studio.Model
{
    /// <summary>
    /// Body dimensions are kept in metres; the profile panel shows and reads them in its unit.
    /// </summary>
    public static class Units
    {
        public enum UnitType { Centimeter }

        public static string Display(float metres, UnitType unit)
        {
            return (metres * 100f).ToString("0.#", CultureInfo.InvariantCulture);
        }

        public static float Parse(string text, UnitType unit)
        {
            return float.Parse(text, CultureInfo.InvariantCulture) / 100f;
        }
    }
}
