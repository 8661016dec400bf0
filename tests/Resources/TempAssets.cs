using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Tests.Resources
{
    /// <summary>A temporary asset folder for the run, set as the stand-in's asset folder until disposed.</summary>
    public sealed class TempAssets : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "assets-" + Guid.NewGuid().ToString("N"));

        public TempAssets(params string[] pathsAndContents)
        {
            for (int i = 0; i < pathsAndContents.Length; i += 2)
            {
                string file = Path.Combine(root, pathsAndContents[i]);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, pathsAndContents[i + 1]);
            }
            StandIn.assetFolder = root;
            StandIn.Install();
        }

        /// <summary>Steps frames until the task finishes, then returns its result.</summary>
        public static T Run<T>(Task<T> task)
        {
            Run((Task)task);
            return task.Result;
        }

        public static void Run(Task task)
        {
            Frames.Until(() => task.IsCompleted, 5f);
            task.GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            StandIn.assetFolder = null;
            Directory.Delete(root, true);
        }
    }
}
