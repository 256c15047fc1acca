/*
 * Runs the built example as a separate dotnet process twice on one data folder, scripting it
 * through standard input, and checks that sound and tilt settings and the first-launch flag
 * survive from one start to the next.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

public class SettingsTests
{
    // Starts the example, as the README does, with these commands on its standard input.
    static string Start(string dataPath, string commands)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet");
        start.ArgumentList.Add(typeof(Scenes).Assembly.Location);
        start.ArgumentList.Add(dataPath);
        start.RedirectStandardInput = true;
        start.RedirectStandardOutput = true;
        using (Process process = Process.Start(start))
        {
            // Closing standard input after the commands gives the program end of input. Reading
            // all output before WaitForExit keeps a full output pipe from blocking the child.
            process.StandardInput.Write(commands);
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
            return output;
        }
    }

    [Fact]
    public void SoundAndTiltSetInOneStartOfTheGameHoldInTheNext()
    {
        // A new folder per run keeps earlier runs out, while both starts below share it.
        string dataPath = Path.Combine(Path.GetTempPath(), "racing-tests", System.Guid.NewGuid().ToString("N"));
        string first = Start(dataPath, "show\nmode single\nload road1\nrun 4\ntouch aha\ntouch aho\ntouch ajn\ntouch ajl\ntouch ajo\nquit\n");
        Assert.Contains("sound 1, tilt True, first launch True", first);
        // The second start must report the values the first run's touches left, and first launch
        // False, which shows they were written under dataPath.
        string second = Start(dataPath, "show\nmode single\nload road1\nrun 4\ntouch aha\ntouch aho\nshow\nquit\n");
        Assert.Contains("sound 0, tilt False, first launch False", second);
        Assert.Contains("label 긲: Off", second);
        Assert.Contains("label ajm: Off", second);
    }

}
