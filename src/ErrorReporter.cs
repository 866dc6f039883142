/// <summary>
/// Puts an error where the user sees it: the debug report.
/// </summary>
public class ErrorReporter
{
	public static void report(string text)
	{
		ScenarioControlScript.DebugPrintLn("Error: " + text);
	}
}
