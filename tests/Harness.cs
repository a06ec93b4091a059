using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Runs the start in this process: options, then commands, and returns what it printed.</summary>
    public static class Harness
    {
        public static string Run(string commands, params string[] options)
        {
            return Capture(() => Player.Program.Start(options)) + Then(commands);
        }

        /// <summary>Runs more commands on the scene already started and returns what they printed.</summary>
        public static string Then(string commands)
        {
            return Capture(() =>
            {
                foreach (string line in commands.Split('\n'))
                {
                    if (!Player.Program.Execute(line)) break;
                }
            });
        }

        static string Capture(Action action)
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            UnityEngine.Debug.Out = output;
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
                UnityEngine.Debug.Out = console;
            }
            return output.ToString();
        }
    }
}
