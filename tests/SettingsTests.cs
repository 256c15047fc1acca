using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Racing;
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
        string dataPath = Path.Combine(Path.GetTempPath(), "racing-tests", System.Guid.NewGuid().ToString("N"));
        string first = Start(dataPath, "show\nmode single\nload road1\nrun 4\ntouch aha\ntouch aho\ntouch ajn\ntouch ajl\ntouch ajo\nquit\n");
        Assert.Contains("sound 1, tilt True, first launch True", first);
        string second = Start(dataPath, "show\nmode single\nload road1\nrun 4\ntouch aha\ntouch aho\nshow\nquit\n");
        Assert.Contains("sound 0, tilt False, first launch False", second);
        Assert.Contains("label 긲: Off", second);
        Assert.Contains("label ajm: Off", second);
    }

    [Fact]
    public void TheValueCodecFallsBackOnWhatDoesNotParseAndRoundTripsTheRest()
    {
        Assert.Equal(7, 길.귤("seven", 7));
        Assert.Equal(7, 길.귤("", 7));
        Assert.Equal(1.5f, 길.귤("1,5", 1.5f));
        Assert.Equal(0.1f, 길.귤(길.귤(0.1f), 2f));
        Assert.Equal(-12, 길.귤(길.귤(-12), 0));
        Assert.Equal("Player", 길.귤(길.귤((string)null), "Player"));
        List<string> list = new List<string> { "moto4", "a;b", "back\\slash", "" };
        Assert.Equal(list, 길.금(길.귤(list)));
        Assert.Empty(길.금(""));
    }
}
