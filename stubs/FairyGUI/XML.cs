// Stand-in for FairyGUI.Utils' XML: only the parameter type of ConstructFromXML (always null here).
namespace FairyGUI.Utils
{
    public class XML
    {
    }
}
