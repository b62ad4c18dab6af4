/*
 * Touch event kinds; Nop is the only value declared.
 */
namespace Torrino.Shared.Device
{
    public enum TouchEvents
    {
        Nop
    }
}
