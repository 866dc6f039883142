using System.Diagnostics;
using Xunit;

public class HostStartTests
{
	[Fact]
	public void startListsScenariosShowsDebugAndQuits()
	{
		HostSession session = new HostSession();
		string screen = session.screen();
		Assert.Contains("Label [10,76 80x20] \"Scenarios:\"", screen);
		Assert.Contains("\"Select a scenario\"", screen);
		Assert.Contains("\"Show debug OFF\"", screen);
		Assert.Contains("\"Quit\"", screen);

		session.run("click Select a scenario");
		Assert.NotNull(session.control("river"));
		Assert.NotNull(session.control("harbour"));
		Assert.NotNull(session.control("railway"));

		screen = session.run("click Show debug OFF", "screen");
		Assert.Contains("\"Show debug ON\"", screen);
		Assert.Contains("TextArea [0,100 640x3000] \"m_scenariohomedirectory = " + HostSession.repoRoot() + "/examples/", screen);

		session.run("click Quit", "screen");
		Assert.True(session.m_ended);
	}

	[Fact]
	public void endOfInputEndsTheProgram()
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(ScenarioHost).Assembly.Location + "\"");
		start.WorkingDirectory = HostSession.repoRoot();
		start.RedirectStandardInput = true;
		start.RedirectStandardOutput = true;
		Process process = Process.Start(start);
		process.StandardInput.WriteLine("screen");
		process.StandardInput.Close();
		string output = process.StandardOutput.ReadToEnd();
		Assert.True(process.WaitForExit(30000));
		Assert.Equal(0, process.ExitCode);
		Assert.Contains("\"Select a scenario\"", output);
	}
}
