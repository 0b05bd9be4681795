/*
 * Declares one method that returns a name string from whatever implements it.
 */
namespace PhoneGapSharpCore.Enum
{
    public interface IDisplayAttribute
    {
        string GetName();
    }
}
