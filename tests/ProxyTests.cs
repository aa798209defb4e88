/*
 * Checks that the built example, run under mono in a fresh folder, prints each request followed by
 * a fixed line and leaves the proxy library beside it. It also checks that the library is rebuilt
 * only when the template's write time is later than the library's, is loaded unchanged when the
 * template is gone, and that a template that won't compile fails the run with the compiler's
 * message. The constructor copies three files into each test's own folder, and Run drives the
 * program there.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Each test runs the built example in a fresh folder as its own process, since the proxy's static
// constructor runs once per process and reads the template beside the running executable.
public class ProxyTests
{
    /// <summary>
    /// Text the proxy prints after every request name; the leading space and trailing newline are
    /// part of each expected match.
    /// </summary>
    private const String Values = " RStO12_Tafel_5_V2020 426950c25e5e40c38b3f633e18dfcaa2 13.0.613.0\n";
    private readonly String dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    private String Library => Path.Combine(dir, "426950c25e5e40c38b3f633e18dfcaa2_Proxy.dll");
    private String Template => Path.Combine(dir, "ProxyDllTemplate.tpl");

    public ProxyTests()
    {
        Directory.CreateDirectory(dir);
        foreach (var name in new[] { "Example.exe", "RStO12_Tafel_5_V2020.dll", "ProxyDllTemplate.tpl" })
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(dir, name));
    }

    private (int code, String output, String error) Run(String request)
    {
        var info = new ProcessStartInfo("mono", "Example.exe " + request)
        {
            WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
        };
        using (var process = Process.Start(info))
        {
            String output = process.StandardOutput.ReadToEnd(), error = process.StandardError.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output, error);
        }
    }

    [Fact]
    public void FirstUseBuildsTheLibraryAndForwardsEachRequest()
    {
        var run = Run("Draw GetLogicalNames GetInputParameters GetOutputParameters");
        Assert.Equal(0, run.code);
        Assert.Equal("Draw" + Values + "GetLogicalNames" + Values + "GetInputParameters" + Values
            + "GetOutputParameters" + Values, run.output);
        Assert.True(File.Exists(Library));
    }

    [Fact]
    public void LibraryIsRebuiltOnlyWhenTheTemplateIsNewer()
    {
        Run("Draw");
        File.WriteAllText(Template, File.ReadAllText(Template).Replace("Say(\"Draw\")", "Say(\"Redrawn\")"));
        // With the template dated an hour before the library, the edited text must not appear, so
        // the rebuild is keyed to write time rather than content.
        File.SetLastWriteTime(Template, File.GetLastWriteTime(Library).AddHours(-1));
        Assert.Equal("Draw" + Values, Run("Draw").output);
        File.SetLastWriteTime(Template, File.GetLastWriteTime(Library).AddHours(1));
        Assert.Equal("Redrawn" + Values, Run("Draw").output);
    }

    [Fact]
    public void LibraryWithoutTemplateIsLoadedAsItIs()
    {
        Run("Draw");
        File.Delete(Template);
        var run = Run("Draw");
        Assert.Equal(0, run.code);
        Assert.Equal("Draw" + Values, run.output);
    }

    [Fact]
    public void TemplateThatDoesNotCompileFailsTheFirstRequest()
    {
        // The template is broken before the first run, so there is no library to fall back on.
        File.WriteAllText(Template, "not a class");
        var run = Run("Draw");
        Assert.NotEqual(0, run.code);
        Assert.Contains("Failed to compile assembly from source!", run.error);
    }
}
