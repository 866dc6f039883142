/*
 * Runs the same command lists in a session pointed at a temporary site directory, whose
 * ScenariosUnity3D link leads to the repository's examples, and then in a standalone session. Each
 * list's output is compared after the standalone Quit button line is removed and its file URLs are
 * rewritten to the site path.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class WebPlayerTests
{
	/// <summary>
	/// Each inner array is one run call, whose output is compared as one entry.
	/// </summary>
	private static readonly string[][] steps =
	{
		new[] { "click harbour", "frames 10", "nodes", "click Play", "frames 50", "click Pause", "nodes" },
		new[] { "click harbour", "click railway", "frames 10", "nodes", "slider 2 0", "slider 1 21", "slider 0 10", "click Play", "frames 50", "nodes", "screen" },
		new[] { "click railway", "screen" }
	};

	private static string[] play(HostSession s)
	{
		// Opens the scenario list before the steps, which start by clicking scenario names.
		s.run("click Select a scenario");
		string[] outputs = new string[steps.Length];
		for(int i = 0; i < steps.Length; i++)
		{
			outputs[i] = s.run(steps[i]);
		}
		return outputs;
	}

	[Fact]
	public void webPlayerOpensAndPlaysScenariosFromTheSite()
	{
		string root = HostSession.repoRoot();
		string debugfile = Path.Combine(root, "debugfile.txt");
		// Removed first, so the later check shows that the web session wrote no debug file.
		File.Delete(debugfile);
		string site = Directory.CreateTempSubdirectory().FullName;
		Directory.CreateSymbolicLink(Path.Combine(site, "ScenariosUnity3D"), Path.Combine(root, "examples"));
		HostSession web = new HostSession(site);
		string[] weboutputs = play(web);
		Directory.Delete(site, true);
		Assert.False(File.Exists(debugfile));
		// The manual train's scenario reference must be the web session's own scenario.
		Assert.Same(web.scenario, web.scenario.m_manualtrain.m_scenario);
		Assert.DoesNotContain("Quit", string.Concat(weboutputs));

		// harbour (keyframes in the float text, no weather or model counts) and railway's manual
		// train play as the standalone program plays them, and the list is the same
		string[] outputs = play(new HostSession());
		for(int i = 0; i < steps.Length; i++)
		{
			string output = Regex.Replace(outputs[i], ".*\"Quit\"\n", string.Empty).Replace("file:///" + root + "/examples/", "ScenariosUnity3D/");
			Assert.Equal(output, weboutputs[i]);
		}
	}
}
