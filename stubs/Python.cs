// A stand-in for Rhino's Python (part of the Rhino host, not rebuilt here), handing on to IronPython.
using IronPython.Hosting;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;

namespace Rhino.Runtime
{
  public class PythonScript
  {
    readonly ScriptEngine engine = Python.CreateEngine();
    internal readonly ScriptScope Scope;

    public RhinoDoc ScriptContextDoc { get; set; }

    PythonScript()
    {
      Scope = engine.CreateScope();
      engine.Runtime.IO.RedirectToConsole();
    }

    public static PythonScript Create()
    {
      return new PythonScript();
    }

    public PythonCompiledCode Compile(string script)
    {
      try
      {
        return new PythonCompiledCode(engine.CreateScriptSourceFromString(script, SourceCodeKind.Statements).Compile());
      }
      catch (SyntaxErrorException)
      {
        return null;
      }
    }

    public void SetVariable(string name, object value)
    {
      Scope.SetVariable(name, value);
    }
  }

  public class PythonCompiledCode
  {
    readonly CompiledCode code;

    internal PythonCompiledCode(CompiledCode code)
    {
      this.code = code;
    }

    public void Execute(PythonScript script)
    {
      code.Execute(script.Scope);
    }
  }
}
