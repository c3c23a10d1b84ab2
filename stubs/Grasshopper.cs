// A plain stand-in for Grasshopper (part of the Rhino host, not rebuilt here) with a plain archive
// format of its own: XML whose top element holds the archive's parts, each an element of its name;
// the binary archive is the UTF-8 bytes of that XML.
using System.Text;
using System.Xml.Linq;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Commands;

namespace GH_IO.Serialization
{
  public class GH_Archive
  {
    XElement root;

    public void Deserialize_Xml(string xml)
    {
      root = XElement.Parse(xml);
    }

    public void Deserialize_Binary(byte[] bytes)
    {
      Deserialize_Xml(Encoding.UTF8.GetString(bytes));
    }

    public void ExtractObject(GH_Document document, string name)
    {
      document.Definition = root.Element(name);
    }
  }
}

namespace Grasshopper.Kernel
{
  public class GH_Document
  {
    internal XElement Definition;
    internal bool SolutionExpired;

    public void ExpireSolution()
    {
      SolutionExpired = true;
    }
  }
}

namespace Grasshopper
{
  // The Grasshopper player, which Rhino hands out as the plug-in object "Grasshopper".
  public class GrasshopperPlayer
  {
    public Result RunAsCommand(GH_Document document, Command command, RhinoDoc doc, RunMode mode)
    {
      if (document.SolutionExpired)
      {
        document.SolutionExpired = false;
        RhinoApp.WriteLine("Grasshopper solved the definition {0}", document.Definition.Attribute("Name").Value);
      }
      return Result.Success;
    }
  }
}
