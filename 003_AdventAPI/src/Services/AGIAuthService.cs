/*
 * Logs users in and registers them by posting multipart forms through the injected client. Each
 * endpoint is built from the shared manager's base URL and client ID. A successful login saves the
 * returned access token in PlayerPrefs under the manager's auth key. Registration can embed a
 * country as a JSON billing address and append sections supplied by the caller. Results come back
 * as Result values, and login copies a client failure's error type and message into its own
 * failure.
 */
#nullable enable
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Advent.API.Models;
using UnityEngine;
using UnityEngine.Networking;

namespace Advent.API.Services
{
    public class AGIAuthService
    {
        private readonly AGIClient client;
        public AGIAuthService(AGIClient client)
        {
            this.client = client;
        }
        public async Task<Result<LoginResponse>> AuthenticateUser(string username, string password, CancellationToken ct = default)
        {
            // Define the endpoint URL for user authentication
            string endpoint = AGIApiManager.Instance.BaseURL + "/simple/oauth?client_id=" + AGIApiManager.Instance.ClientID;

            // Prepare the form data for the POST request
            List<IMultipartFormSection> formData = new List<IMultipartFormSection>
            {
                new MultipartFormDataSection("username", username),
                new MultipartFormDataSection("password", password),
                new MultipartFormDataSection("response_type", "token")
            };

            // Send a POST request for authentication and await the response
            Result<LoginResponse> response = await client.Post<LoginResponse>(endpoint, formData, ct);
            // Rebuilds the failure as a LoginResponse result so the caller sees the client's
            // original error type and message.
            if (!response.IsSuccess)
            {
                return Result<LoginResponse>.Failure(response.ErrorType, response.ErrorMessage);
            }
            // Check if the access token is present in the response.
            if (string.IsNullOrEmpty(response.Data.access_token))
            {
                // A successful reply with a null or empty token becomes a MissingAccessTokenError,
                // so nothing is written to PlayerPrefs.
                return Result<LoginResponse>.Failure("MissingAccessTokenError", "Invalid response: missing access token");
            }
            // Save the access token in player preferences for persistent storage
            PlayerPrefs.SetString(AGIApiManager.AUTH_KEY, response.Data.access_token);
            // Return the login response data
            return Result<LoginResponse>.Success(response.Data);
        }
        /// <summary>
        /// Sends policy as the text "true" or "false" and returns the client's Result unchanged,
        /// with no token handling.
        /// </summary>
        public async Task<Result<string>> RegisterUser(string email, string password, string firstName, string lastName, bool policy, string country = "", List<IMultipartFormSection>? additionalFormData = null, CancellationToken ct = default)
        {
            string endpoint = AGIApiManager.Instance.BaseURL + "/simple/register?client_id=" + AGIApiManager.Instance.ClientID;
            List<IMultipartFormSection> formData = new List<IMultipartFormSection>
            {
                new MultipartFormDataSection("email", email),
                new MultipartFormDataSection("password", password),
                new MultipartFormDataSection("first_name", firstName),
                new MultipartFormDataSection("last_name", lastName),
                new MultipartFormDataSection("policy", policy ? "true" : "false")
            };
            // Only a non-empty country adds billing_address; for example, country "FR" sends
            // {"country":"FR"}.
            if (country != "")
            {
                Country address = new Country
                {
                    country = country
                };
                var json = JsonUtility.ToJson(address);
                formData.Add(new MultipartFormDataSection("billing_address", json));
            }

            // Add any additional form data if provided
            if (additionalFormData != null)
            {
                // Extra sections are appended after the standard fields, so a repeated field name
                // is sent as a second section rather than replacing the first.
                formData.AddRange(additionalFormData);
            }
            // Send POST request to register the user.
            return await client.Post<string>(endpoint, formData, ct);
        }
    }
    /// <summary>
    /// A wrapper object is needed because JsonUtility serializes objects rather than bare strings,
    /// and it produces the billing_address JSON.
    /// </summary>
    [System.Serializable]
    public class Country
    {
        public string country;
    }
}
