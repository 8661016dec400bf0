// Stand-in for Unity's Resources and the frame end where the stand-in's asset loads finish: not the engine; only
// the members this project calls. Paths are addresses in the stand-in's asset folder (StandIn.assetFolder).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Resources
    {
        public static ResourceRequest LoadAsync(string path)
        {
            ResourceRequest request = new ResourceRequest();
            StandIn.FinishLater(() =>
            {
                try
                {
                    request.asset = AssetFolder.Load(path, typeof(Object));
                }
                finally
                {
                    request.Complete();
                }
            });
            return request;
        }

        /// <summary>The stand-in keeps loaded assets for the run: there is nothing to free.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            StandIn.FinishLater(operation.Complete);
            return operation;
        }
    }

    public partial class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static partial class StandIn
    {
        private static readonly List<(int frame, Action finish)> loads = new List<(int, Action)>();
        private static bool loadsHooked;

        /// <summary>Asset loads finish at the end of a later frame than the one that asked, on the frame thread.</summary>
        internal static void FinishLater(Action finish)
        {
            lock (loads)
            {
                if (!loadsHooked) onEndOfFrame += FinishLoads;
                loadsHooked = true;
                loads.Add((Time.frameCount, finish));
            }
        }

        private static void FinishLoads(float deltaTime)
        {
            List<(int frame, Action finish)> due;
            lock (loads)
            {
                due = loads.FindAll(l => l.frame < Time.frameCount);
                loads.RemoveAll(l => l.frame < Time.frameCount);
            }
            foreach ((int _, Action finish) in due)
            {
                try
                {
                    finish();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
