/*
 * Holds the plug-in class, which prints a greeting on load and keeps a shared once-only flag that
 * commands set before running. It also holds Command_StoneAge, which rebuilds a Grasshopper
 * definition from an encrypted resource on its first run and keeps it in a field. On every run it
 * expires that document's solution and passes the document, itself, the Rhino document and the run
 * mode to Grasshopper's RunAsCommand method, found by reflection.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;

using Rhino;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.Commands;

public class CompilerPlugin : Rhino.PlugIns.PlugIn
{
  /// <summary>
  /// Static, so it is shared by all commands; the first LoadLibraries call sets it and every later
  /// call returns at once.
  /// </summary>
  private static bool librariesLoaded;

  internal static void LoadLibraries()
  {
    if (librariesLoaded) return;
    librariesLoaded = true;
  }

  protected override Rhino.PlugIns.LoadReturnCode OnLoad(ref string errorMessage)
  {
    var rc = base.OnLoad(ref errorMessage);
    RhinoApp.WriteLine("Welcome to StoneAge");
    return rc;
  }
}

//
// WARNING!!! DO NOT CHANGE THIS FILE!!!
//
#pragma warning disable 1591

[CommandStyle(Style.ScriptRunner)]
public class Command_StoneAge : Rhino.Commands.Command
{
  // Important: We need a global variable to hold on until the GH document
  // is solved and the user output iterated.
  Grasshopper.Kernel.GH_Document _ghDoc;

  public override string EnglishName { get { return "StoneAge"; } }

  protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
  {
    // Load (and keep) the GH document only when needed.

    if (_ghDoc == null)
    {
      // Create the GH archive from the embedded resources.

      var ghArchive = new GH_IO.Serialization.GH_Archive();

      var resourceManager = new System.Resources.ResourceManager("ScriptCode", System.Reflection.Assembly.GetExecutingAssembly());

      // Load the GH definition.

      var ghCode = resourceManager.GetString("StoneAge");

      // Decrypt code if it has been encrypted
      ghCode = DecryptString(ghCode);


      // The definition name picks the format: "rocks.gh" ends in ".gh" (case-insensitive), so the
      // decrypted text is decoded from base64 and read as a binary archive; any other name is read
      // as XML.
      if (_definitionName.EndsWith(".gh", StringComparison.OrdinalIgnoreCase))
      {
        var bytes = System.Convert.FromBase64String(ghCode);
        ghArchive.Deserialize_Binary(bytes);
      }
      else
      {
        ghArchive.Deserialize_Xml(ghCode);
      }

      _ghDoc = new Grasshopper.Kernel.GH_Document();

      // Extracts the archive's "Definition" object into the new document, which then stays cached
      // so later runs skip loading.
      ghArchive.ExtractObject(_ghDoc, "Definition");
    }

    // Find Grasshopper player

    object plugin = Rhino.RhinoApp.GetPlugInObject("Grasshopper");

    // RunAsCommand is looked up by name on Grasshopper's plug-in object; if it is absent, the
    // command prints a message and fails.
    var method = plugin.GetType().GetMethod("RunAsCommand");
    if (method == null)
    {
      Rhino.RhinoApp.WriteLine("GrasshopperPlayer functionality not found. Make sure you are runninng at least Rhino 7");
      return Rhino.Commands.Result.Failure;
    }

    // Expiring the cached document forces its solution to be recomputed on this run instead of
    // reusing outputs from the previous run.
    _ghDoc.ExpireSolution();

    // Prepare for Rhino command

    var result = (Rhino.Commands.Result) method.Invoke(plugin, new object[]
      {
        _ghDoc, this, doc, mode
      });

  return result;
  }

  private string DecryptString(string text)
  {
    if (text == null)
      throw new System.ArgumentNullException("text");
    if (text.Length == 0)
      return string.Empty;
    var bytes = System.Convert.FromBase64String(text);
    var rm = new System.Security.Cryptography.RijndaelManaged();
    rm.KeySize = 128;
    rm.BlockSize = 128;
    // Same scheme as the other command's decryption, but with its own GUID as both key and IV.
    var g = new System.Guid("2050526c-3ada-2f28-a08e-9997b7539b0f");
    rm.Key = g.ToByteArray();
    rm.IV = g.ToByteArray();
    rm.Mode = System.Security.Cryptography.CipherMode.CBC;
    rm.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
    var t = rm.CreateDecryptor();
    var bytesUnencrypted = t.TransformFinalBlock(bytes, 0, bytes.Length);
    return System.Text.Encoding.UTF8.GetString(bytesUnencrypted);
  }

  private string _definitionName = @"rocks.gh";
}
#pragma warning restore 1591
