/*
 * Checks the host's start-up behaviour from the user's side: the opening screen, the scenario
 * list, the debug toggle, quitting, the debug and trace files written in the folder above
 * examples/, and that closing standard input ends the program. The first two tests drive the host
 * in this process through HostSession. The last starts the built host assembly under dotnet, so
 * its real input loop runs.
 */
using System.Diagnostics;
using System.IO;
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
		// The debug text's first line names the scenario home folder, which is the examples/
		// folder below the working directory HostSession chose.
		Assert.Contains("TextArea [0,100 640x3000] \"m_scenariohomedirectory = " + HostSession.repoRoot() + "/examples/", screen);

		session.run("click Quit", "screen");
		// Quit makes the host's command return false, and run records that in m_ended.
		Assert.True(session.m_ended);
	}

	[Fact]
	public void openingAScenarioWritesTheDebugFileAndTheTraceIsDumped()
	{
		HostSession session = new HostSession();
		string debugfile = Path.Combine(HostSession.repoRoot(), "debugfile.txt");
		string tracefile = Path.Combine(HostSession.repoRoot(), "trace_u3d.txt");
		session.open("river");
		Assert.Contains("1. Opening river\n", File.ReadAllText(debugfile));
		session.script.openTrace();
		session.script.writelnTrace("line");
		session.script.writeTrace("part ");
		session.script.writeTrace("of a line");
		session.script.dumpTrace();
		// writelnTrace ends its line, while writeTrace appends to the current one, so "part " and
		// "of a line" join.
		Assert.Equal("Trace:\n======\nline\npart of a line", File.ReadAllText(tracefile));
		File.Delete(debugfile);
		File.Delete(tracefile);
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
		// Closing input gives the host end of file, which is the case under test. WaitForExit caps
		// the wait at 30 s, so a host that keeps reading fails instead of hanging.
		process.StandardInput.Close();
		string output = process.StandardOutput.ReadToEnd();
		Assert.True(process.WaitForExit(30000));
		Assert.Equal(0, process.ExitCode);
		Assert.Contains("\"Select a scenario\"", output);
	}
}
