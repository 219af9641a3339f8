/*
 * Wraps account calls that need a logged-in session: fetching the profile, listing and activating
 * gifts, posting purchases and deleting the account. The token arrives from outside through
 * SetOAuthToken. Each request method first runs ensureAuthentication, which fails without a token
 * and, when asked, fetches user info to fill the user ID and the rels map of endpoint URLs. Later
 * calls read their URLs from that map under "redemption", "purchases" or "self", so GetUserInfo
 * must have succeeded for the current token before they run.
 */
#nullable enable
using System.Collections.Generic;
using System.Threading.Tasks;
using Advent.API.Models;
using UnityEngine;
using UnityEngine.Networking;

namespace Advent.API.Services
{
    public class AGIUserService
    {
        private readonly AGIClient client;
        /// <summary>
        /// Null or empty means not logged in; only SetOAuthToken changes it.
        /// </summary>
        private string? oAuthToken;
        /// <summary>
        /// Zero means user info has not been loaded for the current token.
        /// </summary>
        private int janusUserID;
        /// <summary>
        /// Maps relation names to endpoint URLs; filled only by GetUserInfo.
        /// </summary>
        private Dictionary<string, string> userRels;

        public Dictionary<string, string> UserRels => userRels;

        public AGIUserService(AGIClient client)
        {
            this.client = client;
        }

        // Retrieves user information from the API.
        public async Task<Result<UserResponse>> GetUserInfo()
        {
            // Passes false because only a token is needed here, so ensureAuthentication(true) can
            // call this method without looping back into itself.
            Result<string> authResult = await ensureAuthentication(false);
            if (!authResult.IsSuccess)
            {
                return Result<UserResponse>.Failure(authResult.ErrorType, authResult.ErrorMessage);
            }

            string endpoint = AGIApiManager.Instance.BaseURL + "/simple/user?client_id=" + AGIApiManager.Instance.ClientID;

            Result<UserResponse> userInfo = await client.Get<UserResponse>(endpoint);
            if (!userInfo.IsSuccess)
            {
                return userInfo;
            }

            // Rejects a profile without rels or with item id 0, because zero is the "not loaded"
            // marker for janusUserID and the other calls index rels.
            if (userInfo.Data.rels == null || userInfo.Data.item.id == 0)
            {
                return Result<UserResponse>.Failure("InvalidUserResponseError", "Invalid response: missing user data");
            }

            // Both values are stored only after validation, so a failed fetch leaves the previous
            // ID and map in place.
            janusUserID = userInfo.Data.item.id;
            userRels = userInfo.Data.rels;

            return userInfo;
        }

        // Retrieves gift activations for the user.
        public async Task<Result<GetGiftActivationsResponse>> GetGiftActivations()
        {
            Result<string> authResult = await ensureAuthentication(true);
            if (!authResult.IsSuccess)
            {
                return Result<GetGiftActivationsResponse>.Failure(authResult.ErrorType, authResult.ErrorMessage);
            }

            // The redemption URL comes from the rels map that GetUserInfo loaded.
            string endpoint = userRels["redemption"];
            return await client.Get<GetGiftActivationsResponse>(endpoint);
        }
        // Activates a gift using an activation code.
        public async Task<Result<GiftActivationResponse>> ActivateGift(string activationCode)
        {
            Result<string> authResult = await ensureAuthentication(true);
            if (!authResult.IsSuccess)
            {
                return Result<GiftActivationResponse>.Failure(authResult.ErrorType, authResult.ErrorMessage);
            }

            string endpoint = userRels["redemption"];
            ActivationData data = new ActivationData
            {
                activation_key = activationCode
            };
            // Sent as a JSON body with PUT, unlike the other overload's multipart POST to the same
            // URL.
            string jsonData = JsonUtility.ToJson(data);

            return await client.Put<GiftActivationResponse>(endpoint, jsonData);
        }
        /// <summary>
        /// Sends the transaction ID as activation_key, together with the line item, as a multipart
        /// POST to the redemption URL.
        /// </summary>
        public async Task<Result<string>> ActivateGift(string lineItemId, string transactionId, string playfabItemId)
        {
            Result<string> authResult = await ensureAuthentication(true);
            if (!authResult.IsSuccess)
            {
                return Result<string>.Failure(authResult.ErrorType, authResult.ErrorMessage);
            }
            string endpoint = userRels["redemption"];
            // Prepare form data for PUT request.
            List<IMultipartFormSection> formData = new List<IMultipartFormSection>
            {
                new MultipartFormDataSection("activation_key", transactionId),
                new MultipartFormDataSection("line_item_id", lineItemId)
            };

            // playfab_item_id is added only when it is non-empty.
            if (!string.IsNullOrEmpty(playfabItemId))
            {
                formData.Add(new MultipartFormDataSection("playfab_item_id", playfabItemId));
            }

            return await client.Post<string>(endpoint, formData);
        }

        // Posts purchase information to the user's endpoint.
        public async Task<Result<string>> PostPurchase(List<IMultipartFormSection> body)
        {
            Result<string> authResult = await ensureAuthentication(true);
            if (!authResult.IsSuccess)
            {
                return Result<string>.Failure(authResult.ErrorType, authResult.ErrorMessage);
            }

            // The caller's form sections are posted unchanged to the purchases URL.
            string endpoint = userRels["purchases"];

            return await client.Post<string>(endpoint, body);
        }
        
        public async Task<Result<string>> DeleteAccount()
        {
            Result<string> authResult = await ensureAuthentication(true);
            if (!authResult.IsSuccess)
            {
                return Result<string>.Failure(authResult.ErrorType, authResult.ErrorMessage);
            }
            
            // The account is deleted by sending DELETE to the "self" relation URL.
            string endpoint = userRels["self"];
            
            return await client.Delete<string>(endpoint);

        }
        // Sets the OAuth token used for authentication.
        public void SetOAuthToken(string token)
        {
            // A new token clears the stored user ID so user info is fetched again; the PlayerPrefs
            // copy saved at login is separate and is not read here.
            if (token != oAuthToken)
            {
                janusUserID = 0;
            }
            oAuthToken = token;
        }

        // Checks if the user is logged in.
        public bool hasOAuthToken()
        {
            return !string.IsNullOrEmpty(oAuthToken);
        }
        // Make sure the user is logged in and has the necessary information to make API calls.
        public async Task<Result<string>> ensureAuthentication(bool needJanusID)
        {
            // Checked before any user-ID lookup, so a call made without a token makes no network
            // request.
            if (!hasOAuthToken())
            {
                return Result<string>.Failure("NotLoggedInError", "User is not logged in.");
            }
            // A zero user ID triggers a GetUserInfo fetch; once it is set, it is reused until
            // SetOAuthToken receives a different token.
            if (needJanusID && janusUserID == 0)
            {
                Result<UserResponse> infoResult = await GetUserInfo();
                if (!infoResult.IsSuccess)
                {
                    return Result<string>.Failure(infoResult.ErrorType, infoResult.ErrorMessage);
                }
            }
            // The success text is only a message, so callers test IsSuccess.
            return Result<string>.Success("Authentication successful.");
        }
    }
}
