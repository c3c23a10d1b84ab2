// A plain stand-in for the Rhino host (a CAD program, not rebuilt here): a console program that
// loads a plug-in, registers its commands and runs the commands named on its command line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Rhino.Commands;

namespace Rhino
{
  public class RhinoDoc
  {
  }

  public static class RhinoApp
  {
    public static readonly Dictionary<string, Command> Commands = new Dictionary<string, Command>();

    // Plug-in objects by name; a test may put another object in.
    public static readonly Dictionary<string, object> PlugInObjects = new Dictionary<string, object>
    {
      { "Grasshopper", new Grasshopper.GrasshopperPlayer() }
    };

    static readonly RhinoDoc activeDoc = new RhinoDoc();

    static void Main(string[] args)
    {
      PlugIns.PlugIn.LoadPlugIn(args[0]);
      foreach (var name in args.Skip(1))
        WriteLine("{0}: {1}", name, RunScript(name));
    }

    public static void WriteLine(string message)
    {
      Console.WriteLine(message);
    }

    public static void WriteLine(string format, params object[] args)
    {
      Console.WriteLine(format, args);
    }

    public static object GetPlugInObject(string name)
    {
      return PlugInObjects[name];
    }

    // Runs a registered command as if typed at the command line, on the active document.
    public static Result RunScript(string commandName)
    {
      Command command;
      if (!Commands.TryGetValue(commandName, out command))
      {
        WriteLine("Unknown command: {0}", commandName);
        return Result.Failure;
      }
      return command.RunCommand(activeDoc, RunMode.Interactive);
    }
  }
}

namespace Rhino.PlugIns
{
  public enum LoadReturnCode { Success }

  public abstract class PlugIn
  {
    protected internal virtual LoadReturnCode OnLoad(ref string errorMessage)
    {
      return LoadReturnCode.Success;
    }

    // Creates the assembly's plug-in, calls OnLoad, then creates and registers every command.
    public static void LoadPlugIn(string path)
    {
      var types = Assembly.LoadFrom(path).GetTypes();
      var plugIn = (PlugIn)Activator.CreateInstance(types.First(t => t.IsSubclassOf(typeof(PlugIn))));
      string errorMessage = null;
      plugIn.OnLoad(ref errorMessage);
      foreach (var type in types.Where(t => t.IsSubclassOf(typeof(Command))))
      {
        var command = (Command)Activator.CreateInstance(type);
        RhinoApp.Commands[command.EnglishName] = command;
      }
    }
  }
}

namespace Rhino.Commands
{
  public enum Result { Success, Failure }

  public enum RunMode { Interactive }

  public enum Style { ScriptRunner }

  public class CommandStyleAttribute : Attribute
  {
    public CommandStyleAttribute(Style style)
    {
    }
  }

  public abstract class Command
  {
    public abstract string EnglishName { get; }

    protected internal abstract Result RunCommand(RhinoDoc doc, RunMode mode);
  }
}

// Namespaces that src/ only imports.
namespace Rhino.Geometry { class Point3d { } }
namespace Rhino.Input.Custom { class GetPoint { } }
namespace Grasshopper.Kernel.Data { class GH_Path { } }
