/*
 * Two sample resolution choices, each valued at the number in its name.
 */
namespace Cyrinor.ClickECGLibrary
{
    public enum SAMPLE_RESOLUTION
    {
        HZ500 = 500,
        HZ1000 = 1000
    }
}
