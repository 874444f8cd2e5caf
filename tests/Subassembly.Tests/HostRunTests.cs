/*
 * Each test runs Host.exe under mono as a separate process in a fresh temporary folder holding
 * copies of the host, Subassembly.dll and the template. The tests then check the process's
 * combined output and exit code. xUnit makes a new instance per test, so the constructor and
 * Dispose give each test its own folder. The tests cover four calls answering in order,
 * recompiling the template only when it is newer than the proxy dll, and a broken template ending
 * the run.
 */
namespace Subassembly.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using Xunit;

    /// <summary>
    /// Runs the host's build output with mono in a folder of its own, as a user would: the proxy's
    /// static constructor runs once a process, and the template sits beside the executable.
    /// </summary>
    public class HostRunTests : IDisposable
    {
        private const string ProxyDll = "5f1dedbd57f64e5e8ccaab9a062873b0_Proxy.dll";

        /// <summary>
        /// A random name keeps concurrently running tests from sharing files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public HostRunTests()
        {
            Directory.CreateDirectory(_folder);
            foreach (string file in new[] { "Host.exe", "Subassembly.dll", "ProxyDllTemplate.tpl" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(_folder, file));
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string Template => Path.Combine(_folder, "ProxyDllTemplate.tpl");

        private string RunHost(string calls, int expectedExitCode = 0)
        {
            var start = new ProcessStartInfo("mono", "Host.exe " + calls)
            {
                WorkingDirectory = _folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process host = Process.Start(start))
            {
                // Stderr is drained asynchronously while stdout is read, so a child blocked on a
                // full stderr pipe cannot stall the read.
                var errors = host.StandardError.ReadToEndAsync();
                string output = host.StandardOutput.ReadToEnd() + errors.Result;
                host.WaitForExit();
                // The captured output is the failure message, so a wrong exit code shows what the
                // host printed.
                Assert.True(expectedExitCode == host.ExitCode, output);
                return output;
            }
        }

        [Fact]
        public void FourCallsReachTheCompiledSubassemblyInOrder()
        {
            string[] calls = { "GetInputParameters", "GetLogicalNames", "GetOutputParameters", "Draw" };
            // RemoveEmptyEntries drops the empty piece a trailing newline would leave.
            string[] lines = RunHost(string.Join(" ", calls)).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

            Assert.Equal(calls.Length, lines.Length);
            for (int i = 0; i < calls.Length; i++)
            {
                Assert.StartsWith(calls[i] + ":", lines[i]);
                Assert.Contains("Multicarril_izquierda", lines[i]);
                Assert.Contains("5f1dedbd57f64e5e8ccaab9a062873b0", lines[i]);
                Assert.Contains("13.5.131.0", lines[i]);
            }
            Assert.True(File.Exists(Path.Combine(_folder, ProxyDll)));
        }

        [Fact]
        public void ChangedTemplateIsCompiledOnlyWhenWrittenAfterTheDll()
        {
            RunHost("Draw");
            // Prefixing every printed line with "changed " makes a recompiled proxy visible in the
            // output.
            File.WriteAllText(Template, File.ReadAllText(Template).Replace("Console.WriteLine(", "Console.WriteLine(\"changed \" + "));
            DateTime written = DateTime.Today;
            File.SetLastWriteTime(Path.Combine(_folder, ProxyDll), written);

            // Equal write times count as not newer, so the old proxy still prints "Draw:". One
            // minute later, the template is rebuilt.
            File.SetLastWriteTime(Template, written);
            Assert.StartsWith("Draw:", RunHost("Draw"));

            File.SetLastWriteTime(Template, written.AddMinutes(1));
            Assert.StartsWith("changed Draw:", RunHost("Draw"));
        }

        [Fact]
        public void TemplateThatDoesNotCompileFailsTheRunWithTheCompilerError()
        {
            File.AppendAllText(Template, "not C#");

            string output = RunHost("Draw", 1);

            Assert.Contains("Failed to compile assembly from source!", output);
            Assert.Contains("error CS", output);
        }
    }
}
