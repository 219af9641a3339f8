#nullable enable
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Advent.API.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;

namespace Advent.API.Services
{
    /// <summary>
    /// Sends the API's HTTP calls through UnityWebRequest and turns each answer into a Result:
    /// string results are the raw body, others are read from JSON. The OAuth token, once set, goes
    /// with every call as a Bearer header, since the services never pass it themselves.
    /// </summary>
    public class AGIClient
    {
        private string? oAuthToken;

        public void SetOAuthToken(string? token)
        {
            oAuthToken = token;
        }

        public Task<Result<T>> Post<T>(string url, List<IMultipartFormSection> formData, CancellationToken ct = default)
        {
            return Send<T>(UnityWebRequest.Post(url, formData), ct);
        }

        public Task<Result<T>> Get<T>(string url)
        {
            return Send<T>(UnityWebRequest.Get(url), default);
        }

        public Task<Result<T>> Put<T>(string url, string json)
        {
            UnityWebRequest request = UnityWebRequest.Put(url, json);
            request.SetRequestHeader("Content-Type", "application/json");
            return Send<T>(request, default);
        }

        public Task<Result<T>> Delete<T>(string url)
        {
            return Send<T>(UnityWebRequest.Delete(url), default);
        }

        private async Task<Result<T>> Send<T>(UnityWebRequest request, CancellationToken ct)
        {
            using (request)
            using (ct.Register(request.Abort))
            {
                if (!string.IsNullOrEmpty(oAuthToken))
                {
                    request.SetRequestHeader("Authorization", "Bearer " + oAuthToken);
                }
                await request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.ConnectionError)
                {
                    return Result<T>.Failure("ConnectionError", request.error);
                }
                string body = request.downloadHandler.text;
                if (request.responseCode < 200 || request.responseCode > 299)
                {
                    return ErrorResult<T>(request.responseCode, body);
                }

                Result<T> result;
                if (typeof(T) == typeof(string))
                {
                    result = Result<T>.Success((T)(object)body);
                }
                else
                {
                    try
                    {
                        result = Result<T>.Success(JsonConvert.DeserializeObject<T>(body)!);
                    }
                    catch (JsonException e)
                    {
                        return Result<T>.Failure("InvalidResponseError", e.Message);
                    }
                }
                result.Headers.Location = request.GetResponseHeader("Location");
                return result;
            }
        }

        /// <summary>
        /// The server names the error in a JSON body {"type": ..., "message": ...}; a body without a
        /// type is named after the HTTP status, e.g. "HTTPForbidden" for 403.
        /// </summary>
        private static Result<T> ErrorResult<T>(long status, string body)
        {
            string type = "HTTP" + (HttpStatusCode)status;
            string message = body;
            try
            {
                if (JToken.Parse(body) is JObject error)
                {
                    type = (string?)error["type"] ?? type;
                    message = (string?)error["message"] ?? message;
                }
            }
            catch (JsonException)
            {
            }
            return Result<T>.Failure(type, message);
        }
    }
}
