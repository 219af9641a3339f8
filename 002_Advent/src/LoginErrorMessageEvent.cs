/*
 * Holds one login error message string and nothing else.
 */
using UnityEngine;


    public class LoginErrorMessageEvent
    {
        public string message;

        public LoginErrorMessageEvent(string message)
        {
            this.message = message;
        }
    }
