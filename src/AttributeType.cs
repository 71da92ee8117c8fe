/*
 * Lists the value types an attribute can have, from Bool to TimeSpan.
 */
namespace AppcmdUI
{
    public enum AttributeType { Bool, Enum, Flags, UInt, Int, Int64, String, TimeSpan };
}
