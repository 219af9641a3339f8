// Stand-in for Unity Gaming Services core (Unity.Services.Core): initialization completes at once, offline, and
// remembers the environment it was given.
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState { Uninitialized, Initializing, Initialized }

    public class InitializationOptions
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public InitializationOptions SetOption(string key, object value)
        {
            values[key] = value;
            return this;
        }
    }

    public static class UnityServices
    {
        static UnityServices() { StandIn.OnReset += () => { State = ServicesInitializationState.Uninitialized; EnvironmentName = null; }; }

        public static ServicesInitializationState State { get; private set; }

        /// <summary>Stand-in only: the environment named at initialization.</summary>
        public static string EnvironmentName { get; private set; }

        /// <summary>
        /// Unlike Unity Gaming Services, where initialization runs asynchronously and passes
        /// through Initializing, this stub sets Initialized at once and returns an already
        /// completed task.
        /// </summary>
        public static Task InitializeAsync(InitializationOptions options = null)
        {
            EnvironmentName = options != null && options.values.TryGetValue("com.unity.services.core.environment-name", out var env) ? env as string : "production";
            State = ServicesInitializationState.Initialized;
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Core.Environments
{
    public static class EnvironmentsOptionsExtensions
    {
        public static InitializationOptions SetEnvironmentName(this InitializationOptions self, string environmentName) =>
            self.SetOption("com.unity.services.core.environment-name", environmentName);
    }
}
