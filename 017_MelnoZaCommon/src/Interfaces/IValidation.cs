/*
 * Tests whether a single character names a valid channel.
 */
namespace MelnoZa.Common.Interfaces
{
    public interface IValidation
    {
        bool IsValidChannel(char c);
    }
}
