// Stand-in for Backtrace's Unity crash reporter (crash service): the configuration asset and the client it starts.
using System;
using System.Collections.Generic;
using Backtrace.Unity.Model;
using UnityEngine;

namespace Backtrace.Unity.Model
{
    public class BacktraceConfiguration : ScriptableObject
    {
    }
}

namespace Backtrace.Unity
{
    public class BacktraceClient
    {
        public static BacktraceClient Instance { get; private set; }

        public BacktraceConfiguration Configuration { get; private set; }
        public string Name { get; private set; }

        /// <summary>
        /// No GameObject is made in this stub; Backtrace's Initialize creates one named
        /// gameObjectName carrying the client.
        /// </summary>
        public static BacktraceClient Initialize(BacktraceConfiguration configuration,
            Dictionary<string, string> attributes = null, string gameObjectName = "BacktraceClient")
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            Instance = new BacktraceClient { Configuration = configuration, Name = gameObjectName };
            return Instance;
        }

        public static void ResetForTest()
        {
            Instance = null;
        }
    }
}
