/*
 * Tests the built StoneAge plug-in two ways: in process, by calling PlugIn.LoadPlugIn and
 * RhinoApp.RunScript while capturing console output, and in a separate Rhino.exe process that
 * loads the plug-in and runs the listed commands. The in-process tests share RhinoApp's static
 * Commands and PlugInObjects dictionaries, so their changes carry over between tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using Xunit;

// Each test loads the built StoneAge.rhp through the stand-in host, as the start does.
public class StoneAgeTests
{
  static readonly string bin = AppDomain.CurrentDomain.BaseDirectory;
  static readonly string rhp = Path.Combine(bin, "StoneAge.rhp");

  /// <summary>
  /// Console output stays redirected to this writer after the call returns.
  /// </summary>
  static string Capture(Action action)
  {
    var output = new StringWriter();
    Console.SetOut(output);
    action();
    return output.ToString();
  }

  // Runs the stand-in host as the README's start command does.
  static string Start(params string[] commands)
  {
    var start = new ProcessStartInfo(Path.Combine(bin, "Rhino.exe"), rhp + " " + string.Join(" ", commands))
    {
      UseShellExecute = false,
      RedirectStandardOutput = true
    };
    using (var host = Process.Start(start))
      return host.StandardOutput.ReadToEnd();
  }

  [Fact]
  public void LoadingWelcomesAndRegistersBothCommands()
  {
    Assert.Equal("Welcome to StoneAge", Capture(() => PlugIn.LoadPlugIn(rhp)).Trim());
    // The keys are sorted because dictionary key order is not guaranteed.
    Assert.Equal(new[] { "AboutStoneAge", "StoneAge" }, RhinoApp.Commands.Keys.OrderBy(name => name));
  }

  [Fact]
  public void StoneAgeSolvesTheRocksDefinitionOnEveryRun()
  {
    // Each run prints the solved line and then Main's "name: result" line, so two runs give two
    // matches.
    Assert.Equal(2, Regex.Matches(Start("StoneAge", "StoneAge"), "solved the definition rocks\nStoneAge: Success").Count);
  }

  [Fact]
  public void StoneAgeFailsWithoutThePlayer()
  {
    // The swap outlasts this test because PlugInObjects is static.
    RhinoApp.PlugInObjects["Grasshopper"] = new object();
    var output = Capture(() =>
    {
      PlugIn.LoadPlugIn(rhp);
      Assert.Equal(Result.Failure, RhinoApp.RunScript("StoneAge"));
    });
    Assert.Contains("GrasshopperPlayer functionality not found", output);
  }

  [Fact]
  public void AboutStoneAgePrintsTheAboutLineOnEveryRun()
  {
    Assert.Equal(2, Regex.Matches(Start("AboutStoneAge", "AboutStoneAge"), "About StoneAge: .*\nAboutStoneAge: Success").Count);
  }
}
