/*
 * Runs the git command-line tool through System.Diagnostics.Process to read the current branch and
 * commit count. Both helpers pass their arguments through RunGitCommand, which returns trimmed
 * standard output, or an empty string after logging when the process can't be started or read.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class GitUtils
{
    /// <summary>
    /// Gets the current branch name.
    /// </summary>
    public static string GetBranchName()
    {
        // In a detached HEAD state git prints "HEAD" here.
        return RunGitCommand("rev-parse --abbrev-ref HEAD");
    }

    /// <summary>
    /// Gets the total number of commits (changelists) in the repository.
    /// </summary>
    public static int GetChangelistCount()
    {
        string output = RunGitCommand("rev-list --count HEAD");
        // Failure output is empty and does not parse, so 0 covers both errors and unparsable
        // output.
        if (int.TryParse(output, out int count))
        {
            return count;
        }

        return 0;
    }

    private static string RunGitCommand(string arguments)
    {
        try
        {
            using var process = new Process
            {
                StartInfo =
                {
                    FileName = "git",
                    Arguments = arguments,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            };

            // A git error that exits without throwing is not logged; only its stdout, often empty,
            // is returned.
            process.Start();
            // Reading all output before WaitForExit keeps a full pipe from stalling the child
            // process.
            var output = process.StandardOutput.ReadToEnd().Trim();
            process.WaitForExit();

            return output;
        }
        catch (System.Exception e)
        {
            Debug.LogError($"Failed to run git command: {arguments}. Exception: {e.Message}");
            return string.Empty;
        }
    }
}
