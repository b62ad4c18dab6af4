// Stand-in for DirectShowLib: the program names only the DsDevice type.
namespace DirectShowLib
{
    public class DsDevice
    {
    }
}
