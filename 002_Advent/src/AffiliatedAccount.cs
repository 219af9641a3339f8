    /// <summary>
    /// Serialized by JsonUtility into the affiliated_account form field in RegisterWithApple.
    /// </summary>
    public class AffiliatedAccount
    {
        public string platform; 
        public string account_id;
    }
