/*
 * Base for the game tests. Each instance gets its own settings file under the temp folder and
 * starts the game through Host.Game.Start with a fixed random seed. It types commands through
 * Host.Game.Command, returning what they printed. Dispose clears the engine and deletes the file.
 * The assembly attribute runs tests one at a time, as the engine and Game keep static state.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Starts the game as host/ does, with its own saved-settings file, and types commands into it.
    public abstract class GameTest : IDisposable
    {
        protected readonly string prefs = Path.Combine(Path.GetTempPath(), "program-test-" + Guid.NewGuid().ToString("N") + ".txt");

        protected void Start(bool touch = false, int seed = 1)
        {
            UnityEngine.Random.InitState(seed);
            Host.Game.Start(touch, prefs);
        }

        protected string Run(params string[] lines)
        {
            var output = new StringWriter();
            foreach (string line in lines) Host.Game.Command(line, output);
            return output.ToString();
        }

        protected static T Find<T>(Func<T, bool> where = null) where T : UnityEngine.Object =>
            UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(where ?? (_ => true));

        protected static string TextOf(string name) => Find<UnityEngine.UI.Text>(t => t.name == name)?.text;

        public void Dispose()
        {
            EngineHost.Reset();
            File.Delete(prefs);
        }
    }
}
