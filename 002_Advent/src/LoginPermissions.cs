/*
 * Serializable record whose public field names become the permissions JSON keys.
 */
using System;

[Serializable]
public class LoginPermissions
{
    public int permission_number;
    public string result;
    public int preDASHchecked;
    public int page_number;
    public int page_question_status_number;
    public string source;
}
