/*
 * Initializes Unity Gaming Services on Start using the environment name set in the inspector; any
 * exception is caught and discarded, with nothing logged.
 */
using UnityEngine;

using Unity.Services.Core;
using Unity.Services.Core.Environments;



public class InitializeUnityServices : MonoBehaviour
{
    public string environment = "production";

    private async void Start()
    {
        try
        {
            var options = new InitializationOptions()
                .SetEnvironmentName(environment);

            await UnityServices.InitializeAsync(options);
        }
        catch (System.Exception)
        {
        }
    }
}
