/*
 * Defines a Rhino command that reads a Python script from the assembly's "ScriptCode" resources
 * and decrypts it. It decrypts the script with 128-bit Rijndael (AES) in CBC mode, compiles it,
 * and caches the compiled code in instance fields. Each run then executes that code against the
 * active document, and later runs reuse the cache.
 */
using System;
using System.Text;

using System.Windows.Forms;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

using System.Resources;
using System.Reflection;

using Rhino.Runtime;

using System.IO;

//
// WARNING!!! DO NOT CHANGE ANY CODE IN THIS FILE !!!
//
#pragma warning disable 1591

[CommandStyle(Style.ScriptRunner)]
public class Command_AboutStoneAge : Rhino.Commands.Command
{
  private PythonScript m_script;
  private PythonCompiledCode m_compiledCode;

  public override string EnglishName { get { return "AboutStoneAge"; } }

  protected override Result RunCommand(RhinoDoc doc, RunMode mode)
  {
    CompilerPlugin.LoadLibraries();

    // Retrieval, decryption and compilation happen only while nothing is cached, so a null compile
    // result leaves the cache empty and the next run tries again.
    if (m_compiledCode == null)
    {
      var resourceManager = new ResourceManager("ScriptCode", Assembly.GetExecutingAssembly());
      string str = resourceManager.GetString("AboutStoneAge");
      str = DecryptString(str);
      m_script = PythonScript.Create();
      m_compiledCode = m_script.Compile(str);
    }

    if (m_compiledCode == null)
    {
      RhinoApp.WriteLine("The script code for {0} could not be retrieved or compiled.", this.EnglishName);
      return Result.Failure;
    }

    // The current document is rebound on every run, and "__name__" is set to "__main__" so that
    // script code guarded by Python's main check runs.
    m_script.ScriptContextDoc = doc;
    m_script.SetVariable("__name__", "__main__");
    m_compiledCode.Execute(m_script);
    return Result.Success;
  }

  private string DecryptString(string text)
  {
    // Null throws and empty returns an empty string; other input must be valid base64 forming
    // whole 16-byte blocks with valid PKCS7 padding, or decryption throws.
    if (text == null)
      throw new ArgumentNullException("text");
    if (text.Length == 0)
      return string.Empty;
    byte[] bytes = Convert.FromBase64String(text);
    var rm = new System.Security.Cryptography.RijndaelManaged();
    rm.KeySize = 128;
    rm.BlockSize = 128;
    var g = new System.Guid("25c6f6b5-0336-3c86-378c-b5c81d76f684");
    // The same 16 GUID bytes serve as both key and IV.
    rm.Key = g.ToByteArray();
    rm.IV = g.ToByteArray();
    rm.Mode = System.Security.Cryptography.CipherMode.CBC;
    rm.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
    System.Security.Cryptography.ICryptoTransform t = rm.CreateDecryptor();
    byte[] bytesUnencrypted = t.TransformFinalBlock(bytes, 0, bytes.Length);
    return System.Text.Encoding.UTF8.GetString(bytesUnencrypted);
  }
}

#pragma warning restore 1591
