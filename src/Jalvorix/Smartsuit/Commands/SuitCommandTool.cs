/*
 * Adds a Byte() extension that converts a SmartsuitCommandMSG to its byte value.
 */
namespace Jalvorix.Smartsuit.Commands
{
    public static class SuitCommandTool
    {
        public static byte Byte(this SmartsuitCommandMSG msg)
        {
            return (byte)msg;
        }
    }
}
